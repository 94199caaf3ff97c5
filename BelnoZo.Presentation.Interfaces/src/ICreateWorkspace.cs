/*
 * Create-workspace view contract: the caller fills the account and unused-drive-letter lists, can
 * fix the drive letter and drive type, and receives the chosen account, label and drive letter
 * through okClicked. Vault-name validation members come from IValidateVaultName.
 */
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Arguments arrive as account, label, drive letter, all strings, so a swapped pair still
    /// compiles.
    /// </summary>
    public delegate void CreateWorkspaceOkClicked(string pAccount, string pLabel, string pDriveLetter);

    /// <summary>
    /// Interface for Create Workspace form
    /// </summary>
    public interface ICreateWorkspace : IForm, IValidateVaultName
    {
        
        event CreateWorkspaceOkClicked okClicked;
        event LabelChangedEventHandler labelChanged;
        event genericEventHandler accountSelectionChanged;

        

        void SetFileserverLabel(string pValue);
        string GetFileserverLabel();

        void SetUnusedDriveLetters(List<string> pDriveLetters);
        void SetFixedDrive(bool pIsFixed, string pDriveLetter);
        string GetSelectedDriveLetter();

        void SetAccounts(List<string> pAccounts);
        string GetSelectedAccount();

        bool GetUseNonCachedDriveType();
        void SetDriveType(bool pIsFixed, bool pUseNonCache);
        void SetDriveTypeOptionEnabled(bool pEnabled);
    }
}
