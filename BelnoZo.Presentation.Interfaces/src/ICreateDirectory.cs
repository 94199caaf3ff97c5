/*
 * Create-directory view contract: the caller fills two pick lists from any string sequence, then
 * reads and writes the form's fields through properties. createClicked and vaultLabelChanged take
 * no arguments, so any values must be read from those properties.
 */
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface ICreateDirectory : IForm
    {
        event ClickEventHandler createClicked;
        event ChangedEventHandler vaultLabelChanged;
        void SetLoggedOnEmails(IEnumerable<string> emails);
        void SetAvailableVaults(IEnumerable<string> labels);

        GUIValidationStatus ValidationStatus { get; set; }
        bool AllowWorkspaceCreation { get; set; }
        bool UseExisting { get; set; }
        string VaultLabel { get; set; }
        string VaultName { get; set; }
        string NewVaultLabel { get; set; }
        string AccountEmail { get; set; }
        string DirectoryPath { get; set; }
    }
}
