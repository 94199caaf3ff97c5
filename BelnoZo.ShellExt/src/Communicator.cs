/*
 * Sends requests from the shell extension to the desktop client through window messages and turns
 * the replies into booleans or a WorkspaceType. Each public query calls getResponse. getResponse
 * opens a one-off IpcListener under a fresh GUID and sends the command code with "text|GUID" to
 * the window named by _strWndName. It then polls until listener_ipcData stores the reply or a
 * short wait runs out. A late or missing reply comes back as null, which the queries read as false
 * or WorkspaceType.None. Activate uses the static helpers ClientRunning and GetInstallPath to
 * either wake the running client or start the dashboard executable.
 */
using System;
using System.Linq;
using SendMessageUtilities.WinForms;
using SendMessageUtilities;
using BelnoZo.Branding.Properties;

/// <summary>
/// Instances hold request state in _blnWait and _ipcData: listener_ipcData writes these fields and
/// getResponse reads them.
/// </summary>
public class Communicator
{
    // wait for client to return
    bool _blnWait = true;
    /// <summary>
    /// Last reply delivered to listener_ipcData; getResponse returns its Data string.
    /// </summary>
    IpcData _ipcData;

    /// <summary>
    /// Appends the GUID to the argument, so "E:" is sent as "E:|&lt;guid&gt;". This lets the
    /// receiver address its answer to the listener activated under that id.
    /// </summary>
    private string getResponse(IpcMessages type, SendMessageValues CopyDataNum, string pMessage)
    {
        var listener = new IpcListener();
        String strClientId = Guid.NewGuid().ToString();
        // The listener is activated and subscribed before the send, so a quick answer already has
        // a handler to reach.
        listener.activate(strClientId);
        listener.ipcData += new SendMessageUtilities.Interfaces.ipcDataEventHandler(listener_ipcData);
        try
        {
            try
            {
                var client = new IpcClient();
                client.sendTo(_strWndName, IpcMessages.WM_NOTIFYTRAYCLICK, new IpcData((Int32)CopyDataNum, pMessage + "|" + strClientId));
            }
            catch (TimeoutException)
            {
                Logger.Log("No response from client: Send message " + pMessage + " but it didn't arrive within timeout", LogType.Debug);
                // A send timeout, or any other send failure, clears _blnWait so the polling loop
                // is skipped.
                _blnWait = false;
            }
            catch (Exception ex)
            {
                Logger.Log("Exception While Sending Message " + pMessage + "To Client", LogType.Fatal);
                Logger.Log(this, ex);
                _blnWait = false;
            }

            // Sleeps 1 ms per pass and breaks when i reaches 16, so the wait is about 16 sleeps;
            // wall time can be longer, since Sleep(1) may last more than a millisecond.
            int i = 0;
            while (_blnWait)
            {
                System.Threading.Thread.Sleep(1);
                i++;
                if (i > 15)
                {
                    Logger.Log("Client was unable to process request withing specified time of " + i.ToString() + "ms", LogType.Debug);
                    Logger.Log("Message type was: " + Enum.GetName(typeof(SendMessageValues), CopyDataNum).ToString() + " with value: " + pMessage, LogType.Debug);
                    break;
                }
            }
            // The listener is unsubscribed and disposed on both the normal path and the catch
            // path.
            listener.ipcData -= new SendMessageUtilities.Interfaces.ipcDataEventHandler(listener_ipcData);
            listener.Dispose();
            if (_ipcData != null)
                return (_ipcData.Data);
            else
                return null;
        }
        catch
        {
            // Any exception in the wait or cleanup returns null, which every caller treats as a
            // negative answer.
            listener.ipcData -= new SendMessageUtilities.Interfaces.ipcDataEventHandler(listener_ipcData);
            listener.Dispose();
            return null;
        }
    }
    /// <summary>
    /// Stores the reply and clears _blnWait, which ends the polling loop in getResponse.
    /// </summary>
    private void listener_ipcData(IpcData pIpcData)
    {
        _ipcData = pIpcData;
        _blnWait = false;
    }

    /// <summary>
    /// Only looks for the window by name; no message is sent, so there is no wait.
    /// </summary>
    public static bool ClientRunning
    {
        get
        {
            var client = new IpcClient();
            if (client.find(_strWndName))
            {
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Window name shared by every send and by ClientRunning: an AppWndHandle of "App" gives
    /// "App.WndMsgForm".
    /// </summary>
    static string _strWndName = String.Format("{0}.WndMsgForm", Branding.AppWndHandle);

    /// <summary>
    /// Cache for GetInstallPath; once it is set, the registry is not read again in this process.
    /// </summary>
    static string _strInstallPath = null;
    public static string GetInstallPath
    {
        get
        {
            if (_strInstallPath == null)
            {

                // The hive is fixed to CurrentUser, so the switch below always takes the
                // CurrentUser branch.
                Microsoft.Win32.RegistryHive hiveRegistry = Microsoft.Win32.RegistryHive.CurrentUser;

                String strSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + Branding.AppDisplayName;
                String InstallationDir = "InstallationDir";

                Microsoft.Win32.RegistryKey RWHive = null;

                Microsoft.Win32.RegistryKey SK = null;

                // Fallback used when the uninstall entry can't be read: the Program Files folder
                // plus AppName, ending in a backslash.
                String InstallPath = System.Environment.GetFolderPath
                (System.Environment.SpecialFolder.ProgramFiles) + @"\" + Branding.AppName + @"\";

                switch (hiveRegistry)
                {
                    case Microsoft.Win32.RegistryHive.ClassesRoot:

                        RWHive = Microsoft.Win32.Registry.ClassesRoot;

                        break;

                    case Microsoft.Win32.RegistryHive.CurrentConfig:

                        RWHive = Microsoft.Win32.Registry.CurrentConfig;

                        break;

                    case Microsoft.Win32.RegistryHive.CurrentUser:

                        RWHive = Microsoft.Win32.Registry.CurrentUser;

                        break;

                    case Microsoft.Win32.RegistryHive.DynData:

                        RWHive = Microsoft.Win32.Registry.DynData;

                        break;

                    case Microsoft.Win32.RegistryHive.LocalMachine:

                        RWHive = Microsoft.Win32.Registry.LocalMachine;

                        break;

                    case Microsoft.Win32.RegistryHive.PerformanceData:

                        RWHive = Microsoft.Win32.Registry.PerformanceData;

                        break;

                    case Microsoft.Win32.RegistryHive.Users:

                        RWHive = Microsoft.Win32.Registry.Users;

                        break;

                    default:

                        RWHive = Microsoft.Win32.Registry.LocalMachine;

                        break;

                }
                try
                {
                    // A missing key leaves the fallback in place. If the key exists but has no
                    // InstallationDir value, GetValue returns null and ToString throws; the empty
                    // catch then keeps the same fallback.
                    SK = RWHive.OpenSubKey(strSubKey);

                    if (SK != null)
                    {
                        InstallPath = SK.GetValue(InstallationDir).ToString();
                    }
                }
                catch (Exception)
                {
                }

                String.IsNullOrEmpty(InstallPath);
                // The fallback is cached too, so a value written to the registry later is not seen
                // until the process restarts.
                _strInstallPath = InstallPath;
                return _strInstallPath;
            }
            else
                return _strInstallPath;
        }
    }

    /// <summary>
    /// The reply must equal "true", ignoring case. Any other text, or null when no reply came in
    /// time, gives false. The boolean methods below follow this pattern with their own command
    /// codes.
    /// </summary>
    public bool OnDrive(String filepath)
    {
        String pOnDrive = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.OnDrive, filepath);

        if (pOnDrive != null && pOnDrive.ToLower() == "true")
            return true;
        else
            return false;
    }


    /// <summary>
    /// Sends the IsDrive code with the drive letter; an unreachable client reads as "not a drive".
    /// </summary>
    public bool IsDrive(String driveletter)
    {
        String pIsDrive = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.IsDrive, driveletter);

        if (pIsDrive != null && pIsDrive.ToLower() == "true")
            return true;
        else
            return false;
    }

    /// <summary>
    /// Sends the IsFolder code with the full path.
    /// </summary>
    public bool IsFolder(String path)
    {
        String pIsDrive = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.IsFolder, path);

        if (pIsDrive != null && pIsDrive.ToLower() == "true")
            return true;
        else
            return false;
    }

    /// <summary>
    /// Returns false both when inviting is refused and when the client gave no answer.
    /// </summary>
    public bool InviteAllowed(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.InviteAllowed, driveletter);

        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }

    public bool AllowUpgrade(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.AllowUpgrade, driveletter);

        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    /// <summary>
    /// Parses the reply as a WorkspaceType name, ignoring case, so "teamfileserver" gives
    /// TeamFileserver and the numeric text "2" also parses. No reply gives None, while unrecognized
    /// text makes Enum.Parse throw to the caller.
    /// </summary>
    public WorkspaceType getWorkspaceType(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.getFileserverType, driveletter);
        var Type = WorkspaceType.None;
        if (pName != null)
            Type = (WorkspaceType)Enum.Parse(typeof(WorkspaceType), pName, true);

        return Type;
    }

    public bool HasWriteAccess(String driveletter)
    {
        string strResponse = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.HasWriteAccess, driveletter);

        if (strResponse != null && strResponse.ToLower() == "true")
            return true;
        else
            return false;
    }
    /// <summary>
    /// Sends WM_ACTIVATE with empty data without waiting for an answer. When no client window
    /// exists, it starts the dashboard executable under the install path instead.
    /// </summary>
    public void Activate()
    {
        if (ClientRunning)
        {
            var client = new IpcClient();
            client.sendTo(_strWndName, IpcMessages.WM_ACTIVATE, new IpcData(0, ""));
        }
        else
            System.Diagnostics.Process.Start(GetInstallPath + @"\Dashboard\" + Branding.AppExeName + ".exe"); 
    }

    /// <summary>
    /// Command methods read their result like the queries do: true only on a "true" reply.
    /// </summary>
    public bool ConnectWorkspace(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.ConnectWorkspace, driveletter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }

    public bool DisconnectWorkspace(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.DisconnectWorkspace, driveletter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool SyncWorkspace(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.SyncWorkspace, driveletter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool InviteUser(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.InviteUser, driveletter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool SendPrideria(String filepath)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.SendPrideRia, filepath);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool SendFolderlink(String pFolderPath)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.SendFolderLink, pFolderPath);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }

    /// <summary>
    /// Sends the CreateWidget code with the folder path.
    /// </summary>
    public bool SendWidget(String pFolderPath)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.CreateWidget, pFolderPath);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }          
    public bool FolderLinkAllowed(String pDriveLetter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.FolderLinkAllowed, pDriveLetter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool WidgetAllowed(String pDriveLetter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.WidgetAllowed, pDriveLetter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    public bool UpgradeFileserver(String driveletter)
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.UpgradeFileServer, driveletter);
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
    /// <summary>
    /// Sends an empty argument, so the payload is just "|" followed by the GUID.
    /// </summary>
    public bool AddFileserver()
    {
        var pName = getResponse(SendMessageUtilities.IpcMessages.WM_NOTIFYTRAYCLICK, SendMessageValues.AddFileServer, "");
        if (pName != null && pName.ToLower() == "true")
            return true;
        else
            return false;
    }
}
