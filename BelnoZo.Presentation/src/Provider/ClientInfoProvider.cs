/*
 * Hands the authenticated connection the connection info passed in at construction; every call
 * returns that same stored instance.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.Provider
{
  public class ClientInfoProvider : AuthenticatedConnection.Providers.ClientInfoProvider
  {
    private readonly Connection.Client.ConnectionInfo clientInfo;

    public ClientInfoProvider(Connection.Client.ConnectionInfo clientInfo)
    {
      this.clientInfo = clientInfo;
    }

    public override Connection.Client.ConnectionInfo GetClientInfoSettings()
    {
      return clientInfo;
    }
  }
}
