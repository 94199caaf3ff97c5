namespace BelnoZo.Business
{
    public enum Connector
    {
        OpenSSH,
        Plink,
        SSLTunnel
    }
}
