using System;
using System.Collections.Generic;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (the address-book import, 068 contact screens): an e-mail contact of an account,
    /// a row of the Contact table.
    /// </summary>
    public class Contact : global::Utilities.Business
    {
        public Contact(Dictionary<string, string> pData) : base(pData)
        {
        }

        public Contact() : this(new Dictionary<string, string> { { "ID", Guid.NewGuid().ToString() } })
        {
        }

        public string Name
        {
            get => Data.TryGetValue("Name", out string v) ? v : null;
            set => Data["Name"] = value;
        }

        public string Email
        {
            get => Data.TryGetValue("Email", out string v) ? v : null;
            set => Data["Email"] = value;
        }

        /// <summary>The address-book name of the first e-mail address (Outlook's Email1Address).</summary>
        public string Email1Address
        {
            get => Email;
            set => Email = value;
        }

        public Guid AccountID
        {
            get => Data.TryGetValue("AccountID", out string v) && Guid.TryParse(v, out Guid g) ? g : Guid.Empty;
            set => Data["AccountID"] = value.ToString();
        }
    }
}
