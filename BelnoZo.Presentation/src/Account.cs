/*
 * Declares the account task contract the presentation layer uses to log accounts on and off, check
 * what an account may do on a workspace at a given path, react to invalid credentials, open the
 * next window by account or by email, and refresh account data. Log-on results are announced
 * through two events that share one delegate carrying the account email.
 */
using System;
using Utilities;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    public delegate void AccountLogedOn(String accountEmail);

    public interface IAccountTask
    {
        event AccountLogedOn AccountLoggedOnEvent;
        event AccountLogedOn AccountInValidLogOnEvent;

        /// <summary>
        /// Default argument values in this interface (forgetPassword, path, openDashboard) apply
        /// only to calls made through the interface type; a call made on the implementing class
        /// uses that class's own defaults.
        /// </summary>
        void logoffAccount(Account objAcc, bool forgetPassword = true);

        void logonAccount(Account objAcc);

        bool canCreateFolderLinkOnWorkspace(Account pAccount, Workspace pWorkspace, string path);
        
        bool canCreateWidgetOnWorkspace(Account pAccount, Workspace pWorkspace, string path);

        bool canInviteOnWorkspace(Account pAccount, Workspace pWorkspace, string path = null);

        bool hasWriteAccessOnWorkspace(Account pAccount, Workspace pWorkspace, string path);

        bool folderLinkAllowed(Account pAccount, Workspace pWorkspace, string path);

        bool createWidgetAllowed(Account pAccount, Workspace pWorkspace, string path);

        bool inviteAllowed(Account pAccount, Workspace pWorkspace, string path);

        bool writeAllowed(Account pAccount, Workspace pWorkspace, string path);

        void handleInvalidCredentials(Account pAccount);

        void openNextWindow(Account pAccount, bool openDashboard = false);

        void openNextWindow(string email, bool openDashboard = false);

        void updateAccountInfo(Account pAccount);
    }
}
