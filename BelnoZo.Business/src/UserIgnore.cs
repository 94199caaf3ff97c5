using System.Collections.Generic;
using System.IO;
using Utilities;
using DaldeNor;

namespace BelnoZo.Business
{
    public class UserIgnore : Ignore
    {
        public UserIgnore(Dictionary<string, string> dictData)
            : base(dictData)
        {
        }

        public System.Guid WorkspaceID
        {
            // A malformed stored string makes the Guid constructor throw FormatException.
            get { return new System.Guid(Data["WorkspaceID"].ToString()); }
            set { Data["WorkspaceID"] = value.ToString(); }
        }

        public bool Active
        {
            get { return bool.Parse(Data["Active"]); }
            set { Data["Active"] = value.ToString(); }
        }

        /// <summary>
        /// Native C# regex pattern representation of the ignore
        /// </summary>
        public override string Pattern
        {
            get { return Data["Pattern"].ToString(); }
            set { Data["Pattern"] = value; }
        }

        /// <summary>
        /// Unison representation of the ignore.
        /// </summary>
        public string UnisonPattern
        {
            get
            {
                // Unison wants forward slashes and relative paths, so every leading slash is
                // stripped. On Windows "\bin\obj" gives "bin/obj", and with type Path the result
                // is "Path bin/obj".
                var p = Pattern.Replace(Path.DirectorySeparatorChar.ToString(), "/");
                while (p.StartsWith("/"))
                {
                    p = p.Remove(0, 1);
                }
                return string.Format("{0} {1}", UnisonType, p);
            }
        }

        /// <summary>
        /// How the ignore should be expressed in Unison.
        /// Parsed from the database; when that fails, a pattern without a directory
        /// separator is a Name, otherwise a Path.
        /// </summary>
        public UnisonIgnoreType UnisonType
        {
            get
            {
                UnisonIgnoreType type = UnisonIgnoreType.Path;
                // Any failure reading or parsing the stored value falls back to inferring the type
                // from the pattern.
                try
                {
                    type = (UnisonIgnoreType)System.Enum.Parse(typeof(UnisonIgnoreType), Data["UnisonType"].ToString());
                }
                catch
                {
                    // Both separators are checked, so "*.tmp" becomes Name and "bin/obj" becomes
                    // Path on every platform.
                    if (!Pattern.Contains("/") && !Pattern.Contains(Path.DirectorySeparatorChar.ToString()))
                    {
                        type = UnisonIgnoreType.Name;
                    }
                    else
                    {
                        type = UnisonIgnoreType.Path;
                    }
                }
                return type;
            }
            set { Data["UnisonType"] = value.ToString(); }
        }

        public UserIgnoreType Type
        {
            // Unlike UnisonType there is no fallback here, so a missing or unknown stored value
            // throws.
            get { return (UserIgnoreType)System.Enum.Parse(typeof(UserIgnoreType), Data["Type"].ToString()); }
            set { Data["Type"] = value.ToString(); }
        }

        /// <summary>
        /// Used by the sync engine.
        /// </summary>
        public string RegexPattern
        {
            get
            {
                return Wildcard.WildcardToRegex(Pattern);
            }
        }
    }
}
