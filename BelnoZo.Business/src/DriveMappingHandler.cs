/*
 * Chooses where each workspace will be mounted: a drive letter on Windows, and a directory under
 * the user's home on other platforms. On Windows, each added workspace's label is matched against
 * the registry drive settings (a drive letter mapped to a list of plain or wildcard labels). The
 * match gives a preferred letter and a score, which are kept as an InternalProposal.
 * getProposalForAddedWorkspaces then sorts these, takes them best first, and settles clashes with
 * mounted drives, letters that are not available and letters already handed out. It returns one
 * DriveMappingProposal per workspace name, so workspaces must be added before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaldeNor;
using Utilities;

namespace BelnoZo.Business
{
    public class DriveMappingHandler
    {
        /// <summary>
        /// Single drive letters taken from the mounted paths; a letter in this list is not handed
        /// out again.
        /// </summary>
        private List<string> _lstMountedDrives;
        /// <summary>
        /// Maps a drive letter to the labels (plain, or containing * and ? wildcards) that should
        /// receive that letter.
        /// </summary>
        private Dictionary<string, List<string>> _dicRegistryDriveSettings;
        /// <summary>
        /// Single drive letters that may be handed out; the order of this list is the order in
        /// which getAvailableDrive searches.
        /// </summary>
        private List<string> _lstAvailableDrives;
        /// <summary>
        /// One proposal per added workspace; isDriveIsAvailable and getAvailableDrive treat the
        /// drives recorded here as already taken.
        /// </summary>
        private List<InternalProposal> _lstMyProposals;

        public DriveMappingHandler(List<string> pMountendDrives, Dictionary<string, List<string>> pRegistryDriveSettings, List<string> pAvailableDrives) : this(pMountendDrives, pRegistryDriveSettings, pAvailableDrives, new List<Workspace>())
        {
        }

        public DriveMappingHandler(List<string> pMountedDrives, Dictionary<string, List<string>> pRegistryDriveSettings, List<string> pAvailableDrives, List<Workspace> pWorkspacesToAdd)
        {
            _lstMountedDrives = new List<string>();

            if (pMountedDrives.Count > 0)
            {
                // Only the first character of each path is kept, so "E:\Work" becomes "E"; blank
                // entries are skipped.
                _lstMountedDrives.AddRange(pMountedDrives.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Substring(0, 1)));
            }

            // Copies the dictionary so that keys the caller adds or removes later do not affect
            // this handler; the label lists themselves are shared.
            _dicRegistryDriveSettings = new Dictionary<string, List<string>>(pRegistryDriveSettings);

            _lstAvailableDrives = new List<string>();

            if (pAvailableDrives.Count > 0)
            {
                _lstAvailableDrives.AddRange(pAvailableDrives.Select(s => s.Substring(0, 1)));
            }

            _lstMyProposals = new List<InternalProposal>();

            // addWorkspace reads the three collections filled above, so it has to run last.
            foreach (Workspace workspace in pWorkspacesToAdd)
            {
                addWorkspace(workspace);
            }
        }

        private InternalProposal getProposalFor(string pLabel, string name)
        {
            return GetProposalFor(pLabel, name, new List<string>());
        }

        /// <summary>
        /// Asks the registry for a letter and retries while that letter is unusable, adding each
        /// rejected letter to pFailedDrives, which grows across the recursive calls. Example: the
        /// registry maps "E" to "Docs" but E is mounted. E is added to the list and the lookup is
        /// repeated; if no other mapping matches, the result is "*E" with the original score of
        /// 1.0, which means E is preferred but taken.
        /// </summary>
        private InternalProposal GetProposalFor(string pLabel, string name, List<string> pFailedDrives)
        {
            InternalProposal propRegistry = checkRegistry(pLabel, pFailedDrives);

            if (propRegistry.Drive != string.Empty && !isDriveIsAvailable(propRegistry.Drive))
            {
                //Excluding already used driveletters.
                string strPreferredDrive = propRegistry.Drive;
                double dbMatchPercentage = propRegistry.MatchPercentage;
                pFailedDrives.Add(propRegistry.Drive);

                propRegistry = GetProposalFor(pLabel, name, pFailedDrives);

                if (propRegistry.Drive == string.Empty)
                {
                    propRegistry.Drive = string.Format("*{0}", strPreferredDrive);
                    propRegistry.MatchPercentage = dbMatchPercentage;
                }
            }

            // A registry letter that is not in the available list is starred as well, so
            // prepareNextProposal searches from that letter instead of using it directly.
            if (!string.IsNullOrEmpty(propRegistry.Drive) && !propRegistry.Drive.StartsWith("*") && !_lstAvailableDrives.Contains(propRegistry.Drive))
            {
                propRegistry.Drive = string.Format("*{0}", propRegistry.Drive);
            }

            propRegistry.Name = name;

            return propRegistry;

        }

        /// <summary>
        /// An exact label match in any non-excluded mapping wins, with score 1.0. Failing that, the
        /// wildcard pattern with the most literal characters wins. With no match at all, the drive
        /// is empty and the score is 0.0.
        /// </summary>
        private InternalProposal checkRegistry(string pLabel, List<string> pExcluded)
        {
            var retProposal = new InternalProposal { Label = pLabel, MatchPercentage = 0.0, Drive = string.Empty };

            if (_dicRegistryDriveSettings.Any(kvpMapping => !pExcluded.Contains(kvpMapping.Key) && kvpMapping.Value.Contains(pLabel)))
            {
                retProposal = new InternalProposal
                {
                    Label = pLabel,
                    Drive = _dicRegistryDriveSettings.First(kvpMapping => !pExcluded.Contains(kvpMapping.Key) && kvpMapping.Value.Contains(pLabel)).Key,
                    MatchPercentage = 1.0
                };
            }
            else
            {
                int intBestMatch = -1;

                foreach (KeyValuePair<string, List<string>> kvpMapping in _dicRegistryDriveSettings.Where(kvpMapping => !pExcluded.Contains(kvpMapping.Key)))
                {
                    foreach (string label in kvpMapping.Value.Where(lbl => lbl.Contains("*")))
                    {
                        System.Text.RegularExpressions.Regex searchPattern = new System.Text.RegularExpressions.Regex(DaldeNor.Wildcard.WildcardToRegex(label));

                        if (searchPattern.IsMatch(pLabel))
                        {
                            // Counts literal characters only. For label "Projects" and pattern
                            // "Pro*" the length is 3 and the score is 3/8 = 0.375; a lone "*"
                            // counts as 1, giving 1/8. Because the test is strictly greater, the
                            // first pattern seen wins on equal length.
                            int length = label.Replace("*", string.Empty).Replace("?", string.Empty).Length;

                            if (length > intBestMatch)
                            {
                                intBestMatch = length;
                                retProposal = new InternalProposal
                                {
                                    Label = pLabel,
                                    Drive = kvpMapping.Key,
                                    MatchPercentage = (double)((intBestMatch > 0 ? intBestMatch : 1)) / pLabel.Length
                                };
                            }
                        }
                    }
                }
            }
            return retProposal;
        }


        /// <summary>
        /// Orders by higher score first, then unstarred before starred drives on an equal score,
        /// then by label, then by drive.
        /// </summary>
        private int sortProposals(InternalProposal a, InternalProposal b)
        {
            int i = a.MatchPercentage.CompareTo(b.MatchPercentage) * -1;
            if (i == 0)
            {
                if (a.Drive.StartsWith("*") && !b.Drive.StartsWith("*"))
                {
                    i = 1;
                }
                else if (!a.Drive.StartsWith("*") && b.Drive.StartsWith("*"))
                {
                    i = -1;
                }
            }

            if (i == 0)
            {
                i = a.Label.CompareTo(b.Label);
            }

            if (i == 0)
            {
                i = a.Drive.CompareTo(b.Drive);
            }
            return i;
        }

        private bool isDriveIsAvailable(string pDrive)
        {
            // Since && binds tighter than ||, the drive must be in the available list and must
            // also be either starred, or both unmounted and not the drive of any recorded
            // proposal.
            return _lstAvailableDrives.Contains(pDrive)
                && (pDrive.StartsWith("*") || !_lstMountedDrives.Contains(pDrive) && !_lstMyProposals.Any(prop => prop.MatchPercentage >= 100.0 || prop.Drive.Equals(pDrive)));
        }

        /// <summary>
        /// Searches from the first available letter; an empty available list makes the indexing
        /// throw, and prepareNextProposal catches that.
        /// </summary>
        private string getAvailableDrive(string pPreferred)
        {
            return getAvailableDrive(_lstAvailableDrives[0], pPreferred);
        }

        /// <summary>
        /// Returns the preferred letter when it is free. Otherwise it moves start past mounted
        /// letters, restarts from the head of the list when start is not available, or scans
        /// forward from start. It returns an empty string when nothing is left.
        /// </summary>
        private string getAvailableDrive(string start, string pPreferred)
        {
            if (isDriveIsAvailable(pPreferred))
            {
                return pPreferred;
            }
            else if (_lstMountedDrives.Contains(start))
            {
                char i = start[0];
                do
                {
                    // Steps through successive character codes. For example, a mounted "D" tries
                    // "E", "F" and so on until a letter in the available list is found; going past
                    // 'z' throws.
                    if (++i > 'z')
                    {
                        throw new Exception("no more driveletters");
                    }
                } while (!_lstAvailableDrives.Contains(i.ToString()));

                return getAvailableDrive(i.ToString(), pPreferred);
            }
            else if (!_lstAvailableDrives.Contains(start))
            {
                return getAvailableDrive(pPreferred);
            }
            else
            {
                int i = _lstAvailableDrives.IndexOf(start);
                string strReturn;

                do
                {
                    strReturn = _lstAvailableDrives[i];
                    // Besides being available, the letter must not already be the drive of any
                    // recorded proposal.
                    if (isDriveIsAvailable(strReturn) && !_lstMyProposals.Any(prop => prop.Drive == strReturn))
                    {
                        break;
                    }
                } while (++i < _lstAvailableDrives.Count);

                // A full pass with no hit leaves i equal to Count, which turns the result into an
                // empty string.
                if (i >= _lstAvailableDrives.Count)
                {
                    strReturn = string.Empty;
                }

                return strReturn;
            }
        }


        /// <summary>
        /// Assigns one workspace name per call, taking the first proposal in list order whose name
        /// has no entry yet, then recurses until every name has one.
        /// </summary>
        private void prepareNextProposal(List<InternalProposal> lstProposal, Dictionary<string, DriveMappingProposal> dicProposalNewMountedLabels)
        {
            if (!lstProposal.Any(ip => !dicProposalNewMountedLabels.Keys.Contains(ip.Name)))
            {
                return;
            }

            InternalProposal propCandidate = lstProposal.First(ip => !dicProposalNewMountedLabels.Keys.Contains(ip.Name));

            if (dicProposalNewMountedLabels.Values.Any(prop => prop.Drive == propCandidate.Drive && propCandidate.Drive != string.Empty))
            {
                // On a clash with a letter already assigned, a new proposal that excludes that
                // letter is appended and the list re-sorted; the candidate itself gets no entry in
                // this call.
                lstProposal.Add(GetProposalFor(propCandidate.Label, propCandidate.Name, new List<string>() { propCandidate.Drive }));
                lstProposal.Sort(sortProposals);
            }
            else
            {
                try
                {
                    if (propCandidate.Drive == string.Empty)
                    {
                        // With no registry match, the uppercased first letter of the label is
                        // preferred, so "music" prefers "M".
                        string drive = getAvailableDrive(propCandidate.Label.Substring(0, 1).ToUpper());
                        propCandidate.Drive = drive;
                        dicProposalNewMountedLabels.Add(propCandidate.Name, new DriveMappingProposal { Drive = drive });
                    }
                    else if (propCandidate.Drive.StartsWith("*"))
                    {
                        string drive;
                        if (propCandidate.Drive.Length > 1)
                        {
                            // For a starred drive, the search starts at the letter after the star,
                            // with the label's first letter as the preference.
                            drive = getAvailableDrive(propCandidate.Drive.Substring(1, 1), propCandidate.Label.Substring(0, 1));
                        }
                        else
                        {
                            drive = getAvailableDrive(propCandidate.Label.Substring(0, 1).ToUpper());
                        }

                        propCandidate.Drive = drive;
                        dicProposalNewMountedLabels.Add(propCandidate.Name, new DriveMappingProposal { Drive = drive });
                    }
                    else
                    {
                        // An unstarred registry letter is used as it is.
                        dicProposalNewMountedLabels.Add(propCandidate.Name, new DriveMappingProposal { Drive = propCandidate.Drive.Substring(0, 1) });
                    }

                    // Fixed only when a letter was found and the registry gave a score above zero;
                    // a starred drive keeps its original score, so it can still count as fixed.
                    dicProposalNewMountedLabels[propCandidate.Name].IsFixed = propCandidate.Drive != string.Empty && propCandidate.MatchPercentage > 0.0;
                }
                catch (Exception)
                {
                    // Any failure, for example running past 'z', falls back to "k" and marks it as
                    // not fixed.
                    dicProposalNewMountedLabels.Add(propCandidate.Name, new DriveMappingProposal { Drive = "k", IsFixed = false });
                }
            }

            if (lstProposal.Count(ip => !dicProposalNewMountedLabels.Keys.Contains(ip.Name)) > 0)
            {
                prepareNextProposal(lstProposal, dicProposalNewMountedLabels);
            }
        }

        /// <summary>
        /// Method to add a single workspace to the DriveMappingHandler.
        /// </summary>
        /// <param name="pWorkspace">The workspace to add.</param>
        public void addWorkspace(Workspace pWorkspace)
        {
            addWorkspace(pWorkspace.Name, pWorkspace.Label);
        }

        /// <summary>
        /// Method to add a single workspace to the DriveMappingHandler.
        /// </summary>
        /// <param name="name">The name of the workspace to add.</param>
        /// <param name="label">The label of the workspace to add.</param>
        public void addWorkspace(string name, string label)
        {
            InternalProposal proposal;
            // On other platforms there is no registry lookup: Drive stays null and the score stays
            // 0.
            if (CurrentEnvironment.Platform == OSPlatform.windows)
            {
                proposal = getProposalFor(label, name);
            }
            else
            {
                proposal = new InternalProposal { Label = label, Name = name };
            }
            _lstMyProposals.Add(proposal);
        }

        /// <summary>
        /// Method to retrieve the proposals the DriveMappingHandler wants based on the workspaces added to it.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, DriveMappingProposal> getProposalForAddedWorkspaces()
        {
            Dictionary<string, DriveMappingProposal> dicProposals = new Dictionary<string, DriveMappingProposal>();

            if (CurrentEnvironment.Platform == OSPlatform.windows)
            {
                // Sorts the stored list in place, and the working copy is used for the appended
                // retry proposals.
                _lstMyProposals.Sort(sortProposals);
                List<InternalProposal> lstProposal = new List<InternalProposal>(_lstMyProposals);

                prepareNextProposal(lstProposal, dicProposals);

                foreach (KeyValuePair<string, DriveMappingProposal> kvp in dicProposals.Where(kvp => kvp.Value.Drive != string.Empty))
                {
                    // Turns a bare letter into a root path, so "E" becomes "E:\"; empty drives are
                    // left empty.
                    kvp.Value.Drive = string.Format(@"{0}:\", kvp.Value.Drive);
                }
            }
            else
            {
                // When names repeat, the first proposal is kept; mount directories are never
                // marked as fixed.
                dicProposals = _lstMyProposals.Distinct(new InternalProposalComparer()).ToDictionary(prop => prop.Name, prop => new DriveMappingProposal { IsFixed = false, Drive = GetMountDir(prop) });
            }
            return dicProposals;
        }

        private static string GetMountDir(InternalProposal proposal)
        {
            // If HOME is unset, the result is the relative path AppName/Name/Label.
            return Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? string.Empty, Branding.BrandSettings.AppName), proposal.Name, proposal.Label);
        }

        /// <summary>
        /// Method to get a drive proposal for a single workspace.
        /// </summary>
        /// <param name="pWorkspace">The Workspace to look get the proposal for.</param>
        /// <returns></returns>
        public static DriveMappingProposal getSingleProposal(Workspace pWorkspace)
        {
            return getSingleProposal(pWorkspace.Name, pWorkspace.Label);
        }

        /// <summary>
        /// Method to get a drive proposal for a single workspace based on the name and label given.
        /// </summary>
        /// <param name="name">Workspace name</param>
        /// <param name="label">Workspace label</param>
        /// <returns></returns>
        public static DriveMappingProposal getSingleProposal(string name, string label)
        {
            // The mounted drives are the current paths of the local replicas of the active
            // workspaces, reduced to their first letter by the constructor.
            DriveMappingHandler dmh =
                new DriveMappingHandler(
                    WorkspaceFactory.getInstance().getActive().Select(ws => LocalReplicaFactory.getInstance().getByWorkspace(ws).CurrentPath).ToList(),
                    Settings.DriveMappings, Drive.getUnusedDrives());

            dmh.addWorkspace(name, label);
            return dmh.getProposalForAddedWorkspaces()[name];
        }

        #region Nested Type: InternalProposal

        /// <summary>
        /// Drive holds a letter, "*" followed by a letter that is preferred but unusable, or an
        /// empty string; Name is the key of the returned dictionary.
        /// </summary>
        internal class InternalProposal
        {
            public string Label
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public string Drive
            {
                get;
                set;
            }

            public double MatchPercentage
            {
                get;
                set;
            }
        }

        #endregion

        /// <summary>
        /// Compares by Name only, so Distinct keeps a single proposal per workspace name.
        /// </summary>
        internal class InternalProposalComparer : IEqualityComparer<InternalProposal>
        {
            public bool Equals(InternalProposal x, InternalProposal y)
            {
                return x.Name.Equals(y.Name);
            }

            public int GetHashCode(InternalProposal obj)
            {
                return obj.Name.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Class to represent drivemapping proposals for a single item/thing.
    /// </summary>
    public class DriveMappingProposal
    {
        /// <summary>
        /// The Drive Letter that was mapped for the workspace.
        /// </summary>
        public string Drive
        {
            get;
            set;
        }

        /// <summary>
        /// If the Drive Letter was mapped preferrably.
        /// </summary>
        public bool IsFixed
        {
            get;
            set;
        }
    }
}
