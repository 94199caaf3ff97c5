/*
 * Static facades that give the rest of the program one call site per platform service. Each class
 * inherits UtilitiesAbstractFactory for its interface and forwards every call, and every event
 * subscription, to the ConcreteFactory that base provides, so the work and any state live in that
 * implementation rather than here. SSLValidator is the only facade that keeps data of its own: the
 * URL given to init and a logger. Two members do not rely on the implementation doing the work:
 * NetworkMonitor.IsNetworkAvailable asks .NET directly, and SendMessage.CanSendMessage turns a
 * failure to obtain the implementation into false.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Logging;
using ShellExtension.Data;
using Utilities.Interfaces;

namespace Utilities
{
    // Written from their callers (065, 066, 068): static fronts that hand each call to the platform
    // implementation of the 049 interface (107 Utilities.Windows, 054 Utilities.MacOS), like Reboot and FileSystem.

    public class Browser : UtilitiesAbstractFactory<IBrowser>
    {
        /// <summary>
        /// Both calls pass the URL and the post fields to the implementation unchanged, so any
        /// checking or encoding is left to it.
        /// </summary>
        public static void go(string pUrl) => ConcreteFactory.go(pUrl);
        public static void post(string pUrl, string pPostFields) => ConcreteFactory.post(pUrl, pPostFields);
    }

    /// <summary>
    /// Drive letter checks and lookups are answered entirely by the implementation; the facade adds
    /// no caching, so each call reaches the implementation again.
    /// </summary>
    public class Drive : UtilitiesAbstractFactory<IDrive>
    {
        public static bool ValidFormat(string pDrive) => ConcreteFactory.ValidFormat(pDrive);
        public static string firstUnusedDrive() => ConcreteFactory.firstUnusedDrive();
        public static List<string> getUnusedDrives() => ConcreteFactory.getUnusedDrives();
        public static bool Exists(string pDriveLetter) => ConcreteFactory.Exists(pDriveLetter);
        public static bool IsMounted(string pDataLocation, string pMountPoint) => ConcreteFactory.IsMounted(pDataLocation, pMountPoint);
    }

    /// <summary>
    /// The three overloads map one to one onto the implementation's overloads rather than filling
    /// in defaults here, so what a missing title or button set means is decided per platform.
    /// </summary>
    public class MessageBox : UtilitiesAbstractFactory<IMessageBox>
    {
        public static void show(string pText) => ConcreteFactory.show(pText);
        public static void show(string pText, string pTitle) => ConcreteFactory.show(pText, pTitle);
        public static void show(string pText, string pTitle, MessageBoxButtons pButtons) => ConcreteFactory.show(pText, pTitle, pButtons);
    }

    public class Clipboard : UtilitiesAbstractFactory<IClipboard>
    {
        public static void SetText(string pValue) => ConcreteFactory.SetText(pValue);
    }

    public class SendMessage : UtilitiesAbstractFactory<ISendMessage>
    {
        /// <summary>False where no implementation for this platform can be loaded.</summary>
        public static bool CanSendMessage
        {
            get
            {
                // A null implementation and an exception thrown while obtaining it both give
                // false, so callers can test this before RefreshExplorer. The other members of
                // this class and the other facades have no such guard, so the same failure would
                // reach their callers as an exception.
                try { return ConcreteFactory != null; }
                catch (Exception) { return false; }
            }
        }

        public static void RefreshExplorer() => ConcreteFactory.RefreshExplorer();
        public static void RefreshExplorer(string path) => ConcreteFactory.RefreshExplorer(path);
        public static void RefreshExplorerDrivers(string path) => ConcreteFactory.RefreshExplorerDrivers(path);
    }

    public class ShellShortCut : UtilitiesAbstractFactory<IShellShortCut>
    {
        public static void CreateShortCut(string pShortCut, string pCurrentPath, string pIconFilename) =>
            ConcreteFactory.CreateShortCut(pShortCut, pCurrentPath, pIconFilename);
    }

    public class CloudStorage : UtilitiesAbstractFactory<ICloudStorage>
    {
        public static void RegisterDriveAsCloudStorage(string WorkspaceID, string DisplayName, string Description, string ImageUrl,
            string LearnMoreURL, string ManageURL, string LocalFolderRoot, string assemblyLocation) =>
            ConcreteFactory.RegisterDriveAsCloudStorage(WorkspaceID, DisplayName, Description, ImageUrl, LearnMoreURL, ManageURL, LocalFolderRoot, assemblyLocation);

        public static void RemoveDriveAsCloudStorage(string WorkspaceID) => ConcreteFactory.RemoveDriveAsCloudStorage(WorkspaceID);
    }

    public class WebDAV : UtilitiesAbstractFactory<IWebDAV>
    {
        public static void connect(string pRemotePath, string pLocalPath, bool pForce, string pUsername, string pPassword) =>
            ConcreteFactory.connect(pRemotePath, pLocalPath, pForce, pUsername, pPassword);
        public static void disconnect(string pRemotePath, string pLocalPath, bool pForce) => ConcreteFactory.disconnect(pRemotePath, pLocalPath, pForce);
        public static string getInfo() => ConcreteFactory.getInfo();
    }

    public class FileManager : UtilitiesAbstractFactory<IFileManager>
    {
        public static void open(string pPath) => ConcreteFactory.open(pPath);
    }

    public class NetworkMonitor : UtilitiesAbstractFactory<INetworkMonitor>
    {
        public static event EventHandler networkChanged
        {
            // Subscribing and unsubscribing go straight to the implementation's event, so that
            // object holds the handlers and raises them. Removing a handler needs the same
            // delegate instance that was added.
            add { ConcreteFactory.networkChanged += value; }
            remove { ConcreteFactory.networkChanged -= value; }
        }

        /// <summary>
        /// Starting and stopping the monitoring is left to the implementation, and networkChanged
        /// is raised by it, not by this class.
        /// </summary>
        public static void run() => ConcreteFactory.run();
        public static void stop() => ConcreteFactory.stop();

        /// <summary>True when any network interface other than loopback/tunnel is up.</summary>
        public static bool IsNetworkAvailable() => NetworkInterface.GetIsNetworkAvailable();
    }

    public class ShellExtensionsControl : UtilitiesAbstractFactory<IShellExtensionsControl>
    {
        public static void StartOverlay() => ConcreteFactory.StartOverlay();
        public static void StopOverlay() => ConcreteFactory.StopOverlay();

        /// <summary>Stops and starts the overlay, so it reloads paths, settings and statuses.</summary>
        public static void RestartOverlay()
        {
            // The order matters: starting first and stopping second would leave the overlay
            // stopped. Calling the implementation directly has the same effect as StopOverlay
            // followed by StartOverlay.
            ConcreteFactory.StopOverlay();
            ConcreteFactory.StartOverlay();
        }

        public static string GetOverlayIdentiefier() => ConcreteFactory.GetOverlayIdentiefier();
        public static void NotifNewFileserver() => ConcreteFactory.NotifNewFileserver();
        /// <summary>
        /// These calls only forward their arguments: paths, statuses, settings arrays and queue
        /// messages are not checked or copied here, so the implementation receives the caller's own
        /// array references.
        /// </summary>
        public static void SendStatus(string path, Status status) => ConcreteFactory.SendStatus(path, status);
        public static void SendPaths(string[] paths) => ConcreteFactory.SendPaths(paths);
        public static void SendSettings(ShellSetting[] settings) => ConcreteFactory.SendSettings(settings);
        public static void Send(string pQueue, ContextEventMessage pMessage) => ConcreteFactory.Send(pQueue, pMessage);
    }

    public class IpcClient : UtilitiesAbstractFactory<IIpcClient>
    {
        /// <summary>
        /// find and sendTo are independent calls, and nothing here makes sendTo depend on an
        /// earlier successful find.
        /// </summary>
        public static bool find(string pListener) => ConcreteFactory.find(pListener);
        public static void sendTo(string pListener, IpcMessages pIpcMessage, IpcData pIpcData) => ConcreteFactory.sendTo(pListener, pIpcMessage, pIpcData);
    }

    public class IpcListener : UtilitiesAbstractFactory<IIpcListener>
    {
        public static void activate(string pName) => ConcreteFactory.activate(pName);
        public static bool Status() => ConcreteFactory.Status();

        /// <summary>
        /// These events forward to the implementation's events in the same way as
        /// NetworkMonitor.networkChanged, so handlers must be removed with the same delegate
        /// instances they were added with.
        /// </summary>
        public static event ipcActivateEventHandler ipcActivate { add { ConcreteFactory.ipcActivate += value; } remove { ConcreteFactory.ipcActivate -= value; } }
        public static event ipcQuitEventHandler ipcQuit { add { ConcreteFactory.ipcQuit += value; } remove { ConcreteFactory.ipcQuit -= value; } }
        public static event ipcDataEventHandler ipcData { add { ConcreteFactory.ipcData += value; } remove { ConcreteFactory.ipcData -= value; } }
        public static event EventHandler<ContextEventArguments> ipcContextEvent { add { ConcreteFactory.ipcContextEvent += value; } remove { ConcreteFactory.ipcContextEvent -= value; } }
        public static event EventHandler<LookupEventArgs> ipcLookup { add { ConcreteFactory.ipcLookup += value; } remove { ConcreteFactory.ipcLookup -= value; } }
    }

    /// <summary>
    /// Static front of ISSLValidator and base of its implementations, which route certificate checks
    /// to ValidateCertificate.
    /// </summary>
    public class SSLValidator : UtilitiesAbstractFactory<ISSLValidator>
    {
        /// <summary>
        /// There is one logger for the class, shared by every ValidateCertificate call from any
        /// implementation.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SSLValidator));

        /// <summary>The secure log server URL given at init; its certificate is checked like any other.</summary>
        public static string SecureLogUrl { get; private set; }

        public static void init(string pSecureLogUrl)
        {
            // SecureLogUrl is set before the implementation's init runs, so its value is already
            // readable during that call. The setter is private, so init is the only place it
            // changes.
            SecureLogUrl = pSecureLogUrl;
            ConcreteFactory.init();
        }

        /// <summary>Accepts a certificate only when the platform found no policy error; rejections are logged.</summary>
        protected static bool ValidateCertificate(object sender, X509Certificate remoteCert, SslPolicyErrors sslPolicyErrors)
        {
            // Any flag rejects the certificate. For example, RemoteCertificateNameMismatch alone,
            // or combined with RemoteCertificateChainErrors, returns false. No certificate or host
            // is exempt from this check.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            // remoteCert can be null, for example with RemoteCertificateNotAvailable. The
            // null-conditional then gives a blank subject in the message instead of throwing.
            log.Warn(string.Format("Rejected certificate {0}: {1}", remoteCert?.Subject, sslPolicyErrors));
            return false;
        }
    }
}
