namespace BelnoZo.Business
{
    public enum Connector
    {
        OpenSSH,
        Plink,
        SSLTunnel,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        HttpConnector = 100, SHHConnector = OpenSSH, StunnelConnector = SSLTunnel
    }
}
