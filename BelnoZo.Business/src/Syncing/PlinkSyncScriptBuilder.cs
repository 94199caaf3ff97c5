/*
 * Prepares an SSH sync connection through the PuTTY per-user registry settings. It stores the
 * server's host key, writes proxy settings into the saved session "DorneVio", and builds a command
 * line that loads that session with a temporary private key file. That command starts a unison
 * server on the remote side, passing version, name, location and token arguments. The session
 * values written by setSshProxy are read only when the command loads that session.
 */
using System;
using BelnoZo.Branding;
using Microsoft.Win32;

namespace BelnoZo.Business.Syncing
{
	public class PlinkSyncScriptBuilder : SyncScriptBuilder
	{
		public PlinkSyncScriptBuilder(ISyncInfo pSyncInfo, ISyncSettings pSyncSettings) : base (pSyncInfo, pSyncSettings)
		{

		}

		protected override void addSshHostKey()
		{
			// Key name has the form type@port:host, so port 22 and host example.org give
			// "rsa2@22:example.org"; only an rsa2 key is stored.
			string hostKeyName = "rsa2@" + SyncInfo.SSHPort.ToString() + ":" + SyncInfo.SSHHostname;
			RegistryKey sshHostKeys = Registry.CurrentUser.CreateSubKey(@"Software\SimonTatham\PuTTY\SshHostKeys");
			sshHostKeys.SetValue(hostKeyName, SyncInfo.PlinkHostKey);
			sshHostKeys.Close();
		}

		protected override void setSTunnelProxy(string pProxyHost, int pProxyPort, string pProxyUser, string pProxyPass, ProxyMethods pProxyMethod, Utilities.ProxyAuthMethod pProxyAuthMethod)
		{

		}

		protected override void setSshProxy(string pProxyHost, int pProxyPort, string pProxyUser, string pProxyPass, ProxyMethods pProxyMethod, Utilities.ProxyAuthMethod pProxyAuthMethod)
		{
			string telnetCmd = String.Empty;

			// This session name must match the "-load DorneVio" argument in ConnectionScript.
			RegistryKey puttyConfig = Registry.CurrentUser.CreateSubKey(@"Software\SimonTatham\PuTTY\Sessions\DorneVio");

			// For NTLM, an external connect program runs as the proxy telnet command, with the
			// credentials passed in environment variables. Other methods store host, port, user
			// and password in the session and write an empty command, replacing any earlier NTLM
			// one.
			if (pProxyAuthMethod == Utilities.ProxyAuthMethod.NTLM)
			{
				addEnvVar("HTTP_PROXY", pProxyHost + ":" + pProxyPort);
				addEnvVar("CONNECT_USER", pProxyUser);
				addEnvVar("CONNECT_PASSWORD", pProxyPass);

				telnetCmd = string.Format(@"""{0}\ssh\bin\connect-ntlm.exe"" -h {1} {2}", SyncSettings.ProgFilesDir, SyncInfo.SSHHostname, SyncInfo.SSHPort);
			}
			else
			{
				puttyConfig.SetValue("ProxyHost", pProxyHost);
				puttyConfig.SetValue("ProxyPort", pProxyPort);
				puttyConfig.SetValue("ProxyUsername", pProxyUser);
				puttyConfig.SetValue("ProxyPassword", pProxyPass);
				telnetCmd = string.Empty;
			}

			puttyConfig.SetValue("ProxyTelnetCommand", telnetCmd);

			// The enum's integer value is what the session stores.
			puttyConfig.SetValue("ProxyMethod", (int)pProxyMethod);
			puttyConfig.SetValue("ProxyDNS", 1);

			puttyConfig.Close();
		}

		protected override string ConnectionScript
		{
			get
			{
				// Every read of this property writes a new temp key file; its path is quoted in
				// the command.
				string privKey = writeTempFile(SyncInfo.PrivateKeyPuTTYFormat, ".tmp", 100);
				string cmd = @"@""{0}DorneVio.SAgent.exe"" -load DorneVio -ssh -P {1} -2 -i ""{2}"" {3}@{4} ""unison-{5} -server {6} {7} {8} {9}""";

				return string.Format(cmd, 
					SyncSettings.ProgFilesDir, 
					SyncInfo.SSHPort, 
					privKey, 
					SyncInfo.RemoteAccount, 
					SyncInfo.SSHHostname, 
					SyncInfo.SynchronizerVersion,
					SyncInfo.SoftwareVersion,
					SyncInfo.Name, 
					SyncInfo.LocationID.ToString(),
					SyncInfo.SyncToken);
				
			}
		}

		protected override UInt32[] ChildProcesses
		{
			get
			{
				// No child process IDs are reported.
				return new UInt32[0];
			}
		}

		public override string RemoteRoot
		{
			get { return @"ssh://" + SyncInfo.RemoteAccount + "@" + SyncInfo.SSHHostname + "/" + SyncInfo.RemotePath + "/"; }
		}

		public override bool getChildProcesses(int pid)
		{
			return true;
		}
	}
}
