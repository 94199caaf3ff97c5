/*
 * Represents one hdiutil flag and the values that follow it. The Empty member produces no flag at
 * all, so its values stand as bare arguments. String values are quoted and deduplicated, while
 * integers are appended as they are. Id is the enum's numeric value and is the key under which a
 * verb stores each option.
 */
#region using
using System;
using System.Collections.Generic;
using System.Text;
using ErrorHandling;
using DaldeNor;
using Logging;
using System.Diagnostics;
using IO.Filesystem;
using BelnoZo.Business.VirtualDrive.SparseForMac;
using Utilities;
#endregion
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    /// <summary>
    /// One hdiutil flag with its values. The lower-cased enum name becomes the flag (MountRooth renders as "-mountroot "), for example
    /// StdInPass renders as "-stdinpass ".
    /// </summary>
    public class HduUtilOption
    {
        public enum Option
        {
            ReadOnly,
            ReadWrite,
            NotRemovable,
            MountRooth,
            MountPoint,
            Sectors,
            Encryption,
            StdInPass,
            Debug,
            Verbose,
            Recover,
            ImageKey,
            Shadow,
            Puppetstrings,
            PList,
            Megabytes,
            VolName,
            Ov,
            Attach,
            help,
            Size,
            Fs,
            Type,
            Mount,
            Force,
            ImageOnly,
            Empty
        }
        
        private Option _option;

        /// <summary>
        /// HdiUtilVerb uses this as its dictionary key, so two instances with the same Option count
        /// as one flag.
        /// </summary>
        public uint Id { get { return (uint)_option; } }
      
        private List<String> _vars = new List<string>();


        public HduUtilOption()
        {
            _option = Option.Empty;
        }

        public HduUtilOption(Option opion)
        {
            _option = opion;
        }

        /// <summary>
        /// Quotes the value unless literal, so 250GB becomes "250GB", then skips any value already
        /// present in its quoted form.
        /// </summary>
        public HduUtilOption AddVar(String variable, bool literal = false)
        {
            if (!literal)
            {
                variable =  variable.Insert(0, "\"");
                variable = variable.Insert(variable.Length, "\"");
            }

            if (!_vars.Contains(variable))
            {
                _vars.Add(variable);
            }
            
            return this;
        }

        public HduUtilOption AddVar(int variable)
        {
            // Adds no quotes and does no duplicate check, so calling AddVar(5) twice renders 5 5.
            _vars.Add(variable.ToString());
            return this;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Empty writes no flag, so only the values follow; a single path value renders as
            // "/v/a.sparseimage" plus a space.
            if (_option != Option.Empty)
            {
                sb.Append(_option == Option.MountRooth ? "mountroot" : Enum.GetName(typeof(Option), _option).ToString().ToLower());
                sb.Insert(0, "-");
                sb.Insert(sb.Length, " ");
            }
         
            // Each value is followed by one space, so VolName with Vault gives -volname "Vault"
            // with a trailing space.
            foreach (var vari in _vars)
            {
                sb.Append(vari);
                sb.Append(" ");
            }

            return sb.ToString();
        }
    }
}
