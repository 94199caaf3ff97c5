/*
 * Receives IPC messages from shell and tray helpers, splits each message's data into a value and
 * the sender's window name, and dispatches on the message code to events. The constructor
 * subscribes private handlers for five queries. Each of them answers the sender through Respond
 * with "true" or "false". The two path-permission queries resolve the replica for the path, then
 * its workspace, then that workspace's highest permissions, and let the deepest matching path
 * segment decide. Other codes only raise events for outside subscribers, and exceptions are
 * reported and swallowed, so a failing query sends no reply.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyncLib.DB.Models;
using System.Collections.Generic;
using Utilities;
using Utilities.Interfaces;
using Problems.Sync;
using ErrorHandling;

using Logging;
using SyncLib.Client.EventSupply.Interfaces;
using BelnoZo.Branding;

namespace BelnoZo.Business
{
    /// <summary>
    /// Answers IPC messages from the shell and tray helpers; each reply goes back to the window
    /// name sent at the end of the message data.
    /// </summary>
    public class SendMessageHandler
    {
        /// <summary>
        /// Window name made from the brand's window handle with ".WndMsgForm" appended and all
        /// spaces removed; for example, a handle "My App" gives "MyApp.WndMsgForm".
        /// </summary>
        private static string c_strWndMsgFormName = string.Format("{0}.WndMsgForm", BrandSettings.AppWndHandle).Replace(" ", "");

        #region Messages
        public delegate void WMActivatedEventHandler();
        /// <summary>
        /// Raised for WMACTIVATE before the acknowledgment is sent, so the reply waits until every
        /// subscriber has returned.
        /// </summary>
        public event WMActivatedEventHandler WMActivated;


        public delegate void WMQuitEventHandler();
        /// <summary>
        /// Raised for WMQUIT; no reply is sent for this code.
        /// </summary>
        public event WMQuitEventHandler WMQuit;

        /// <summary>
        /// The workspace events get the value parsed from the message, not the raw data, so the
        /// trailing window name is already stripped.
        /// </summary>
        public delegate void WMConnectWorkspaceEventHandler(string sender, string data);
        public event WMConnectWorkspaceEventHandler WMConnectWorkspace;

        public delegate void WMSyncWorkspaceEventHandler(string sender, string data);
        public event WMSyncWorkspaceEventHandler WMSyncWorkspace;
        
        public delegate void WMDisconnectWorkspaceEventHandler(string sender, string data);
        public event WMDisconnectWorkspaceEventHandler WMDisconnectWorkspace;


        public delegate void WMInviteUserEventHandler(string sender, string data);
        public event WMInviteUserEventHandler WMInviteUser;

        public delegate void WMSendPrideRiaEventHandler(string sender, string data);
        public event WMSendPrideRiaEventHandler WMSendPrideRia;

        public delegate void WMAddFileserverEventHandler(string sender);
        /// <summary>
        /// Only the sender is passed; any value in the message is dropped for this code.
        /// </summary>
        public event WMAddFileserverEventHandler WMAddFileserver;

        public delegate void WMIsDriveEventHandler(string sender, string data);
        public event WMIsDriveEventHandler WMIsDrive;


        public delegate void WMOnDriveEventHandler(string sender, string data);
        public event WMOnDriveEventHandler WMOnDrive;


        public delegate void WMInviteAllowedEventHandler(string sender, string data);
        public event WMInviteAllowedEventHandler WMInviteAllowed;


        public delegate void WMHasWriteAccessEventHandler(string sender, string data);
        /// <summary>
        /// Nothing in this class subscribes to this event, so WMHASWRITEACCESS gets an answer only
        /// if an outside subscriber replies.
        /// </summary>
        public event WMHasWriteAccessEventHandler WMHasWriteAccess;


        public delegate void WMFolderLinkAllowedEventHandler(string sender, string data);
        public event WMFolderLinkAllowedEventHandler WMFolderLinkAllowed;

        public delegate void WMEnableShareWithClientEventHandler(string sender, string data);
        public event WMEnableShareWithClientEventHandler WMEnableShareWithClient;

        public delegate void WMShareWithClientEventHandler(string sender, string data);
        public event WMShareWithClientEventHandler WMShareWithClient;


        public delegate void WMSendFolderLinkEventHandler(string sender, string data);
        public event WMSendFolderLinkEventHandler WMSendFolderLink;


        public delegate void WMCreateWidgetEventHandler(string sender, string data);
        public event WMCreateWidgetEventHandler WMCreateWidget;

        public delegate void WMGetEventHandler(string sender, string data);
        /// <summary>
        /// Raised for the WMGET code; its subscribers must call Respond themselves to answer.
        /// </summary>
        public event WMGetEventHandler WMGetLink;

        /// <summary>
        /// Handles all windows messages
        /// </summary>
        public SendMessageHandler()
        {
            // Hook up the message events handled here
            WMOnDrive += SendMessageHandler_WMOnDrive;
            // Only these queries are answered here; the other events stay null unless a caller
            // subscribes, and their messages are then ignored.
            WMIsDrive += SendMessageHandler_WMIsDrive;
            WMInviteAllowed += SendMessageHandler_WMInviteAllowed;
            WMFolderLinkAllowed += SendMessageHandler_WMFolderLinkAllowed;
            WMEnableShareWithClient += SendMessageHandler_WMEnableShareWithClient;
        }
        #endregion
        /// <summary>
        /// Used by the static helpers getWindowName and Respond for debug messages; the instance
        /// logger below only logs the unknown-message warning.
        /// </summary>
        protected static ILog Log = LogManager.GetClassLogger(typeof(SendMessageHandler));
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SendMessageHandler));

        /// <summary>
        /// Fetched through getInstance on each access instead of being stored in a field.
        /// </summary>
        private ILocalReplicaFactory LocalReplicaFactory
        {
            get
            {
                return BelnoZo.Business.LocalReplicaFactory.getInstance();
            }
        }
        /// <summary>
        /// Resolved the same way as the replica factory, on every access.
        /// </summary>
        private IWorkspaceFactory WorkspaceFactory
        {
            get
            {
                return BelnoZo.Business.WorkspaceFactory.getInstance();
            }
        }

        /// <summary>
        /// Walks the path below the replica root from the deepest segment upward, and the nearest
        /// segment that has an exact permission decides.
        /// </summary>
        private bool HasPermissionResult(string data, Func<Permission, bool> predicate)
        {
            // When no replica is returned for the path, the method skips straight to the final
            // false, so both permission queries answer "false" for paths outside any replica.
            LocalReplica on = LocalReplicaFactory.getByCurrentPath(data);
            if (on != null)
            {
                // Removing the replica root leaves the relative part, e.g. root "D:\" and "D:\a\b"
                // give segments "a" and "b".
                string[] paths = data.Remove(0, on.CurrentPath.Length).Split(Path.DirectorySeparatorChar);

                Workspace workspace = WorkspaceFactory.getByLocalReplica(on);
                // With an empty list, the loop is skipped and the workspace-wide query at the end
                // finds nothing, so the result is false.
                List<Permission> permissions = PermissionFactory.getInstance().getHighestPermissionsForWorkspace(workspace);
                if (permissions.Count > 0)
                {                    
                    // Deepest first: for segments ["a","b"], "b" is tested before "a". If the
                    // replica path has no trailing separator, the first segment is empty. For
                    // example, root "D:\r" and "D:\r\a" give ["", "a"], so a permission with an
                    // empty relative path can match exactly at index 0.
                    for (int i = paths.Length - 1; i >= 0; i--)
                    {
                        // The exact test compares one segment name with the whole relative path,
                        // so a permission "b" matches a segment "b" at any depth. A multi-segment
                        // relative path such as "x\b" matches only in the suffix test that
                        // follows, because it ends with the separator plus "b".
                        if (permissions.Any(p => p.RelativePath == paths[i]))
                        {
                            // An exact match is final even when it denies, so a deeper denial wins
                            // over any grant further up.
                            return permissions.Where(p => p.RelativePath == paths[i]).Any(predicate);
                        }
                        else if (!string.IsNullOrEmpty(paths[i]) && permissions.Any(p => !string.IsNullOrWhiteSpace(p.RelativePath) && p.RelativePath.EndsWith(Path.DirectorySeparatorChar + paths[i])))
                        {
                            // A suffix match can only grant, not deny; when it does not grant, the
                            // walk continues upward.
                            if (permissions.Where(p => !string.IsNullOrWhiteSpace(p.RelativePath) && p.RelativePath.EndsWith(Path.DirectorySeparatorChar + paths[i])).Any(predicate))
                            {
                                // Reached only when a permission whose relative path ends in this
                                // segment satisfies the predicate; a failing suffix match falls
                                // through to the next segment up.
                                return true;
                            }
                        }
                    }
                }
                // With no segment deciding, the permissions with an empty relative path, taken as
                // workspace-wide, decide.
                return permissions.Where(p => string.IsNullOrWhiteSpace(p.RelativePath)).Any(predicate);
            }
            // No replica for the path means no permission applies.
            return false;
        }

        private void SendMessageHandler_WMInviteAllowed(string sender, string data)
        {
            // Because && short-circuits, the replica and permission lookups run only when the
            // guest setting is on. If they throw, the catch reports the failure and the sender
            // gets no reply.
            try
            {
                // Both the global guest setting and the path permission must allow the invite.
                Respond(sender, (Settings.AllowInviteGuests && HasPermissionResult(data, p => p.AllowInvite)) ? "true" : "false");
            }
            catch (Exception e)
            {
                // The raw data goes into the report, because after an exception no answer is sent
                // to the sender.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_InviteAllowedFailed, "Unable to confirm InviteAllowed, sender=" + sender + " value=" + data, e);
            }
        }

        /// <summary>
        /// Reports whether the exact path given is a replica root.
        /// </summary>
        private void SendMessageHandler_WMIsDrive(string sender, string data)
        {
            try
            {
                // Unlike the on-drive query, the whole data string is looked up, not only its
                // first three characters.
                LocalReplica on = LocalReplicaFactory.getByCurrentPath(data);
                string str = string.Empty;
                if (on == null)
                {
                    str = "false";
                }
                else
                {
                    str = "true";
                }
                Respond(sender, str);
            }
            catch (Exception e)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_IsDriveFailed, "Unable to get IsDrive, sender=" + sender + " value=" + data, e);
            }
        }


        private void SendMessageHandler_WMOnDrive(string sender, string data)
        {
            try
            {
                // The first three characters are taken as a drive root such as "C:\"; data shorter
                // than three characters throws and only gets reported, with no reply.
                LocalReplica on = LocalReplicaFactory.getByCurrentPath(data.Substring(0, 3));
                // For example, "C:\docs\a.txt" is looked up as "C:\". A replica returned for that
                // root makes every path on the drive answer "true".
                if (on == null)
                {
                    Respond(sender, "false");
                }
                else
                {
                    Respond(sender, "true");
                }
            }
            catch (Exception e)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_OnDriveFailed, "Unable to confirm if file is on a drive, sender=" + sender + " value=" + data, e);
            }
        }

        private void SendMessageHandler_WMFolderLinkAllowed(string sender, string data)
        {
            try
            {
                // Unlike the invite query, no global setting is checked; the answer depends only
                // on the AllowFolderLink permissions along the path.
                Respond(sender, HasPermissionResult(data, p => p.AllowFolderLink) ? "true" : "false");
            }
            catch (Exception e)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_FolderLinkAllowedFailed, "Unable to confirm if upgrade is allowed, sender=" + sender + " value=" + data, e);
            }
        }

        private void SendMessageHandler_WMEnableShareWithClient(string sender, string data)
        {
            try
            {
                string str = "false";
                // The data is ignored; the answer depends only on the setting.
                if (Settings.EnableShareWithClient)
                {
                    str = "true";
                }
                Respond(sender, str);
            }
            catch (Exception e)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_EnableShareWithClientFailed, "Unable to check if share with client are allowed, sender=" + sender + " value=" + data, e);
            }
        }

        /// <summary>
        /// Callback if there's data from the clienttray
        /// </summary>
        public void CopyDataHandler(IpcData data)
        {
            // It's a call frequently send from the Client Tray
            if (data != null && data.Code == IpcCodes.WMIIDPING)
                return;

            // Set to empty before the try, so the catch can still log them when a failure happens
            // before parsing.
            string sender = string.Empty;
            string value = string.Empty;

            try
            {
                // Without data the sender stays empty, so any reply goes to an empty window name.
                if (!string.IsNullOrEmpty(data.Data))
                {
                    // For example, "C:\x|Win1" gives sender "Win1" and value "C:\x". Either helper
                    // returns null if it fails, and that null is then passed on to subscribers.
                    sender = getWindowName(data.Data);
                    value = getValue(data.Data);
                }


                // Each case checks for subscribers before raising its event, so a code with none
                // is silently dropped. Apart from WMACTIVATE, replies come from the subscribers,
                // not from this switch.
                switch (data.Code)
                {
                    #region Response WM_ACTIVATE
                    // An exception thrown by a subscriber skips the acknowledgment below and ends
                    // up in the catch at the end of this method.
                    case IpcCodes.WMACTIVATE:
                        if (WMActivated != null)
                        {
                            WMActivated();
                        }
                        // Activation is always acknowledged, whether or not anyone subscribed.
                        Respond(sender, "true");
                        break;
                    #endregion
                    #region Respose WMQUIT
                    // Only the event is raised; unlike activation, quit is not acknowledged.
                    case IpcCodes.WMQUIT:
                        if (WMQuit != null)
                        {
                            WMQuit();
                        }
                        break;
                    #endregion

                    #region Response WMCONNECTWORKSPACE
                    case IpcCodes.WMCONNECTWORKSPACE: // Datalocation 
                        if (WMConnectWorkspace != null)
                        {
                            WMConnectWorkspace(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMDISCONNECTWORKSPACE
                    case IpcCodes.WMDISCONNECTWORKSPACE: // Datalocation
                        if (WMDisconnectWorkspace != null)
                        {
                            WMDisconnectWorkspace(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMSYNCWORKSPACE
                    case IpcCodes.WMSYNCWORKSPACE: // Datalocation
                        if (WMSyncWorkspace != null)
                        {
                            WMSyncWorkspace(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMINVITEUSER
                    case IpcCodes.WMINVITEUSER: // DataLocation
                        if (WMInviteUser != null)
                        {
                            WMInviteUser(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMSENDPRIDERIA
                    case IpcCodes.WMSENDPRIDERIA: // DataLocation
                        if (WMSendPrideRia != null)
                        {
                            WMSendPrideRia(sender, value);
                        }
                        break;
                    #endregion
                    #region WMSENDFOLDERLINK
                    case IpcCodes.WMSENDFOLDERLINK: // DataLocation
                        if (WMSendFolderLink != null)
                        {
                            WMSendFolderLink(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMCREATEWIDGET
                    case IpcCodes.WMCREATEWIDGET: // DataLocation
                        if (WMCreateWidget != null)
                        {
                            WMCreateWidget(sender, value);
                        }
                        break;
                    #endregion

                    #region Response WMADDFILESERVER
                    // The only case that drops the parsed value.
                    case IpcCodes.WMADDFILESERVER:
                        if (WMAddFileserver != null)
                        {
                            WMAddFileserver(sender);
                        }
                        break;
                    #endregion

                    #region Respons WMISDRIVE
                    // The query codes from here on reach the handlers subscribed in the
                    // constructor, which answer by themselves.
                    case IpcCodes.WMISDRIVE:
                        if (WMIsDrive != null)
                        {
                            WMIsDrive(sender, value);
                        }
                        break;
                    #endregion
                    #region Respons WMONDRIVE
                    case IpcCodes.WMONDRIVE:
                        if (WMOnDrive != null)
                        {
                            WMOnDrive(sender, value);
                        }
                        break;
                    #endregion

                    #region Response WMINVITEALLOWED
                    case IpcCodes.WMINVITEALLOWED:
                        if (WMInviteAllowed != null)
                        {
                            WMInviteAllowed(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMHASWRITEACCCESS
                    case IpcCodes.WMHASWRITEACCESS:
                        if (WMHasWriteAccess != null)
                        {
                            WMHasWriteAccess(sender, value);
                        }
                        break;
                    #endregion
                    #region Response WMFOLDERLINKALLOWED
                    case IpcCodes.WMFOLDERLINKALLOWED:
                        if (WMFolderLinkAllowed != null)
                        {
                            WMFolderLinkAllowed(sender, value);
                        }
                        break;
                    #endregion

                    #region Response WMENABLESHAREWITHCLIENT
                    case IpcCodes.WMENABLESHAREWITHCLIENTS:
                        if (WMEnableShareWithClient != null)
                        {
                            WMEnableShareWithClient(sender, value);
                        }
                        break;
                    #endregion

                    #region Response WMSHAREWITHCLIENT
                    case IpcCodes.WMSHAREWITHCLIENT:
                        if (WMShareWithClient != null)
                        {
                            WMShareWithClient(sender, value);
                        }
                        break;
                    #endregion  

                    // The code name and the event name differ: WMGET raises WMGetLink.
                    case IpcCodes.WMGET:
                        if (WMGetLink != null)
                        {
                            WMGetLink(sender, value);
                        }
                        break;

                    // These codes are known and deliberately ignored, which keeps them out of the
                    // unknown-message warning.
                    case IpcCodes.WMREADY:
                        break;
                    case IpcCodes.WMREAD:
                        break;
                    // WMWRITE is the code Respond uses for replies, so an incoming reply of that
                    // kind is ignored here.
                    case IpcCodes.WMWRITE:
                        break;
                    case IpcCodes.WMPREPARE:
                        break;
                    case IpcCodes.WMINSTALL:
                        break;
                    case IpcCodes.WMIIDPING:
                        break;
                    default:
                        // An unknown code is only logged; the sender gets no reply.
                        log.Warn("Unknown message type.");
                        break;
                }
            }
            catch (Exception e)
            {
                // Subscribers run synchronously inside the try, so their exceptions land here too,
                // logged with whatever sender and value were parsed.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_HandlingError, "Error In SendMessage Handler: : Sender=" + sender + " Value=" + value, e);
            }
        }

        /// <summary>
        /// The sender window name is the last "|"-separated field; with no "|" the whole data
        /// string is returned.
        /// </summary>
        private static string getWindowName(string data)
        {
            try
            {
                // Split returns at least one element, so the last index is valid; for example,
                // "a|b|Win" gives "Win".
                string[] array = data.Split('|');
                return array[array.Length - 1];
            }
            catch (Exception e)
            {
                // The caller receives null and uses it as the reply target.
                Log.Debug("Unable to get window name from message, possible timeout: data=" + data, e);
            }
            return null;
        }

        /// <summary>
        /// The value is everything before the last "|": "a|b|win" gives "a|b", so values may
        /// themselves contain "|". Data without "|" is returned unchanged.
        /// </summary>
        private static string getValue(string data)
        {
            try
            {
                // Two fields: "C:\x|Win" gives "C:\x".
                if (data.Split('|').Length == 2)
                {
                    return data.Split('|')[0];
                }
                else if (data.Split('|').Length > 2)
                {
                    string value = "";
                    var sp = data.Split('|').ToList();
                    // Dispose last element -> unique process id
                    sp.RemoveAt(sp.Count - 1);
                    // Rejoins the remaining fields with "|" between them but not after the last,
                    // so ["a","b"] becomes "a|b", the input minus its last field.
                    for (int i = 0; i <= sp.Count - 1; i++)
                    {
                        value += sp[i];
                        // Concat value separator as long is no the last element
                        if (i != sp.Count - 1)
                        {
                            value += "|";
                        }
                    }
                    return value;
                }
                // With no "|", both this value and the window name equal the whole data string.
                return data;
            }
            catch (Exception e)
            {
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SMH_GetValueFailed, "Error In SendMessage Handler unable to get value from message: data=" + data, e);
            }
            // Reached only after a reported failure; subscribers then receive a null value.
            return null;
        }

        /// <summary>
        /// Replies are sent as WMWRITE; send failures, e.g. a closed sender window, are only logged
        /// at debug level.
        /// </summary>
        public static void Respond(string FormName, string value)
        {
            // Public and static, so outside event subscribers can answer with the sender name they
            // were given; the reply carries the value as its data.
            try
            {                
                // Send answer to the sender
                IpcClient.sendTo(FormName, IpcMessages.WMWRITE, new IpcData(0, value));
            }
            catch (Exception e)
            {
                Log.Debug("Unable to send response to form " + FormName + " with value " + value + ", possible timeout", e);
            }
        }
    }
}
