using System;
using System.Text;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using Utilities.Threading;
using log4net;
using DaldeNor;

namespace Utilities.ErrorReporting
{
    //! [ErrorReporter]

    /// <summary>
    /// ErrorReporter provides a way to instantly send a report of a severe event to the developers
    /// so that we may keep track of how our software is performing in the field.
    /// </summary>
    public static class ErrorReporter
    {
        #region Private Members
        private static readonly ILog log = LogManager.GetLogger(typeof(ErrorReporter));

        /// <summary>
        /// Every setting starts as an empty string, so a report sent before setup posts empty
        /// fields.
        /// </summary>
        private static string m_sLocationId = string.Empty;
        private static string m_sLogSalt = string.Empty;

        private static string m_sVersion = string.Empty;
        private static string m_sDotNetFrameworkVersion = string.Empty;
        private static string m_sOperatingSystem = string.Empty;

        private static string m_sDorneVioLogFilePath = string.Empty;

        private static string m_sInsecureLogUrl = string.Empty;
        private static string m_sSecureLogUrl = string.Empty;

        private static WebProxy _objSecureProxy = null;
        private static WebProxy _objInsecureProxy = null;

        /// <summary>
        /// This boundary must match the one named in the Content-Type header, and it must never
        /// occur inside a message or a log excerpt, or the server will split the form at the wrong
        /// place.
        /// </summary>
        private static string m_strBoundary = "---------------------------7d4285126106b0";
        private static int m_iTimeOut = 30000; // 30 seconds
        private static bool _bKerberos = false;
        #endregion

        #region Public Static Properties
        /// <summary>
        /// LocationId: 'div' id of the entity installing DorneVio.
        /// </summary>
        public static string LocationID
        {
            get { return m_sLocationId; }
            set { m_sLocationId = value; }
        }

        /// <summary>
        /// Hash salt (key). Used in creating a hashed version of error reports.
        /// </summary>
        public static string LogSalt
        {
            get { return m_sLogSalt; }
            set { m_sLogSalt = value; }
        }

        /// <summary>
        /// DotNetFrameworkVersion. Queried once and then cached so the query doesn't need to be done again.
        /// </summary>
        public static string DotNetFrameworkVersion
        {
            get
            {
                // Only a non-empty result is cached. If the query throws, the error text is
                // returned but not stored, so the next read runs the query again.
                if (string.IsNullOrEmpty(m_sDotNetFrameworkVersion))
                {
                    try
                    {
                        m_sDotNetFrameworkVersion = CurrentEnvironment.InstalledDotNetFrameWorks;
                    }
                    catch (Exception ex)
                    {
                        return string.Format("An error occurred while getting the .NET FrameWork version: {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
                    }
                }
                return m_sDotNetFrameworkVersion;
            }
        }

        /// <summary>
        /// CurrentOperatingSystem. Queried once and then cached so the query doesn't need to be done again.
        /// </summary>
        public static string CurrentOperatingSystem
        {
            get
            {
                // This follows the same caching rule as the framework version: only a successful
                // result is kept.
                if (string.IsNullOrEmpty(m_sOperatingSystem))
                {
                    try
                    {
                        m_sOperatingSystem = CurrentEnvironment.CurrentOperatingSystem.ToString();
                    }
                    catch (Exception ex)
                    {
                        return string.Format("An error occurred while getting the Operating System: {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
                    }
                }
                return m_sOperatingSystem;
            }
        }

        /// <summary>
        /// Version of DorneVio (Assembly)
        /// </summary>
        public static string Version
        {
            get
            {
                if (string.IsNullOrEmpty(m_sVersion))
                {
                    try
                    {
                        // This is the version of the assembly that holds this code, which may
                        // differ from the version of the main program.
                        m_sVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                    catch (Exception ex)
                    {
                        return string.Format("An error occurred while getting the Assembly version: {0}{1}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
                    }
                }
                return m_sVersion;
            }
        }

        /// <summary>
        /// Path of the DorneVio log file
        /// </summary>
        public static string DorneVioLogFile
        {
            get { return m_sDorneVioLogFilePath; }
            set { m_sDorneVioLogFilePath = value; }
        }

        /// <summary>
        /// URL of server log file from secure network.
        /// </summary>
        public static string SecureLogUrl
        {
            get { return m_sSecureLogUrl; }
            set { m_sSecureLogUrl = value; }
        }

        /// <summary>
        /// URL of server log file from insecure network.
        /// </summary>
        public static string InsecureLogUrl
        {
            get { return m_sInsecureLogUrl; }
            set { m_sInsecureLogUrl = value; }
        }

        /// <summary>
        /// The proxy we use over the secure network. Leave Null for none.
        /// </summary>
        public static WebProxy SecureProxy
        {
            get { return _objSecureProxy; }
            set { _objSecureProxy = value; }
        }



        /// <summary>
        /// The proxy we use over the insecure network. Leave Null for none.
        /// </summary>
        public static WebProxy InsecureProxy
        {
            get { return _objInsecureProxy; }
            set { _objInsecureProxy = value; }
        }

        /// <summary>
        /// Use "integrated kerberos security" for the proxied connection?
        /// </summary>
        public static bool Kerberos
        {
            get { return _bKerberos; }
            set { _bKerberos = value; }
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Reports an event by using this top level report function and providing the arguments.
        /// </summary>
        /// <param name="pCode">A LogCode enum. What kind of event is this?</param>
        /// <param name="pMsg">Description of the event</param>
        public static void report(LogCode pCode, string pMsg, bool pSendDorneVioLogFile)
        {
            report(pCode, pMsg, true, pSendDorneVioLogFile, null);
        }

        public static void report(LogCode pCode, string pMsg, bool pSendDorneVioLogFile, string pUnisonLogFile)
        {
            report(pCode, pMsg, true, pSendDorneVioLogFile, pUnisonLogFile);
        }

        /// <summary>
        /// Every public overload comes here. pLog4net is false when the caller has already written
        /// the details to the log, so the event is not logged twice. The log excerpts are read on
        /// the calling thread, and only the post runs on a worker.
        /// </summary>
        private static void report(LogCode pCode, string pMsg, bool pLog4net, bool pSendDorneVioLogFile, string pUnisonLogFile)
        {
            try
            {
                if (pLog4net)
                {
                    log.Info(string.Format("Reported event with code {0}[{1}]: {2}", (int)pCode, pCode.ToString(), pMsg));
                }
                LogObject objLog = new LogObject();
                objLog.code = pCode;
                objLog.message = pMsg;
                if (pSendDorneVioLogFile)
                {
                    // Each excerpt keeps the last 10000 characters of the file. The retry count of
                    // 5 is passed in but never used by the reader.
                    objLog.DorneVioLog = getFileContents(DorneVioLogFile, 10000, 5);
                }
                if (!string.IsNullOrEmpty(pUnisonLogFile))
                {
                    objLog.UnisonLog = getFileContents(pUnisonLogFile, 10000, 5);
                }

                // Threading
                WebRequestWorker<LogObject, bool> objDelegateWorker = new WebRequestWorker<LogObject, bool>();
                objDelegateWorker.RunAsync(sendReport, objLog);
            }
            catch (Exception) { ;}  // If the error reporter wants to fail and an exception is thrown, just let it go. 
        }

        /// <summary>
        /// If you pass in the exception, the report function will automatically find all the content and send it along to the server.
        /// </summary>
        /// <param name="pCode">A LogCode enum. What kind of event is this?</param>
        /// <param name="pMsg">A short description of the error for the devs.</param>
        /// <param name="pEx">The exception.</param>
        public static void report(LogCode pCode, string pMsg, Exception pEx)
        {
            try
            {
                // A null exception falls back to a plain report that includes the log file.
                if (pEx == null)
                {
                    report(pCode, pMsg, true, true, null);
                    return;
                }
                else
                {
                    int iCount;
                    try
                    {
                        // The loop body is empty. Because iCount is never decremented, the loop
                        // simply walks to the innermost exception, and the report below describes
                        // only that innermost one.
                        for (iCount = 10; pEx.InnerException != null && iCount > 0; pEx = pEx.InnerException)
                        {
                        }

                    }
                    catch (Exception) { ;}

                    log.Error(pMsg);
                    log.Error(pEx.GetType().Name + ": " + pEx.Message);
                    log.Debug(pEx.StackTrace);
                    StringBuilder objBuilder = new StringBuilder(pMsg);
                    objBuilder.Append(Environment.NewLine);
                    objBuilder.AppendLine(pEx.GetType().Name + ": " + pEx.Message);
                    objBuilder.AppendLine(pEx.StackTrace);
                    // pLog4net is false because the message and stack were already logged just
                    // above.
                    report(pCode, objBuilder.ToString(), false, true, null);
                }
            }
            catch (Exception) { ;}   // If the error reporter wants to fail and an exception is thrown, just let it go. 
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Packages up the log object into a multipart form post, then calls a private function to send it.
        /// </summary>
        /// <param name="pLogObject">The data to report.</param>
        /// <returns>The result of the web request.</returns>
        private static bool sendReport(LogObject pLogObject)
        {
            bool bSuccess;
            // A fresh pepper is used for each report, so the same message produces a different
            // hash each time. The server can check the report by hashing the salt plus the pepper.
            Guid objPepper = Guid.NewGuid();

            // The field named LogDescription receives the enum name of the code, and LogCode
            // receives its numeric value.
            string sPost = "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[LogMsg]\"" + Environment.NewLine + Environment.NewLine + pLogObject.message + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[LogDescription]\"" + Environment.NewLine + Environment.NewLine + pLogObject.code + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[LogCode]\"" + Environment.NewLine + Environment.NewLine + ((int)pLogObject.code) + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[Version]\"" + Environment.NewLine + Environment.NewLine + Version + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[DotNetFrameworkVersion]\"" + Environment.NewLine + Environment.NewLine + DotNetFrameworkVersion + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[OperatingSystem]\"" + Environment.NewLine + Environment.NewLine + CurrentOperatingSystem + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[LocationID]\"" + Environment.NewLine + Environment.NewLine + LocationID + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[Pepper]\"" + Environment.NewLine + Environment.NewLine + objPepper.ToString() + Environment.NewLine +
                        "--" + m_strBoundary + Environment.NewLine + "Content-Disposition: form-data; name=\"DashboardLog[Hash]\"" + Environment.NewLine + Environment.NewLine + hash(objPepper) + Environment.NewLine +
                        "--" + m_strBoundary;

            if (!string.IsNullOrEmpty(pLogObject.DorneVioLog))
            {
                sPost +=    Environment.NewLine +
                            "Content-Disposition: form-data; name=\"DorneVioLogFile\"; filename=\"log.txt\"" + Environment.NewLine +
                            "Content-Transfer-Encoding: 8bit" + Environment.NewLine +
                            "Content-Type: text/plain; charset=utf-8" + Environment.NewLine + Environment.NewLine +
                            pLogObject.DorneVioLog + Environment.NewLine +
                            "--" + m_strBoundary;
            }
            if (!string.IsNullOrEmpty(pLogObject.UnisonLog))
            {
                sPost +=    Environment.NewLine +
                            "Content-Disposition: form-data; name=\"UnisonLogFile\"; filename=\"unison.log\"" + Environment.NewLine +
                            "Content-Transfer-Encoding: 8bit" + Environment.NewLine +
                            "Content-Type: text/plain; charset=utf-8" + Environment.NewLine + Environment.NewLine +
                            pLogObject.UnisonLog + Environment.NewLine +
                            "--" + m_strBoundary;
            }
            // The final boundary gets the closing "--", which ends the multipart body.
            sPost += "--";

            try
            {
                httpPost(sPost);
                bSuccess = true;
            }
            catch (WebException)
            {
                bSuccess = false;
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred while sending error report");
                log.Error(ex.Message);
                log.Debug(ex.StackTrace);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// This returns the tail of the file, up to iCharsToKeep characters. For example, with a
        /// 25000-character file and 10000 kept, the result starts at index 15000. It never throws;
        /// on any failure it returns an error text in place of the contents.
        /// </summary>
        private static string getFileContents(string sPath, int iCharsToKeep, int iRetryCount)
        {
            StreamReader objReader = null;
            try
            {
                try
                {
                    objReader = File.OpenText(sPath);
                }
                catch (IOException ex)
                {
                    if (objReader != null) { objReader.Close(); objReader.Dispose(); }
                    // A file locked by another process is recognised by the English wording of the
                    // exception message, so with other system languages this check fails and the
                    // generic error text is attached instead.
                    if (ex.Message.EndsWith("because it is being used by another process."))
                    {
                        return "Unable to attach the logfile to the errorReport. The file is in use.";
                    }
                    else
                    {
                        throw ex;
                    }
                }
                string sReturn = objReader.ReadToEnd();
                int iStart = 0;
                if (sReturn.Length > iCharsToKeep)
                {
                    iStart = sReturn.Length - iCharsToKeep;
                }
                sReturn = sReturn.Substring(iStart);
                objReader.Close();
                objReader.Dispose();
                return sReturn;
            }
            catch (Exception ex)
            {
                if (objReader != null) { objReader.Close(); objReader.Dispose(); }
                return "Unable to attach the logfile to the errorReport: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
            }


        }

        private static string hash(Guid pPepper)
        {
            // The digest covers the salt followed by the pepper's default string form; the server
            // has to join them the same way to match.
            return Crypter.MD5(LogSalt + pPepper);
        }

        /// <summary>
        /// The secure URL is tried first, and any failure there falls back to the insecure URL. If
        /// both fail, the error text is returned instead of thrown, so sendReport still counts the
        /// attempt as a success.
        /// </summary>
        private static string httpPost(string pString)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(pString);
            try
            {
                // Try Secure Connection First
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(SecureLogUrl);
                objRequest.Proxy = SecureProxy;
                return httpPost(bytes, objRequest);
            }
            catch (Exception) // Secure Threw Error
            {
                // Try insecure Connection Second
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(InsecureLogUrl);
                try
                {
                    objRequest.Proxy = InsecureProxy;
                    return httpPost(bytes, objRequest);

                }
                catch (Exception ex) // Secure and Insecure Threw Error
                {
                    return ex.Message + Environment.NewLine + ex.StackTrace;
                }
            }
        }
        private static string httpPost(byte[] pBytes, HttpWebRequest objRequest)
        {
            objRequest.UserAgent = ".NET browser";
            objRequest.Method = "POST";
            // The boundary given here must be the same one used to build the body.
            objRequest.ContentType = "multipart/form-data; boundary=" + m_strBoundary;
            objRequest.Timeout = m_iTimeOut; // 30 seconds
            objRequest.KeepAlive = false;
            // Expect100Continue is turned off so the body is sent at once, without waiting for the
            // server to answer first.
            objRequest.ServicePoint.Expect100Continue = false;
            // With Kerberos enabled, the request authenticates as the logged-in Windows user.
            if (Kerberos) { objRequest.Credentials = CredentialCache.DefaultCredentials; }

            /* Set the stream so we can write bytes */
            Stream objRequestStream = null;
            try
            {
                objRequestStream = objRequest.GetRequestStream();
                objRequestStream.Write(pBytes, 0, pBytes.Length);
                objRequestStream.Close();
                objRequestStream.Dispose();
            }
            catch (Exception ex)
            {
                if (objRequestStream != null) { objRequestStream.Close(); objRequestStream.Dispose(); }
                throw ex;
            }

            HttpWebResponse objResponse = null;
            try
            {
                /* Send POST and wait for response */
                objResponse = (HttpWebResponse)objRequest.GetResponse();
                // The response stream is closed through objResponse.Close.
                string sReturn = new StreamReader(objResponse.GetResponseStream(), Encoding.UTF8).ReadToEnd();  // Get server's response
                objResponse.Close();
                return sReturn;
            }
            catch (Exception ex)
            {
                if (objResponse != null) { objResponse.Close(); }
                throw ex;
            }


        }



        #endregion
    }
    //! [ErrorReporter]

    #region Product Specific Code

    /// <summary>
    /// Data Structure for holding all the params we send along.
    /// </summary>
    internal class LogObject
    {
        public LogCode code;
        public string message;
        public string DorneVioLog;
        public string UnisonLog;
    }
    #endregion
}
