namespace BelnoZo.Business
{
    public enum AuthenticationType
    {
        Password,
        Kerberos
    }
}
