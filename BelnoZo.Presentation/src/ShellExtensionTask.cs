/*
 * Enforces a single running instance and routes requests from the shell's context menu, the shell
 * extension and the services call to forms, sync actions and ignore-rule changes. init first
 * checks for a running instance, which may end the process, then subscribes to
 * AppController.servicesCalled and wires each listener event to a static handler. Most handlers
 * open a form through GUIManager for the given path. The ignore handlers turn the absolute path
 * into a workspace-relative one and add or remove a user ignore for the entry and, for a
 * directory, for its contents pattern. Some handlers first unescape Windows paths, removing single
 * backslashes and collapsing doubled ones.
 */
using Client.Vault.Dashboard;
using Ignores;
using IO.Filesystem;
using Logging;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Branding;
using Shell;
using Shell.ContextMenu;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Utilities;
using Utilities.Interfaces;
using UserIgnoreType = Ignores.UserIgnoreType;
using UnisonIgnoreType = Ignores.UnisonIgnoreType;

namespace BelnoZo.Presentation {
    ///<summary>
    /// The main part of handling incoming requests from the shell (contextmenu and so on)
    ///</summary>
    internal class ShellExtensionTask {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof(ShellExtensionTask));

        /// <summary>
        /// Kept in static fields so the listeners and their event subscriptions stay referenced for
        /// the life of the process.
        /// </summary>
        private static ContextMenuActionListener ContextMenuRequestListener;
        private static ActionListener ShellExtensionActionListener;

        // used to send the host IpcMessage inorder to handle the
        // shellEventTypes request
        private static String _strWndMsgFormName = String.Format("{0}.WndMsgForm", BrandSettings.AppWndHandle).Replace(" ", "");
        /// <summary>
        /// Held in a static field so the named mutex stays owned by this process.
        /// </summary>
        private static Mutex singleInstanceMutex;

        public static void init() {
            // Called first, so a second instance signals the first one and exits before it
            // subscribes any listeners.
            SingleInstance_Activate();
            AppController.servicesCalled += AppController_servicesCalled;

            ContextMenuRequestListener = new ContextMenuActionListener(BrandSettings.AppWndHandle);
            ShellExtensionActionListener = new ActionListener();

            ContextMenuRequestListener.AddIgnore += ContextMenuRequestListener_AddIgnore;
            ContextMenuRequestListener.Connect += ContextMenuRequestListener_Connect;
            ContextMenuRequestListener.CreateDirectory += ContextMenuRequestListener_CreateDirectory;
            ContextMenuRequestListener.Disconnect += ContextMenuRequestListener_Disconnect;
            ContextMenuRequestListener.GetLink += ContextMenuRequestListener_GetLink;
            ContextMenuRequestListener.Invite += ContextMenuRequestListener_Invite;
            ContextMenuRequestListener.Lock += ContextMenuRequestListener_Lock;
            ContextMenuRequestListener.RemoveIgnore += ContextMenuRequestListener_RemoveIgnore;
            ContextMenuRequestListener.SendPrideRia += ContextMenuRequestListener_SendPrideRia;
            ContextMenuRequestListener.SendFolderLink += ContextMenuRequestListener_SendFolderLink;
            ContextMenuRequestListener.SyncNow += ContextMenuRequestListener_SyncNow;
            ContextMenuRequestListener.SyncProblemHandler += ContextMenuRequestListener_SyncProblemHandler;
            ContextMenuRequestListener.UnLock += ContextMenuRequestListener_UnLock;

            ShellExtensionActionListener.Activate += ShellExtensionActionListener_Activate;
            ShellExtensionActionListener.Quit += ShellExtensionActionListener_Quit;
        }

        private static void ShellExtensionActionListener_Quit(object sender, EventArgs e) {
            Log.Info("Received Quit event: shutting down.");
            GUIManager.exit(false);
        }

        private static void ShellExtensionActionListener_Activate(object sender, EventArgs e) {
            // There are three cases: with no accounts it shows the add-account wizard, with
            // accounts but none logged on it shows logon, and otherwise it shows the dashboard.
            if (AccountFactory.getInstance().GetAll().Count > 0) {
                if (AccountFactory.getInstance().getLoggedOnAccounts().Count == 0) {
                    GUIManager.show(new LogonFormInfo());
                } else {
                    GUIManager.show(new DashboardFormInfo());
                }
            } else {
                Log.Info("ShellExtensionTask: No Accounts Found ==> showing AddAccountWizard.");
                GUIManager.show(new AddAccountWizardFormInfo());
            }
        }

        private static void ContextMenuRequestListener_UnLock(object sender, string e) {
            // Unlock applies only to files; IsFolder reads the attributes of the path, which
            // throws if the path does not exist.
            if (!IsFolder(e))
                GUIManager.show(new UnlockFormInfo(e));
        }

        private static void ContextMenuRequestListener_SyncProblemHandler(object sender, EventArgs e) {
            GUIManager.show(new SyncProblemHandlerFormInfo());
        }

        private static void ContextMenuRequestListener_SyncNow(object sender, string e) {
            // Syncs the workspace that contains the given file path.
            Syncer.sync(WorkspaceFactory.getInstance().getByFilePath(e));
        }

        private static void ContextMenuRequestListener_SendFolderLink(object sender, string e) {
            GUIManager.show(new FolderLinkFormInfo(e));
        }

        private static void ContextMenuRequestListener_SendPrideRia(object sender, string e) {
            GUIManager.show(new PrideRiaFormInfo(e));
        }

        private static void ContextMenuRequestListener_RemoveIgnore(object sender, string e) {
            String fullPath = e;
            fullPath = fullPath.Trim();
            // The directory check needs the absolute path on disk, so it runs before the path is
            // made relative; a missing path throws here, outside the try.
            bool isDirectory = CheckIfDirectory(fullPath);
            Workspace workspace = GetWorkspaceByPath(fullPath);
            fullPath = GetRelativePath(fullPath, workspace);
            // Strips one trailing separator. For example, "C:\Root\Docs\" with replica path
            // "C:\Root" becomes "Docs\" and then "Docs".
            fullPath = fullPath.EndsWith("" + Path.DirectorySeparatorChar) || fullPath.EndsWith("/") ? fullPath.Substring(0, fullPath.Length - 1) : fullPath;
            try {
                IDashboardVault vault = VaultManager.GetVault(workspace.Name);
                // Removes the rule for the entry itself; for a directory, a second removal below
                // targets its contents.
                vault.Ignores.RemoveUserIgnore(fullPath);

                if (isDirectory) {

                    // For a directory, a separator and "*" are appended, so "Docs" becomes
                    // "Docs\*" on Windows.
                    if (!fullPath.EndsWith("" + Path.DirectorySeparatorChar) || !fullPath.EndsWith("/"))
                        fullPath = fullPath + Path.DirectorySeparatorChar + "*";
                }

                if (isDirectory) {
                    if (fullPath.EndsWith("" + Path.DirectorySeparatorChar) || fullPath.EndsWith("/")) {
                        fullPath = fullPath + "*";
                    }
                }

                if (isDirectory) {
                    // Removes the contents rule, such as "Docs\*", for directories only.
                    vault.Ignores.RemoveUserIgnore(fullPath);
                }
            } catch (Exception exc) {
                // Only errors from the vault lookup and the removals are logged here.
                Log.Error("Failed to remove a UserIgnore from ShellExtension request for vault [" + workspace.Name + " - " + workspace.Label + "].", exc);
            }
        }

        private static Workspace GetWorkspaceByPath(string path) {
            return WorkspaceFactory.getInstance().getByPath(path);
        }

        private static bool CheckIfDirectory(String pPath) {
            // Tests the Directory attribute bit; File.GetAttributes throws for a path that does
            // not exist.
            return (File.GetAttributes(pPath) & FileAttributes.Directory) == FileAttributes.Directory;
        }

        private static String GetRelativePath(String pPath, Workspace pWorkspace) {
            LocalReplica local = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace);
            // The prefix is removed only if the path starts with the replica's current path, and
            // this comparison is case-sensitive.
            if (pPath.StartsWith(local.CurrentPath)) {
                pPath = pPath.Remove(0, local.CurrentPath.Length);
                pPath = pPath.Trim();
            }
            // Strips every leading forward or back slash, trimming after each one. For example,
            // "\/Docs" becomes "Docs".
            while (pPath.StartsWith("/") || pPath.StartsWith("\\")) {
                pPath = pPath.Remove(0, 1);
                pPath = pPath.Trim();
            }

            return pPath;
        }
        private static void ContextMenuRequestListener_Lock(object sender, String e) {
            if (!IsFolder(e))
                GUIManager.show(new LockFormInfo(e));
        }

        private static void ContextMenuRequestListener_Invite(object sender, String e) {
            String path = e;
            // Invite applies only to folders; a file path does nothing.
            if (IsFolder(path)) {
                if (CurrentEnvironment.Platform == OSPlatform.Windows && !String.IsNullOrEmpty(path)) {
                    // Doubled backslashes are protected by a placeholder, single ones are deleted,
                    // and the placeholder is turned back into one backslash. So "C:\\Root\\Docs"
                    // becomes "C:\Root\Docs", while "a\b" becomes "ab".
                    path = path.Replace("\\\\", "~+-+~");
                    path = path.Replace("\\", "");
                    path = path.Replace("~+-+~", "\\");
                }

                Workspace workspace = WorkspaceFactory.getInstance().getByPath(path);
                LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);

                // Cuts by the length of the replica path without checking the prefix, and
                // Substring throws if the path is shorter than that.
                path = path.Substring(localReplica.CurrentPath.Length);

                if (path.StartsWith("\\") || path.StartsWith("/")) {
                    // Removes only one leading separator, so the form gets a path relative to the
                    // replica root.
                    path = path.Substring(1) ?? "";
                }

                GUIManager.show(new InviteNewGuestFormInfo(workspace, path));
            }
        }

        private static void ContextMenuRequestListener_GetLink(object sender, String e) {
            String path = e;
            // Uses the same backslash unescaping as the Invite handler.
            if (CurrentEnvironment.Platform == OSPlatform.Windows && !String.IsNullOrEmpty(path)) {
                path = path.Replace("\\\\", "~+-+~");
                path = path.Replace("\\", "");
                path = path.Replace("~+-+~", "\\");
            }
            
            // Set before the link form opens so that proxy credentials are asked for while it
            // works.
            Settings.AskProxyCredentials = true;
            GUIManager.show(new GetLinkFormInfo(path));
        }

        private static void ContextMenuRequestListener_Disconnect(object sender, String e) {
            // Disconnects the file's workspace and gives the state as a client-side disconnect.
            WorkspaceTask.getInstance().Disconnect(WorkspaceFactory.getInstance().getByFilePath(e), Sync.SyncState.CLIENT_DISCONNECTED);
        }

        private static void ContextMenuRequestListener_CreateDirectory(object sender, String e) {
            GUIManager.show(new CreateDirectoryFormInfo(e));
        }
        
        private static void ContextMenuRequestListener_Connect(object sender, String e) {
            WorkspaceTask.getInstance().Connect(WorkspaceFactory.getInstance().getByFilePath(e));
        }

        private static void ContextMenuRequestListener_AddIgnore(object sender, String e) {
            String fullPath = e;
            fullPath = fullPath.Trim();
            bool isDirectory = CheckIfDirectory(fullPath);
            Workspace workspace = GetWorkspaceByPath(fullPath);
            fullPath = GetRelativePath(fullPath, workspace);
            fullPath = fullPath.EndsWith("" + Path.DirectorySeparatorChar) || fullPath.EndsWith("/") ? fullPath.Substring(0, fullPath.Length - 1) : fullPath;
            try {
                IDashboardVault vault = VaultManager.GetVault(workspace.Name);

                IUserIgnore userIgnore;
                // For a directory, first adds an ignore for the directory itself if none exists
                // yet.
                if (isDirectory && !vault.Ignores.TryGetUserIgnore(fullPath, out userIgnore)) {
                    vault.Ignores.AddUserIgnore(fullPath, UserIgnoreType.FILE, UnisonIgnoreType.WHOLE_ENTITY, true);
                }

                if (isDirectory) {

                    // For a directory, this appends a separator and "*", so "Docs" becomes
                    // "Docs\*" on Windows.
                    if (!fullPath.EndsWith("" + Path.DirectorySeparatorChar) || !fullPath.EndsWith("/"))
                        fullPath = fullPath + Path.DirectorySeparatorChar + "*";
                }

                if (isDirectory) {
                    if (fullPath.EndsWith("" + Path.DirectorySeparatorChar) || fullPath.EndsWith("/")) {
                        fullPath = fullPath + "*";
                    }
                }

                // Adds the final rule, which is the file itself or the directory's contents
                // pattern, only if it is not already present, so repeated requests do not add
                // duplicates.
                if (!vault.Ignores.TryGetUserIgnore(fullPath, out userIgnore)) {
                    vault.Ignores.AddUserIgnore(fullPath, UserIgnoreType.FILE, UnisonIgnoreType.WHOLE_ENTITY, true);
                }
            } catch (Exception exc) {
                Log.Error("Failed to add a UserIgnore from ShellExtension request for vault [" + workspace.Name + " - " + workspace.Label + "].", exc);
            }
        }

        private static void AppController_servicesCalled(String pPath, String pUserdata) {
            // A request without a path or without a service name is ignored without any message.
            if (string.IsNullOrEmpty(pPath) || string.IsNullOrEmpty(pUserdata)) {
                return;
            }

            if (AccountFactory.getInstance().getLoggedOnAccounts().Count > 0) {
                // Services act only on paths under the file-system mount directory; other paths
                // get an alert instead.
                if (!pPath.StartsWith(Filesystem.Instance.GetMountDir())) {
                    MessageBox.show(String.Format(LocalizedStrings.ServicesOnNonFileServer, BrandSettings.AppDisplayName),
                                    BrandSettings.AppDisplayName, MessageBoxButtons.OK);
                } else {
                    // A service name that matches no case does nothing.
                    switch (pUserdata) {
                        // Share chooses the folder or prideria form from the path type.
                        case "Share":
                            if (IsFolder(pPath)) {
                                GUIManager.show(new FolderLinkFormInfo(pPath));
                            } else GUIManager.show(new PrideRiaFormInfo(pPath));

                            break;

                        // PrideRia on a folder and FolderLink on a file do nothing.
                        case "PrideRia":
                            if (IsFolder(pPath)) {
                                return;
                            }
                            GUIManager.show(new PrideRiaFormInfo(pPath));
                            break;

                        case "FolderLink":
                            if (IsFolder(pPath)) {
                                GUIManager.show(new FolderLinkFormInfo(pPath));
                            }
                            break;

                        case "Invite":
                            if (IsFolder(pPath)) {
                                System.Console.WriteLine("Invite: {0}", pPath);
                                Workspace workspace = WorkspaceFactory.getInstance().getByPath(pPath);
                                LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);

                                // Unlike the context-menu Invite, this path is neither unescaped
                                // nor stripped of its leading separator before the form gets it.
                                String path = pPath.Remove(0, localReplica.CurrentPath.Length);

                                GUIManager.show(new InviteNewGuestFormInfo(workspace, path));
                            } else {
                                MessageBox.show(LocalizedStrings.ServicesInviteOnFile, Branding.BrandSettings.AppDisplayName, MessageBoxButtons.OK);
                            }
                            break;

                        case "GetLink":
                            // Passes the path through the same unescaping and proxy-credential
                            // steps as the context-menu GetLink.
                            _handler_WMGetLink("Services", pPath);
                            break;
                    }
                }
            } else {
                MessageBox.show(
                    string.Format(LocalizedStrings.ServicesNotLoggedInAlert,
                                  BrandSettings.AppDisplayName),
                    BrandSettings.AppDisplayName, MessageBoxButtons.OK);
            }
        }

        private static void _handler_WMGetLink(string sender, string data) {
            if (CurrentEnvironment.Platform == OSPlatform.Windows && !String.IsNullOrEmpty(data)) {
                data = data.Replace("\\\\", "~+-+~");
                data = data.Replace("\\", "");
                data = data.Replace("~+-+~", "\\");
            }

            Settings.AskProxyCredentials = true;
            GUIManager.show(new GetLinkFormInfo(data));
        }

        private static void SingleInstance_Activate() {
            // On Windows, another process with the same name but a different ID counts as a
            // running instance. That instance is told to show itself, and this process exits with
            // code 0.
            if (CurrentEnvironment.Platform == OSPlatform.Windows) {
                Process currentProcess = Process.GetCurrentProcess();
                foreach (var process in Process.GetProcesses()) {
                    try {
                        if (process.ProcessName == currentProcess.ProcessName && process.Id != currentProcess.Id) {
                            //send the host ipc message inorder to show the dashboard even if it's started from dashboard

                            IpcClient.sendTo(_strWndMsgFormName, IpcMessages.WM_SHOW_SERVICES,
                                             new IpcData(IpcDataType.NoType, ""));
                            Environment.Exit(0);
                        }
                    } catch {
                    }
                }
            } else {
                // Make sure only one instance of the app may run at the same time.
                bool createdNew;
                // On other platforms, a named mutex is requested for ownership. If createdNew is
                // false, another instance already holds it, so this process signals that instance
                // and exits with -1.
                singleInstanceMutex = new Mutex(true, _strWndMsgFormName, out createdNew);
                if (!createdNew) {
                    //send the host ipc message inorder to show the dashboard even if it's started from dashboard
                    IpcClient.sendTo(_strWndMsgFormName, IpcMessages.WM_SHOW_SERVICES,
                                     new IpcData(IpcDataType.NoType, ""));
                    System.Environment.Exit(-1);
                }
                // Keeps the mutex object reachable until this point, so it is not collected while
                // the method runs.
                GC.KeepAlive(singleInstanceMutex);
            }
        }

        public static bool IsFolder(string path) {
            // Throws if the path does not exist, so every handler that calls it needs an existing
            // path.
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
