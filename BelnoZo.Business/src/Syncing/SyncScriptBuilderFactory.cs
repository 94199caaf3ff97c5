/*
 * Only the SSL tunnel script builder is available here. It is created when both `STunnelCert` and
 * `STunnelHostname` are non-empty; otherwise the missing requirement is reported and null is
 * returned, so callers must handle null.
 */
using ErrorHandling;
using Logging;
using DaldeNor;

namespace BelnoZo.Business.Syncing
{
    public class SyncScriptBuilderFactory
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncScriptBuilderFactory));

        public static ISyncScriptBuilder getSyncScriptBuilder(ISyncInfo pSyncInfo, ISyncSettings pSyncSettings)
        {
            if (!string.IsNullOrEmpty(pSyncInfo.STunnelCert) && !string.IsNullOrEmpty(pSyncInfo.STunnelHostname))
            {
                return new SSLTunnelSyncScriptBuilder(pSyncInfo, pSyncSettings);
            }
            else
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.CONNECTOR_CONSTRAINTS,
                    "Not all requirements for using the SSLTunnel Connector are available.");
                return null;
            }
        }
    }
}
