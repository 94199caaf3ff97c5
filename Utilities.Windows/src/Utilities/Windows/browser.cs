/*
 * Implements IBrowser. go hands a URL to the shell to open. post sends form fields as an HTTP POST
 * through a COM browser object and then makes it visible. Errors in either are logged rather than
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Logging;
using Utilities.Interfaces;
using SHDocVw;
namespace Utilities.Windows
{
    class Browser : IBrowser
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof (Browser));
        #region IBrowser Members

        public void go(string pUrl)
        {
            // Null, empty and whitespace-only URLs are ignored without logging.
            if (pUrl != null && pUrl.Trim() != "")
            {
               
                try
                {
                    Process.Start(pUrl);
                }
                catch (System.ComponentModel.Win32Exception win32ex)
                {
                    log.Error("Exception in Browser.go");
                    log.Error(win32ex.Message);
                    log.Info(win32ex.StackTrace);
                }
            }
        }

        public void post(string pUrl, string pPostFields)
        {
            try
            {
                // The CLSID is resolved to a type and cast to the SHDocVw InternetExplorer
                // interface. A missing registration or a failed cast falls into the catch below.
                InternetExplorer objIe =
                    (InternetExplorer) Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0002DF01-0000-0000-C000-000000000046")));

                object objHTTPHeaders = "Content-Type: application/x-www-form-urlencoded\n\r";
                object objPostData = null;
                object objFlags = null;
                object strTargetFrameName = null;
                // The fields are sent as ASCII bytes, so non-ASCII characters become '?'. No URL
                // encoding is done here, so callers must supply an already encoded string.
                objPostData = Encoding.ASCII.GetBytes(pPostFields);
                objIe.Navigate(pUrl, ref objFlags,
                    ref strTargetFrameName, ref objPostData, ref objHTTPHeaders);
                objIe.Visible = true;

            }
            catch (System.Exception ex)
            {
                log.Error("Exception in Browser.post");
                log.Error(ex.Message);
                log.Info(ex.StackTrace);    
            }
        }

        #endregion
    }
}
