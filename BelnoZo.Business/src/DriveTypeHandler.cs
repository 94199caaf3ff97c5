/*
 * Proposes a drive type for a volume label by scoring the label against the wildcard pattern lists
 * in Settings.DriveTypeMappings. getDriveTypeForLabel asks matchPercentage for each mapping's best
 * score, keeps the positive scores and turns the top-scoring key into a fixed proposal. On
 * non-Windows platforms, with no mappings, or when nothing usable matches, it returns a proposal
 * with IsFixed false.
 */
using Client.Workspace.Enums;
using DaldeNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelnoZo.Business
{
    public class DriveTypeHandler
    {
        public static DriveTypeProposal getDriveTypeForLabel(string pLabel)
        {
            if(CurrentEnvironment.Platform != DaldeNor.OSPlatform.Windows)
            {
                return new DriveTypeProposal { IsFixed = false };
            }
            try
            {
                if (Settings.DriveTypeMappings.Count > 0)
                {
                    // Mappings that score 0 are dropped, and each remaining key must parse as a
                    // VirtualDriveImportOptions name.
                    var proposals = from driveTypeMappings in Settings.DriveTypeMappings.ToDictionary(kvTypeMapping => kvTypeMapping.Key, kvTypeMapping => matchPercentage(kvTypeMapping.Value, pLabel)).Where(kvTypeMapping => kvTypeMapping.Value > 0).OrderByDescending(kvTypeMapping => kvTypeMapping.Value).Select(kvTypeMapping => new DriveTypeProposal{ IsFixed = true, DriveType = (VirtualDriveImportOptions)Enum.Parse(typeof(VirtualDriveImportOptions), kvTypeMapping.Key)})
                            select driveTypeMappings;
                    // With no positive score First throws, and a key that fails Enum.Parse throws
                    // as well; both land in the empty catch and fall through to the non-fixed
                    // proposal.
                    return proposals.First();
                }

            }
            catch { }
            return new DriveTypeProposal { IsFixed = false };
        }

        private static double matchPercentage(List<string> lstLabels,
            string sLabel)
        {
            // A pattern's score is its literal length divided by the label length: "Data*" against
            // "Data Drive" gives 4/10 = 0.4, while a bare "*" scores only 0.01, so any more
            // specific match outranks it.
            var i = from intLabels in lstLabels.Select(regLabel => new InternalTypeProposal { IsMatch = Regex.IsMatch(sLabel, Wildcard.WildcardToRegex(regLabel)), MatchPercentage = regLabel.Equals("*") ? 0.01 : (double)regLabel.Replace("*", string.Empty).Replace("?", string.Empty).Length / (double)sLabel.Length }).Where(itp => itp.IsMatch)
                    select intLabels;
            if (i.Any())
            {
                return i.Max(itp => itp.MatchPercentage);
            }
            return 0;
        }

    }

    class InternalTypeProposal
    {
        public bool IsMatch { get; set; }
        public double MatchPercentage { get; set; }
    }
    public class DriveTypeProposal
    {
        public VirtualDriveImportOptions DriveType { get; set; }
        public bool IsFixed { get; set; }
    }
}
