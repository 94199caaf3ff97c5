/*
 * Models one hdiutil verb and the arguments attached to it. Plain arguments go to the verb itself
 * through AddVerbVar. AddOption records a flag and remembers it as the last option, so the AddVar
 * calls that follow attach their values to that flag. Options are stored by numeric id, so adding
 * the same flag twice reuses the first instance and merges the values. ToString renders the verb
 * name, then the plain arguments, then each option, and the subclasses fix which verb each builder
 * case produces.
 */
#region using
using System;
using System.Collections.Generic;
using System.Text;
using ErrorHandling;
using DaldeNor;
using Logging;
using IO.Filesystem;
using BelnoZo.Business.VirtualDrive.SparseForMac;
using Utilities;
#endregion
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public class HdiUtilVerb
    {
        private HdiUtilCmdBuilder _builder;
        private Verb _Verb;
        /// <summary>
        /// Target of AddVar. It is null before any option is added and after a skipped one, and
        /// AddVar values are dropped while it is null.
        /// </summary>
        private HduUtilOption _LastOption;
        /// <summary>
        /// Keyed by option id, so there is one entry per flag; a repeated AddOption returns to the
        /// stored entry instead of adding a second flag.
        /// </summary>
        private Dictionary<uint, HduUtilOption> _options = new Dictionary<uint, HduUtilOption>();
        /// <summary>
        /// Plain arguments written right after the verb name, kept in the order they were added and
        /// without duplicates.
        /// </summary>
        private List<String> _vars = new List<string>();

        public  enum Verb
        {
            empty,
            help,
            attach,
            detach,
            verify,
            create,
            convert,
            burn,
            makehybrid,
            compact,
            info,
            checksun,
            chpass,
            erasekey,
            unflatten,
            fsid,
            mountvol,
            unmount,
            imageinfo,
            isencrypted,
            plugins,
            internet_enabele,
            resize,
            segment,
            pmap,
            udifrez,
            udifderez
        }

        public HdiUtilVerb(HdiUtilCmdBuilder builder, Verb verb)
        {
            _builder = builder;
            _Verb = verb;
        }

        /// <summary>
        /// Stores the password on the shared builder, not on this verb, so it survives a later
        /// AddVerb that replaces the verb.
        /// </summary>
        public HdiUtilVerb SetPassword(HdiUtilCmdBuilder.Password password)
        {
            _builder.SetPassword(password);
            return this;
        }

        /// <summary>
        /// Hands control back to the builder, which may replace its held verb; the returned object
        /// is whatever verb the builder holds afterwards, and this one is then no longer rendered.
        /// </summary>
        public HdiUtilVerb AddVerb(Verb verb, bool skip = false)
        {
            return _builder.AddVerb(verb, skip);
        }

        /// <summary>
        /// When skip is true the option is not added, and _LastOption is cleared, so a following
        /// AddVar is dropped instead of attaching to another option.
        /// </summary>
        public virtual HdiUtilVerb AddOption(HduUtilOption option, bool skip = false)
        {
            if (skip)
            {
                _LastOption = null;
                return this;
            }

            if (!_options.ContainsKey(option.Id))
            {
                _LastOption = option;
                
                _options.Add(option.Id, _LastOption);
            }
            else
            {
                _LastOption = _options[option.Id];
            }
           
            return this;
        }

        public virtual HdiUtilVerb AddOption(HduUtilOption.Option option, bool skip = false)
        {
            
            return AddOption(new HduUtilOption(option), skip);
        }

        public virtual HdiUtilVerb AddOption(bool skip = false)
        {
            // Adds an Option.Empty entry, which renders no flag, so values given to it through
            // AddVar appear as bare arguments.
            return AddOption(new HduUtilOption(),  skip);
        }

        /// <summary>
        /// Unless literal, the value is wrapped in double quotes first, so /tmp/a b becomes "/tmp/a
        /// b". The quoted form is what gets compared when checking for duplicates.
        /// </summary>
        public HdiUtilVerb AddVerbVar(String variable, bool literal = false)
        {
            if (!literal)
            {
                variable = variable.Insert(0, "\"");
                variable = variable.Insert(variable.Length, "\"");
            }

            if (!_vars.Contains(variable))
            {
                _vars.Add(variable);
            }

            return this;
        }

        public HdiUtilVerb AddVerbVar(int variable)
        {
            return AddVerbVar(variable.ToString());
        }

        /// <summary>
        /// The value goes to the last option's string AddVar with its default quoting; with no last
        /// option it is dropped.
        /// </summary>
        public HdiUtilVerb AddVar(String variable, bool literal = false)
        {
      
            if (_LastOption != null)
            {
                _LastOption.AddVar(variable);
            }
           
            return this;
        }

        /// <summary>
        /// Integer values reach the option unquoted and skip the duplicate check that the string
        /// overload applies.
        /// </summary>
        public HdiUtilVerb AddVar(int variable)
        {
       
       
            if (_LastOption != null)
            {
                _LastOption.AddVar(variable);
            }

            return this;
        }

        /// <summary>
        /// Renders, for example, create "/v/a" -size "250GB" -ov …, with one space after each
        /// piece, so the result ends in a trailing space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Enum.GetName(typeof(Verb), _Verb).ToString().ToLower());
            // Enum names cannot contain '-', so an underscore stands in for it, for example
            // internet_enabele becomes "internet-enable", with its spelling set right as well.
            sb.Replace('_', '-');
            // The checksun member is written out as checksum.
            sb.Replace("checksun", "checksum");
            sb.Replace("internet-enabele", "internet-enable");
            sb.Append(" ");
         
            foreach(var vari in _vars)
            {
                sb.Append(vari);
                sb.Append(" ");
            }
           
            foreach (var item in _options)
            {
                sb.Append(item.Value.ToString());
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Returned by a fresh or cleared builder. It renders as an empty argument string, whatever
    /// options were added to it.
    /// </summary>
    public class HdiUtilEmpty : HdiUtilVerb
    {
        public HdiUtilEmpty(HdiUtilCmdBuilder builder) : base(builder, Verb.empty)
        {
            
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Covers the verbs that need no special handling and renders exactly as the base class does.
    /// </summary>
    public class HdiUtilDynamic : HdiUtilVerb
    {
        public HdiUtilDynamic(HdiUtilCmdBuilder builder, Verb verb) : base(builder, verb)
        {
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    public class HdiUtilHelp : HdiUtilVerb
    {
        public HdiUtilHelp(HdiUtilCmdBuilder builder) : base(builder, Verb.help)
        {
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Produced by AddVerb(attach) and rendered like the base class with the attach verb name.
    /// </summary>
    public class HdiUtilAttach : HdiUtilVerb
    {
        public HdiUtilAttach(HdiUtilCmdBuilder builder) : base(builder, Verb.attach)
        {

        }

        public override string ToString()
        {
            return base.ToString();
        }

    }


}
