namespace BelnoZo.Business
{
    public enum AuthenticationType
    {
        Password,
        Kerberos,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Basic = 100, IWA, KERBEROS = Kerberos
    }
}
