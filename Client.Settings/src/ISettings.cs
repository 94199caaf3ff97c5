/*
 * Declares the client's configuration contract: identity values such as location id and client
 * version, sync limits and intervals, the server host, log paths, feature flags and a large set of
 * web links. Every member is read-only except IsServiceLocationSubscriptionSet, and
 * ApplyClientSettings is the one member that takes a batch of Setting pairs into an
 * implementation.
 */
using System;
using Messaging.Enum;
using System.Collections.Generic;

namespace Client.Settings
{
    public interface ISettings
    {
        Guid LocationId { get; }
        Version ClientVersion { get; }
        LocationType LocationType { get; }
        MessageFormat MessageFormat { get; }
        int MaxSyncErrorCount { get; }
        int PathSyncMaximumPaths { get; }
        int MaxFilePathSyncErrorCount { get; }
        int DefaultAutoSyncInterval { get; }
        string CryptKey { get; }
        string HostName { get; }
        string ComputerDescription { get; }
        /// <summary>
        /// The only writable member, so callers can record the subscription state through the
        /// interface itself.
        /// </summary>
        bool IsServiceLocationSubscriptionSet { get; set; }
        Uri ControllerApiUrl { get; }
        Uri StorageApiUrl { get; }
        Uri AutoUpdateUrl { get; }
        Uri RemoteVersionUrl { get; }
        Uri DefaultPipeUrl { get; }
        Uri SecureLogUrl { get; }
        Uri SecureLogSenderUrl { get; }
        Uri ForgotPasswordUrl { get; }
        Uri BuyWorkspaceUrl { get; }
        Uri MyDorneVioUrl { get; }
        Uri HomePageUrl { get; }
        Uri TermsOfServiceURL { get; }
        Uri SupportWebsite { get; }
        Uri WorkspaceCreationDisabledUrl { get; }
        Uri ConflictFAQUrl { get; }
        Uri UnableToMountFAQUrl { get; }
        Uri LocalFileNameTooLongFAQUrl { get; }
        Uri ServerDiskQuotaExceededFAQUrl { get; }
        Uri ActionRequiredFAQUrl { get; }
        Uri DuplicateFileNamesFAQUrl { get; }
        Uri DeleteWorkspaceFAQUrl { get; }
        Uri ConfirmEmailAddressFAQUrl { get; }
        Uri LocalDiskSpaceWarningFAQUrl { get; }
        Uri InvalidCharactersFAQUrl { get; }
        Uri PathTooLongFAQUrl { get; }
        Uri WhatsNewURL { get; }
        Uri ActiveDirectoryAddressBookHelpUrl { get; }
        Uri ActivateMessageQueueFAQUrl { get; }
        Uri CustomerSupportUrl { get; }
        Uri LockingFAQUrl { get; }
        string DorneVioLogFile { get; }
        string LogDirectory { get; }
        string AuthenticationType { get; }
        bool SingleAccountMode { get; }
        bool EnableAccountCreation { get; }
        bool EnableWorkspaceCreation { get; }
        bool HidePurchase { get; }
        double PollInterval { get; }

        /// <summary>
        /// Returns false if any pair in the batch cannot be applied; in Settings each Key must
        /// match a property name on the implementing type.
        /// </summary>
        bool ApplyClientSettings(IEnumerable<Setting> settings);
    }
}
