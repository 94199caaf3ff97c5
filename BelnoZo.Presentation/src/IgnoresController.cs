/*
 * Keeps a dialog's list of user ignore patterns for one workspace in step with that workspace's
 * vault. The load handler looks up the vault by workspace name, subscribes to its add, remove and
 * update events and copies its ignores into _lstIgnores. Each vault event reloads that copy and
 * pushes it to the view as a pattern-to-active map. Adding a pattern and toggling its active flag
 * write to the vault at once. Deletions only move entries into _lstDeletedIgnores until OK writes
 * every listed ignore back and removes the deleted ones by ID.
 */
using Client.Vault.Dashboard;
using ErrorHandling;
using Ignores;
using Logging;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IIgnores = BelnoZo.Presentation.Interfaces.IIgnores;
using UserIgnoreType = Ignores.UserIgnoreType;
using UnisonIgnoreType = Ignores.UnisonIgnoreType;
namespace BelnoZo.Presentation
{
    public class IgnoresController : BaseController<IIgnores, IgnoresFormInfo>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(IgnoresController));
        /// <summary>
        /// Set in the load handler, not the constructor, so the closed handler and every method
        /// that touches the vault rely on load having run first.
        /// </summary>
        private IDashboardVault vault;
        /// <summary>
        /// Working copy of the vault's ignores that the view shows; it is replaced by a fresh vault
        /// read on load and on each vault event.
        /// </summary>
        protected List<IUserIgnore> _lstIgnores = new List<IUserIgnore>();
        /// <summary>
        /// Entries deleted in the dialog but still held by the vault. OK removes them by ID, and
        /// tryAddIgnore lets a pattern listed here be added again even though the vault still has
        /// it.
        /// </summary>
        protected List<IUserIgnore> _lstDeletedIgnores = new List<IUserIgnore>();

        public IgnoresController(IIgnores pGuiInterface) : base(pGuiInterface)
        {
        }

        public IgnoresController(IIgnores pGuiInterface, IgnoresFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {

        }
        /// <summary>
        /// Only view events are wired here; the vault subscriptions wait for the load handler,
        /// because that is where the vault is looked up from the workspace.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.closed += _GuiInterface_closed;

            _GuiInterface.addQuickIgnoreClicked += _GuiInterface_addQuickIgnoreClicked;
            _GuiInterface.deleteQuickIgnoreClicked += _GuiInterface_deleteQuickIgnoreClicked;
            _GuiInterface.quickIgnoreStatusChanged += _GuiInterface_quickIgnoreStatusChanged;
        }

        void Ignores_UserIgnoresAdded(object sender, UserIgnoresEventArgs e)
        {
            // Any change in the vault, including the dialog's own adds, refreshes the local list
            // by rereading the whole vault list rather than patching it.
            _lstIgnores = vault.Ignores.GetUserIgnores().ToList();
            setIgnores();
        }

        void Ignores_UserIgnoresRemoved(object sender, UserIgnoresEventArgs e)
        {
            _lstIgnores = vault.Ignores.GetUserIgnores().ToList();
            setIgnores();
        }

        void Ignores_UserIgnoresUpdated(object sender, UserIgnoresEventArgs e)
        {
            _lstIgnores = vault.Ignores.GetUserIgnores().ToList();
            setIgnores();
        }

        private void _GuiInterface_closed(IForm sender)
        {
            // Removing these handlers stops the vault from calling into a closed view through this
            // controller.
            vault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            vault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
            vault.Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdated;

            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.closed -= _GuiInterface_closed;

            _GuiInterface.addQuickIgnoreClicked -= _GuiInterface_addQuickIgnoreClicked;
            _GuiInterface.deleteQuickIgnoreClicked -= _GuiInterface_deleteQuickIgnoreClicked;
            _GuiInterface.quickIgnoreStatusChanged -= _GuiInterface_quickIgnoreStatusChanged;
        }

        private void _GuiInterface_load()
        {
            vault = VaultManager.GetVault(MyFormInfo.Workspace.Name);

            vault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
            vault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
            vault.Ignores.UserIgnoresUpdated += Ignores_UserIgnoresUpdated;

            _GuiInterface.setWorkspaceLabel(MyFormInfo.Workspace.Label);
            _GuiInterface.setInitialBrowsePath(LocalReplicaFactory.getByWorkspace(MyFormInfo.Workspace).CurrentPath);
            _lstIgnores = vault.Ignores.GetUserIgnores().ToList();
            setIgnores();
        }

        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        private void btnOK_Click()
        {
            try
            {
                List<IUserIgnore> lstUpdatedIgnores = new List<IUserIgnore>();
                if (_lstIgnores.Count > 0)
                {
                    lstUpdatedIgnores.AddRange(_lstIgnores);
                }
                // Every ignore still in the list is sent to the vault as an update, whether or not
                // it changed in this dialog.
                AddOrUpdateVaultIgnores(lstUpdatedIgnores);

                // Deleted entries are removed from last to first, by ID; the deleted list itself
                // is not cleared here.
                int iCounter = _lstDeletedIgnores.Count - 1;
                if (iCounter >= 0)
                {
                    for (int i = iCounter; i >= 0; i--)
                    {
                        log.Info("Removing ignore pattern: " + _lstDeletedIgnores[i].Pattern);
                        vault.Ignores.RemoveUserIgnore(_lstDeletedIgnores[i].ID);
                    }
                }
            }
            catch (Exception err)
            {
                // An exception skips the remaining updates and removals, is only logged, and the
                // dialog still closes below.
                log.Info(err.Message);
                log.Info(err.StackTrace);

            }

            _GuiInterface.Close();
        }


        /// <summary>
        /// Sends each given ignore to the vault through UpdateUserIgnore in list order; an empty
        /// list makes no calls.
        /// </summary>
        private void AddOrUpdateVaultIgnores(List<IUserIgnore> pUserIgnores)
        {
            Ignores.IIgnores vaultIgnores = vault.Ignores;
            foreach (IUserIgnore userIgnore in pUserIgnores)
            {
                vaultIgnores.UpdateUserIgnore(userIgnore);
            }
        }


        private void _GuiInterface_addQuickIgnoreClicked(string pValue)
        {
            // Patterns typed into the quick-ignore box are always added as Standard user ignores.
            tryAddIgnore(pValue, UserIgnoreType.Standard);
        }

        protected void _GuiInterface_deleteQuickIgnoreClicked(string pValue)
        {
            // Walks from the end and stops at the first match, so if a pattern is listed twice
            // only its last entry is moved; the vault is not changed until OK.
            for (int iCounter = _lstIgnores.Count - 1; iCounter >= 0; iCounter--)
            {
                if (_lstIgnores[iCounter].Pattern == pValue)
                {
                    _lstDeletedIgnores.Add(_lstIgnores[iCounter]);
                    _lstIgnores.Remove(_lstIgnores[iCounter]);

                    setIgnores();
                    break;
                }
            }
        }

        private void _GuiInterface_quickIgnoreStatusChanged(string pPattern, bool pActive)
        {
            for (int iCounter = _lstIgnores.Count - 1; iCounter >= 0; iCounter--)
            {
                // Only the first entry from the end whose flag differs is changed, and the change
                // goes to the vault at once instead of waiting for OK.
                if (_lstIgnores[iCounter].Pattern == pPattern && _lstIgnores[iCounter].Active != pActive)
                {
                    _lstIgnores[iCounter].SetActive(pActive);
                    vault.Ignores.UpdateUserIgnore(_lstIgnores[iCounter]);
                    break;
                }
            }
        }

        /// <summary>
        /// Reduces a typed or browsed pattern to a workspace-relative form, checks it against the
        /// local and vault lists, and adds it to the vault; this method does not change _lstIgnores
        /// itself.
        /// </summary>
        protected virtual void tryAddIgnore(string pPattern, UserIgnoreType pIgnoreType)
        {
            pPattern = pPattern.Trim();

            if (CurrentEnvironment.Platform == OSPlatform.Windows)
            {
                // The drive prefix is stripped once and only at the start: "C:\logs\app.log"
                // becomes "logs\app.log".
                Regex winPathRegex = new Regex(@"^\w:\\", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                pPattern = winPathRegex.Replace(pPattern, "", 1); //perhaps the path is C:\pattern -> we dont want to use this, a valid path is /pattern/
                pPattern = pPattern.Trim();

            }
            if (MyFormInfo.Workspace != null)
            {
                LocalReplica wsReplica = LocalReplicaFactory.getByWorkspace(MyFormInfo.Workspace);

                // A path inside the replica loses the replica root: with CurrentPath "/home/u/ws",
                // "/home/u/ws/build/" becomes "/build/", and the loop below turns that into
                // "build/".
                if (wsReplica != null && pPattern.StartsWith(wsReplica.CurrentPath))
                {
                    pPattern = pPattern.Remove(0, wsReplica.CurrentPath.Length);
                    pPattern = pPattern.Trim();
                }
            }

            //remove the pattern start
            while (pPattern.StartsWith("/") || pPattern.StartsWith("\\"))
            {
                pPattern = pPattern.Remove(0, 1);
                pPattern = pPattern.Trim();
            }

            // Input made only of slashes, spaces or the replica root ends up empty here and is
            // rejected before any vault lookup.
            if (string.IsNullOrEmpty(pPattern))
            {
                _GuiInterface.SetMessage(LogCode.IGNORE_EMPTY, GUIKnightRiderType.Warning);
                return;
            }
            try
            {
                // A pattern already shown in the dialog is refused. Otherwise it is added when the
                // vault lacks it, or when the dialog has marked the vault's copy for deletion.
                if (ignoreExists(pPattern, _lstIgnores) == false)
                {
                    if (!vault.Ignores.GetUserIgnores().Any(i => i.Pattern == pPattern)
                        || ignoreExists(pPattern, _lstDeletedIgnores)) //in vault and marked as deleted
                    {
                        UnisonIgnoreType unisonIgnoreType = UnisonIgnoreType.Path;
                        // Patterns that contain a separator are stored as Path ignores and bare
                        // names as Regex ignores: "build/" gives Path and "*.tmp" gives Regex.
                        if (pPattern.Contains(Path.DirectorySeparatorChar.ToString()) || pPattern.Contains("/"))
                        {
                            unisonIgnoreType = UnisonIgnoreType.Path; //if pattern contains path separator we directly use path without regex
                        }
                        else
                        {
                            unisonIgnoreType = UnisonIgnoreType.Regex;
                        }

                        vault.Ignores.AddUserIgnore(pPattern, pIgnoreType, unisonIgnoreType, true);

                        _GuiInterface.ClearMessage();
                    }
                    else
                    {
                        _GuiInterface.SetMessage(LogCode.IGNORE_PATTERN_EXISTS, GUIKnightRiderType.Warning);
                    }
                }
                else
                {
                    _GuiInterface.SetMessage(LogCode.IGNORE_PATTERN_EXISTS, GUIKnightRiderType.Warning);
                }
            }
            catch (Exception)
            {
                // Any failure during the lookup or the add shows the same empty-pattern warning
                // used above.
                _GuiInterface.SetMessage(LogCode.IGNORE_EMPTY, GUIKnightRiderType.Warning);
            }
        }
        /// <summary>
        /// Compares patterns with exact string equality and returns false for an empty list.
        /// </summary>
        protected virtual bool ignoreExists(string pNewIgnorePattern, List<IUserIgnore> pIgnores)
        {
            foreach (IUserIgnore ignore in pIgnores)
            {
                if (ignore.Pattern == pNewIgnorePattern)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the map the view shows, with one entry per pattern. When a pattern appears more
        /// than once, the later entry's Active flag wins: "*.tmp" true followed by "*.tmp" false
        /// shows as false.
        /// </summary>
        protected virtual void setIgnores()
        {
            Dictionary<string, bool> ignores = new Dictionary<string, bool>();
            for (int i = 0; i < _lstIgnores.Count; i++)
            {
                string ignorePattern = _lstIgnores[i].Pattern;
                bool ignoreIsActive = _lstIgnores[i].Active;
                if (ignores.ContainsKey(ignorePattern) == false)
                {
                    ignores.Add(_lstIgnores[i].Pattern, _lstIgnores[i].Active);
                }
                else if (ignores[ignorePattern] != ignoreIsActive)
                {
                    ignores[ignorePattern] = ignoreIsActive;
                }
            }
            _GuiInterface.setQuickIgnores(ignores);
        }
    }
}
