/*
 * Defines the notification frequencies and a Notification record whose properties read and write
 * named string entries in the dictionary handed to the base class. Type is stored as the enum
 * member's name. A Type entry that cannot be parsed reads back as Daily.
 */
using System;
using System.Collections.Generic;
using Utilities;


namespace BelnoZo.Business
{
    public enum NotificationType
    {
        /// <summary>
        /// The first three members take 0, 1 and 2 implicitly. Watch is fixed at 100, so numeric
        /// text "100" parses to Watch.
        /// </summary>
        Immediate,
        Daily,
        Weekly,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Watch = 100
    }

    public class Notification : Utilities.Business
    {
        public Notification(Dictionary<string, string> pData)
            : base(pData)
        {
        }

        public String Name
        {
            get { return Data["Name"].ToString(); }
            set { Data["Name"] = value; }
        }

        public String Path
        {
            get { return Data["Path"].ToString(); }
            set { Data["Path"] = value; }
        }

        /// <summary>
        /// Every exception, whatever its cause, falls back to Daily; stored "Monthly", for example,
        /// reads as Daily. Numeric text parses without error even when no member has that value, so
        /// "5" yields the value 5.
        /// </summary>
        public NotificationType Type
        {
            get
            {
                try
                {
                    return (NotificationType)Enum.Parse(typeof(NotificationType), Data["Type"]);
                }
                catch (Exception)
                {
                    // default
                    return NotificationType.Daily;
                }
            }
            // The name is stored rather than the number, so a value written here reads back as the
            // same member.
            set { Data["Type"] = value.ToString(); }
        }

        public String WorkspaceName
        {
            get { return Data["WorkspaceName"].ToString(); }
            set { Data["WorkspaceName"] = value; }
        }

        public String StorageNode
        {
            get { return Data["StorageNode"].ToString(); }
            set { Data["StorageNode"] = value; }
        }

        public String AccountName
        {
            get { return Data["AccountName"].ToString(); }
            set { Data["AccountName"] = value; }
        }


    }
}
