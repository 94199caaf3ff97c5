/*
 * Maps and unmaps a network drive letter for a remote WebDAV path through the Windows networking
 * API in mpr.dll, and reports the state of the local WebDAV client. connect may first cancel an
 * existing mapping through disconnect. It then adds the connection and turns any positive return
 * code into a Win32Exception. getInfo collects the WebClient service status and the versions of
 * two system DLLs into one text block.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Diagnostics;
using Logging;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class WebDAV : IWebDAV
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(WebDAV));

        #region Interop structs and declaerations

        const int RESOURCETYPE_DISK = 0x00000001;
        const int CONNECT_INTERACTIVE = 0x00000008;

        /// <summary>
        /// Field order must match the native NETRESOURCE layout, because the struct is marshalled
        /// sequentially by default. Its strings go as ANSI to the A entry points.
        /// </summary>
        private struct structNetResource
        {
            public int iScope;
            public int iType;
            public int iDisplayType;
            public int iUsage;
            public string sLocalName;
            public string sRemoteName;
            public string sComment;
            public string sProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
        private static extern int WNetAddConnection2A(ref structNetResource pstNetRes, string psPassword, string psUsername, int piFlags);
        [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
        private static extern int WNetCancelConnection2A(string psName, int piFlags, int pfForce);

        #endregion

        #region IWebDAV Members

        public void connect(string pRemotePath, string pLocalPath, bool pForce, String pUsername, String pPassword)
        {
            // Only the drive letter is kept, so "Z:\share" becomes "Z:". An empty or null path
            // throws here, before anything is sent.
            pLocalPath = pLocalPath.Substring(0, 1) + ":";
            
            structNetResource NetRes = new structNetResource();
            NetRes.iScope = 2;
            NetRes.iType = RESOURCETYPE_DISK;
            NetRes.iDisplayType = 3;
            NetRes.iUsage = 1;
            NetRes.sRemoteName = pRemotePath;
            NetRes.sLocalName = pLocalPath;

            int iFlags = 0;
            // Credentials are sent only as a pair: if either one is missing, both become null.
            if (string.IsNullOrEmpty(pUsername) || string.IsNullOrEmpty(pPassword))
            {
                pUsername = null;
                pPassword = null;
            }

            iFlags += CONNECT_INTERACTIVE;
            // A forced connect first drops any mapping on the same drive or remote path. Every
            // error is ignored, so a missing mapping does not stop the connect.
            if (pForce) { try { disconnect(pRemotePath, pLocalPath, true); } catch { } }

            int WNetAddConnection2AResult = WNetAddConnection2A(ref NetRes, pPassword, pUsername, iFlags);
            if (WNetAddConnection2AResult > 0)
                throw new Win32Exception(WNetAddConnection2AResult);

            return;

        }

        public void disconnect(String pRemotePath, String pLocalPath, bool pForce)
        {
            // Shortening an already shortened "Z:" leaves it unchanged, which matters because
            // connect passes its shortened value here.
            pLocalPath = pLocalPath.Substring(0, 1) + ":";
            int iForce = Convert.ToInt32(pForce);
            int iFlags = 0;

            // The drive letter is tried first, and the connection is cancelled by remote path only
            // if that fails. The result of the last attempt decides whether an exception is
            // thrown.
            int iWNetCancelConnection2A = WNetCancelConnection2A(pLocalPath, iFlags, iForce);
            if (iWNetCancelConnection2A != 0)
                iWNetCancelConnection2A = WNetCancelConnection2A(pRemotePath, iFlags, iForce);


            if (iWNetCancelConnection2A > 0)
                throw new Win32Exception(iWNetCancelConnection2A);
        }

        public string getInfo()
        {
            string mInfo = "Windows WebDAV client." + Environment.NewLine;

            // Each probe has its own try block, so a failure appends an Unable line, logs the
            // error and moves on to the next probe.
            try
            {
                using (ServiceController WebClientServiceController = new ServiceController("WebClient"))
                {
                    mInfo += "WebClient service status: " + WebClientServiceController.Status.ToString() + Environment.NewLine;
                }
            }
            catch(Exception ex)
            {
                mInfo += "Unable to get WebCLient service status" + Environment.NewLine;
                log.Error(ex.Message);
                log.Info(ex.StackTrace);
            }

            try
            {
                mInfo += "WebClnt.dll: " + FileVersionInfo.GetVersionInfo(Environment.SystemDirectory + "\\WebClnt.dll").ProductVersion + Environment.NewLine;
            }
            catch(Exception ex)
            {
                mInfo += "Unable to get WebClnt.dll version" + Environment.NewLine;
                log.Error(ex.Message);
                log.Info(ex.StackTrace);
            }

            try
            {
                mInfo += "DavClnt.dll: " + FileVersionInfo.GetVersionInfo(Environment.SystemDirectory + "\\DavClnt.dll").ProductVersion + Environment.NewLine;
            }
            catch(Exception ex)
            {
                mInfo += "Unable to get DavClnt.dll version" + Environment.NewLine;
                log.Error(ex.Message);
                log.Info(ex.StackTrace);
            }

            return mInfo;
        }

        #endregion
    }
}
