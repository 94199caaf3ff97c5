using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using DaldeNor;
using Utilities;

namespace BelnoZo.Business.Syncing
{
    /// <summary>
    /// Written from its callers (SyncScriptBuilderFactory, SyncJob): the legacy Unison connection through the SSL
    /// tunnel (096 SSLTunnel.exe). Unison's ssh command is a script that starts the tunnel to the server's
    /// STunnel host and port with the workspace's client certificate and sync token; the tunnel reads the proxy
    /// and the certificate's password from the SyncProxy* and SyncClientCertPass environment variables.
    /// </summary>
    public class SSLTunnelSyncScriptBuilder : SyncScriptBuilder
    {
        public const string UnisonVersion = "2.48.3";
        uint[] childProcesses;

        public SSLTunnelSyncScriptBuilder(ISyncInfo pSyncInfo, ISyncSettings pSyncSettings) : base(pSyncInfo, pSyncSettings)
        {
        }

        string TunnelExe => SyncSettings.ProgFilesDir + "SSLTunnel.exe";

        /// <summary>The remote root as Unison's ssh root: the tunnel ignores the host Unison passes it.</summary>
        public override string RemoteRoot => $"ssh://{SyncInfo.RemoteAccount}@{SyncInfo.STunnelHostname}/{SyncInfo.RemotePath}";

        protected override string ConnectionScript
        {
            get
            {
                string args = $"{SyncInfo.STunnelHostname} -p {SyncInfo.STunnelPort} -cert {SyncInfo.STunnelCert} -u {UnisonVersion} " +
                              $"-v {SyncInfo.SoftwareVersion} -f {SyncInfo.Name} -l {SyncInfo.LocationID} -t {SyncInfo.SyncToken}";
                return CurrentEnvironment.Platform == OSPlatform.Windows
                    ? $"@echo off\r\n\"{TunnelExe}\" {args}\r\n"
                    : $"#!/bin/sh\nexec mono \"{TunnelExe}\" {args}\n";
            }
        }

        protected override void setProxy(string pProxyHost, int pProxyPort, string pProxyUser, string pProxyPass, ProxyMethods pProxyMethod, ProxyAuthMethod pProxyAuthMethod)
        {
            if (pProxyMethod == ProxyMethods.None || string.IsNullOrEmpty(pProxyHost)) return;
            addEnvVar("SyncProxyHost", pProxyHost);
            addEnvVar("SyncProxyPort", pProxyPort.ToString());
            addEnvVar("SyncProxyUser", pProxyUser);
            addEnvVar("SyncProxyPass", pProxyPass);
            addEnvVar("SyncProxyMethod", pProxyMethod.ToString());
            addEnvVar("SyncProxyAuthMethod", pProxyAuthMethod.ToString());
        }

        protected override void handleEnvarArgs()
        {
            if (!string.IsNullOrEmpty(SyncInfo.STunnelCertPwd)) addEnvVar("SyncClientCertPass", SyncInfo.STunnelCertPwd);
        }

        protected override uint[] ChildProcesses => childProcesses;

        /// <summary>Finds the processes Unison (pid) started, the tunnel among them, so cleanup can end them.</summary>
        public override bool getChildProcesses(int pid)
        {
            var found = new List<uint>();
            if (CurrentEnvironment.Platform == OSPlatform.Windows)
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT ProcessId FROM Win32_Process WHERE ParentProcessId={pid}"))
                    found.AddRange(searcher.Get().Cast<ManagementObject>().Select(p => (uint)p["ProcessId"]));
            }
            else
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    if (!uint.TryParse(Path.GetFileName(dir), out uint child)) continue;
                    try
                    {
                        // stat: "pid (name) state ppid ...": the parent follows the closing parenthesis.
                        string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                        string[] rest = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                        if (int.Parse(rest[1]) == pid) found.Add(child);
                    }
                    catch (IOException) { }
                }
            }
            childProcesses = found.ToArray();
            return childProcesses.Length > 0;
        }
    }
}
