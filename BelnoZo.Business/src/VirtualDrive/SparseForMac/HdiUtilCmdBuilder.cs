/*
 * Builds an hdiutil command line from verb objects. AddVerb creates at most one verb per Verb
 * value through FactoryMethod and returns it so the caller can configure it; each verb holds a
 * reference back to this builder. GetArgumetString then concatenates the ToString of every stored
 * verb in dictionary enumeration order, and ToString puts the process name in front. SetPassword
 * returns the builder so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public class HdiUtilCmdBuilder
    {
        private string _process = "hdiutil";
        private HdiUtilCmdBuilderPassword _hdiUtilPassword = new HdiUtilCmdBuilderPassword();
        private Dictionary<HdiUtilVerb.Verb, HdiUtilVerb> _verbs = new Dictionary<HdiUtilVerb.Verb, HdiUtilVerb>();

        public HdiUtilCmdBuilder()
        {
           
        }

        public HdiUtilCmdBuilder SetPassword(Password password)
        {
            this._hdiUtilPassword.SetPassword(password);
            return this;
        }

        /// <summary>
        /// A verb that is already present is returned as it is, not replaced. With skip set, the
        /// verb must already exist, because otherwise the indexer below throws
        /// KeyNotFoundException.
        /// </summary>
        public HdiUtilVerb AddVerb(HdiUtilVerb.Verb verb, bool skip = false)
        {
            if (!this._verbs.ContainsKey(verb) && !skip)
                this._verbs.Add(verb, FactoryMethod(verb));

            return this._verbs[verb];
        }
        
        /// <summary>
        /// The empty, help and attach verbs have dedicated classes; any other verb falls back to
        /// HdiUtilDynamic, which carries the Verb value.
        /// </summary>
        private HdiUtilVerb FactoryMethod(HdiUtilVerb.Verb verb)
        {
            switch (verb)
            {
                case HdiUtilVerb.Verb.empty:
                    return new HdiUtilEmpty(this);
                case HdiUtilVerb.Verb.help:
                    return new HdiUtilHelp(this);
                case HdiUtilVerb.Verb.attach:
                    return new HdiUtilAttach(this);
                default:
                    return new HdiUtilDynamic(this, verb);
            }
        }

        public string GetProcessName()
        {
            return _process;
        }

        public Password GetPassWord()
        {
            return _hdiUtilPassword.GetPassword();
        }

        public string GetArgumetString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var verb in _verbs)
            {
                sb.Append(verb.Value.ToString());
            }

            // No separator is added between verb strings here; only the leading and trailing
            // spaces of the joined result are trimmed.
            return sb.ToString().Trim(' ');
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_process);
            sb.Append(" ");
            sb.Append(GetArgumetString());
            return sb.ToString();
        }

        /// <summary>
        /// A plain data pair that SetPassword passes on to HdiUtilCmdBuilderPassword.
        /// </summary>
        public struct Password
        {
            public string Pass;
            public bool Confirm;
        }
    }
}
