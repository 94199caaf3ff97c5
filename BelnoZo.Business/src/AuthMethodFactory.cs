/*
 * Declares enums for SAML form or basic variants and for authentication methods.
 */
namespace BelnoZo.Business
{
    public enum SamlType
    {
        Form,
        Basic
    }
    public enum AuthMethod
    {
        Password, 
        TwoFactorAuth,
        Saml,
        Unknown
    }
}
