/*
 * Builds an hdiutil command line through a fluent chain. AddVerb installs a verb object that holds
 * a reference back to this builder. The verb's methods add arguments and options and return the
 * verb, and GetArgumetString renders only the verb held at that moment. The password lives in a
 * separate holder that the builder and the verb share, so it never enters the argument string.
 * Callers read GetProcessName, GetArgumetString and GetPassWord once the chain is complete.
 */
#region using
using IO.Filesystem;
using Logging;
using DaldeNor;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
#endregion
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public class HdiUtilCmdBuilder
    {
        private HdiUtilVerb _verb;

        private HdiUtilCmdBuilderPassword _hdiUtilCmdBuilderPassword = new HdiUtilCmdBuilderPassword();

        private List<String> _options = new List<string>();
        private String _optionVar = String.Empty;

        public struct Password
        {
            public String Pass;
            public bool Confirm;
        }

        public void SetPassword(Password password)
        {
            _hdiUtilCmdBuilderPassword.SetPassword(password);
        }

        public HdiUtilCmdBuilder()
        {
            this.Clear();
        }

        public string GetArgumetString()
        {
            return _verb.ToString();
        }

        public Password GetPassWord()
        {
            return _hdiUtilCmdBuilderPassword.GetPassword();
        }

        public String GetProcessName()
        {
            return "hdiutil";
        }

        /// <summary>
        /// Resets only the verb to an empty one. The stored password stays as set, so a reused
        /// builder still carries the previous password.
        /// </summary>
        public void Clear() 
        {
            _verb = new HdiUtilEmpty(this);

        }

        /// <summary>
        /// Replaces the held verb, so in a chain such as AddVerb(create)…AddVerb(help) only the
        /// last verb and its options are rendered. With skip true the current verb comes back
        /// unchanged. A verb with no case here logs a warning and leaves _verb as it was, so the
        /// chain goes on with the previous verb object.
        /// </summary>
        public HdiUtilVerb AddVerb(HdiUtilVerb.Verb verb, bool skip = false)
        {
            if (skip)
            {
                return _verb;
            }

            switch (verb)
            {
                case HdiUtilVerb.Verb.empty:
                {
                    _verb = new HdiUtilEmpty(this);
                    break;
                }

                case HdiUtilVerb.Verb.verify:
                case HdiUtilVerb.Verb.create:
                case HdiUtilVerb.Verb.convert:
                case HdiUtilVerb.Verb.burn:
                case HdiUtilVerb.Verb.makehybrid:
                case HdiUtilVerb.Verb.compact:
                case HdiUtilVerb.Verb.info:
                case HdiUtilVerb.Verb.checksun:
                case HdiUtilVerb.Verb.chpass:
                case HdiUtilVerb.Verb.erasekey:
                case HdiUtilVerb.Verb.unflatten:
                case HdiUtilVerb.Verb.fsid:
                case HdiUtilVerb.Verb.mountvol:
                case HdiUtilVerb.Verb.unmount:
                case HdiUtilVerb.Verb.imageinfo:
                case HdiUtilVerb.Verb.isencrypted:
                case HdiUtilVerb.Verb.plugins:
                case HdiUtilVerb.Verb.internet_enabele:
                case HdiUtilVerb.Verb.resize:
                case HdiUtilVerb.Verb.segment:
                case HdiUtilVerb.Verb.pmap:
                case HdiUtilVerb.Verb.udifrez:
                case HdiUtilVerb.Verb.udifderez:
                {
                    // All of these verbs share one generic renderer, which writes the verb name
                    // followed by its variables and options.
                    _verb = new HdiUtilDynamic(this, verb);
                    break;
                }

                case HdiUtilVerb.Verb.help:
                {
                    _verb = new HdiUtilHelp(this);
                    break;
                }

                case HdiUtilVerb.Verb.attach:
                {
                    _verb = new HdiUtilAttach(this);
                    break;
                }

                default:
                {
                   log.Warn(String.Format("Unknown verb {0}", verb.ToString()));
                    break;
                }
            }
            return _verb;
        }

        /// <summary>
        /// Instance field initializers run before the constructor body, so log is ready in AddVerb
        /// even though it is declared last.
        /// </summary>
        private ILog log = Logging.LogManager.GetClassLogger(typeof(HdiUtilCmdBuilder));
    }
}
