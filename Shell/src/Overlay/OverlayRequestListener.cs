/*
 * Answers overlay lookups coming over IPC, reading workspace, ignore and path-status data from the
 * shared ShellDataContextOSX. A RetrievePaths request gets the list of mount points and the shell
 * settings. Any other request gets a status for one path, resolved in a fixed order: the
 * workspace's own status, then ignore rules, then a recorded status for the path, its descendants
 * or its ancestors, and finally InSync. Paths outside every workspace get no reply at all.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ShellExtension.Data;
using Utilities;
using Utilities.Interfaces;

namespace Shell.Overlay
{
    class OverlayRequestListener
    {
        private readonly OverlayStatusProvider Provider;
        public OverlayRequestListener(OverlayStatusProvider pProvider)
        {
            this.Provider = pProvider;
            IpcListener.ipcLookup += IpcListener_ipcLookup;
        }

        private void IpcListener_ipcLookup(object sender, LookupEventArgs e)
        {
            try
            {
                var context = ShellDataContextOSX.Instance;
                if (e.RetrievePaths)
                {
                    // Workspaces with no mount point are left out, so the receiver only learns
                    // about mounted locations.
                    ShellExtensionsControl.SendPaths(context.Workspaces.Where(ws => !string.IsNullOrEmpty(ws.MountPoint)).Select(ws => ws.MountPoint).ToArray());
                    ShellExtensionsControl.SendSettings(context.ShellSettings.ToArray());
                    return;
                }

                Status status = Status.None;
                // Only one trailing slash is removed, so "/v/docs/" and "/v/docs" resolve alike.
                // The reply still uses the untrimmed e.Path.
                var path = e.Path.EndsWith("/") ? e.Path.Substring(0, e.Path.Length - 1) : e.Path;
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // Adding "/" keeps "/v2/a" from matching mount point "/v". When mount points
                    // nest, the longest one wins, so a path inside a nested workspace belongs to
                    // the inner workspace.
                    var it = context.Workspaces.Where(ws => path == ws.MountPoint || path.StartsWith(ws.MountPoint + "/")).OrderByDescending(ws => ws.MountPoint.Length).FirstOrDefault();
                    if (it != null)
                    {
                        if (it.MountPoint == path)
                        {
                            status = it.WorkspaceStatus;
                        }
                        else
                        {
                            // For mount "/Users/a/Vault" and path "/Users/a/Vault/docs/x.txt",
                            // this yields "/docs/x.txt", and the next line makes it "docs/x.txt".
                            var relativePath = path.Replace(it.MountPoint, string.Empty);
                            relativePath = relativePath.StartsWith("/") ? relativePath.Substring(1) : relativePath;

                            // An ignore rule applies when its WorkspaceID is null or empty, which
                            // makes it global, or when it equals this workspace's name. Its
                            // Pattern is used as a regular expression against the relative path.
                            if (context.Ignores.Where(s => s.WorkspaceID == null || s.WorkspaceID == string.Empty || s.WorkspaceID == it.Name).Any(s => Regex.IsMatch(relativePath, s.Pattern)))
                            {
                                status = Status.Ignored;
                            }
                            else
                            {
                                var localPaths = context.PathStatuses.Where(p => p.WorkspaceID == it.Name);
                                // SingleOrDefault throws InvalidOperationException if two entries
                                // share this SyncPath. The catch below then ends the lookup and
                                // sends no reply.
                                var localPath = localPaths.SingleOrDefault(p => p.SyncPath == relativePath);
                                if (localPath != null)
                                {
                                    status = localPath.SyncPathStatus;
                                }
                                else
                                {
                                    // A folder with no entry of its own takes the highest Status
                                    // value found among entries below it, such as "docs/x.txt" for
                                    // "docs".
                                    localPath = localPaths.Where(p => p.SyncPath.StartsWith(relativePath + "/")).OrderByDescending(p => p.SyncPathStatus).FirstOrDefault();
                                    if (localPath != null)
                                    {
                                        status = localPath.SyncPathStatus;
                                    }
                                    else
                                    {
                                        // Otherwise the path inherits from an enclosing entry.
                                        // Ties on status are broken by the longest SyncPath, which
                                        // is the nearest ancestor.
                                        localPath = localPaths.Where(p => relativePath.StartsWith(p.SyncPath + "/")).OrderByDescending(p => p.SyncPathStatus).ThenByDescending(p => p.SyncPath.Length).FirstOrDefault();
                                        if (localPath != null)
                                        {
                                            status = localPath.SyncPathStatus;
                                        }
                                        else
                                        {
                                            status = Status.InSync;
                                        }
                                    }
                                }
                            }
                        }
                        // A reply is sent only when a workspace matched. Any exception above skips
                        // it, because both catches swallow everything.
                        ShellExtensionsControl.SendStatus(e.Path, status);
                    }
                }
            }
            catch (InvalidOperationException)
            { }
            catch (Exception)
            { }
        }
    }
}
