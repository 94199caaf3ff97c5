/*
 * Wraps one stored user ignore row in typed values, parsing the entity's string ID, workspace ID,
 * Active flag and two enum names once in the constructor. Only Active can change afterwards,
 * through SetActive, which ClientIgnores calls after updating the store. The raw Pattern is turned
 * into a regex through Wildcard.WildcardToRegex or into a Unison ignore line. Equality compares
 * every field except ID, and the hash also leaves out Active.
 */
using System;
using System.IO;
using Ignores;
using DaldeNor;

namespace Client.Ignores
{
    public class UserIgnore : IUserIgnore
    {
        public Guid ID { get; }

        public Guid WorkspaceID { get; }

        public bool Active { get; private set; }

        public string Pattern { get; }

        public UserIgnoreType UserIgnoreType { get; }

        public UnisonIgnoreType UnisonIgnoreType { get; }

        /// <summary>
        /// Throws if the entity's strings do not parse: new Guid wants Guid text, bool.Parse
        /// accepts True or False in any case, and Enum.Parse wants a case-sensitive member name or
        /// a number.
        /// </summary>
        public UserIgnore(DB.Client.Entity.UserIgnore pUserIgnoreEntity)
        {
            ID = new Guid(pUserIgnoreEntity.ID);
            WorkspaceID = new Guid(pUserIgnoreEntity.WorkspaceID);
            Active = bool.Parse(pUserIgnoreEntity.Active);
            Pattern = pUserIgnoreEntity.Pattern;
            UserIgnoreType = (UserIgnoreType)Enum.Parse(typeof(UserIgnoreType), pUserIgnoreEntity.Type);
            UnisonIgnoreType = (UnisonIgnoreType)Enum.Parse(typeof(UnisonIgnoreType), pUserIgnoreEntity.UnisonType);
        }

        public string GetRegexPattern()
        {
            return Wildcard.WildcardToRegex(Pattern);
        }

        /// <summary>
        /// Example on Windows: pattern \docs\tmp becomes /docs/tmp, loses its leading slashes to
        /// docs/tmp, and gets the UnisonIgnoreType name and a space in front. Where the separator
        /// is already / the Replace changes nothing.
        /// </summary>
        public string GetUnisonPattern()
        {
            var wellFormedPattern = Pattern.Replace(Path.DirectorySeparatorChar.ToString(), "/");
            while (wellFormedPattern.StartsWith("/"))
            {
                wellFormedPattern = wellFormedPattern.Remove(0, 1);
            }
            return String.Format("{0} {1}", UnisonIgnoreType, wellFormedPattern);
        }

        public void SetActive(bool pActive)
        {
            // do nothing if equal
            if (Active == pActive)
            {
                return;
            }
            Active = pActive;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // An object that is not a UserIgnore becomes null here, and the typed overload then
            // returns false.
            var p = obj as UserIgnore;

            return Equals(p);
        }

        public bool Equals(IUserIgnore pUserIgnore)
        {
            if (pUserIgnore is null)
            {
                return false;
            }
            if (pUserIgnore.WorkspaceID != WorkspaceID)
            {
                return false;
            }
            if (pUserIgnore.Pattern != Pattern)
            {
                return false;
            }
            if (pUserIgnore.Active != Active)
            {
                return false;
            }
            if (pUserIgnore.UserIgnoreType != UserIgnoreType)
            {
                return false;
            }
            if (pUserIgnore.UnisonIgnoreType != UnisonIgnoreType)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Based on the values Equals compares, leaving out Active so the hash stays stable
            // when it changes.
            unchecked
            {
                var hash = WorkspaceID.GetHashCode();
                hash = hash * 31 + (Pattern?.GetHashCode() ?? 0);
                hash = hash * 31 + UserIgnoreType.GetHashCode();
                hash = hash * 31 + UnisonIgnoreType.GetHashCode();
                return hash;
            }
        }
    }
}
