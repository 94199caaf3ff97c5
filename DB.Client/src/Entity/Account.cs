/*
 * Plain data class that the Table attribute maps to the account table in the public schema; it has
 * no logic beyond one property initializer.
 */
using DB.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DB.Client.Entity
{
    /// <summary>
    /// Roaming account record. Holds profile, authentication and branding fields.
    /// AllowRememberPassword defaults to true on new instances.
    /// </summary>
    [Table("account", Schema="public")]
    public class Account : DB.Models.Entity
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string AuthMethod { get; set; }
        public string ServerUserName { get; set; }
    	public string ClientCertificate { get; set; }

    	public string CryptKey { get; set; }
        /// <summary>
        /// The true default comes from this initializer, so it applies only where an instance is
        /// built through the constructor.
        /// </summary>
        public bool AllowRememberPassword { get; set; } = true;

        public string SamlUsername { get; set; }
        public string SamlType { get; set; }
        
    	/// <summary>
    	/// Nullable, so null stands for an absent value, unlike CreationDstamp below.
    	/// </summary>
    	public DateTime? ConfirmationExpiryDStamp { get; set; }
    	public DateTime? PasswordExpiryDstamp { get; set; }
        public string TwoFactorSecret { get; set; }

        public string HeaderImage { get; set; }
        public string HeaderColor { get; set; }
        public string LinkColor { get; set; }

        public bool Confirmed { get; set; }
        public bool Trial { get; set; }
        public DateTime? TrialExpiryDate { get; set; }
        
        /// <summary>
        /// Not nullable: an unset value reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime CreationDstamp { get; set; }
    }
}
