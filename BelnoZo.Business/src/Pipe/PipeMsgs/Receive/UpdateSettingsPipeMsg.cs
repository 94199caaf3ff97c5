/*
 * Turns a settings message into string properties. The constructor streams the XML with a
 * resolver-free XmlTextReader and skips to the body element. It then visits every later node, and
 * when a node's name equals one of the tag constants, it reads the text with ReadString and
 * assigns it through the matching property. Each setter stores the escapeIllegalXml form in a
 * protected field, and each getter returns that field through unEscapeIllegalXml. A setting whose
 * element never appears keeps its field's initial value, a repeated element overwrites the earlier
 * one, unknown elements are ignored, and no value is converted from text.
 */
using System.Xml;

using Utilities;
using BelnoZo.Data;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
	public class UpdateSettingsPipeMsg : BasePipeMsg
	{
		/// <summary>
		/// Filled by the constructor from an AutoUpdateUrl element. The setter stores the
		/// escapeIllegalXml result in autoUpdateUrlElement, and the getter passes that field
		/// through unEscapeIllegalXml on every read. Subclasses that read the protected field
		/// directly therefore get the stored escapeIllegalXml output rather than the getter's
		/// result.
		/// </summary>
		public string AutoUpdateUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(autoUpdateUrlElement);
			}
			set
			{
				autoUpdateUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a CacheProxies element; it is held as text, so callers must convert it
		/// themselves.
		/// </summary>
		public string CacheProxies
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(cacheProxiesElement);
			}
			set
			{
				cacheProxiesElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a MaxSyncErrorCount element:
		/// &lt;MaxSyncErrorCount&gt;5&lt;/MaxSyncErrorCount&gt; hands "5" to this setter, and
		/// nothing here checks that it is a number or in range.
		/// </summary>
		public string MaxSyncErrorCount
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(maxSyncErrorCountElement);
			}
			set
			{
				maxSyncErrorCountElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a MaxSSHNoConnectionCount element; like the other counts in this class it is
		/// text, and an element containing letters is stored without complaint.
		/// </summary>
		public string MaxSSHNoConnectionCount
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(maxSSHNoConnectionCountElement);
			}
			set
			{
				maxSSHNoConnectionCountElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an ActionRequiredEnabled element; the text is stored as given, so "True",
		/// "true" and "1" reach the setter as three different strings.
		/// </summary>
		public string ActionRequiredEnabled
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(actionRequiredEnabledElement);
			}
			set
			{
				actionRequiredEnabledElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

        /// <summary>
        /// Set from a ChangeAccountInfoUrl element; the text is not checked to be a well-formed
        /// address before it is stored.
        /// </summary>
        public string ChangeAccountInfoUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(changeAccountInfoUrlElement);
			}
			set
			{
				changeAccountInfoUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a DefaultPipeUrl element; if the body holds it twice, the later element is the
		/// one kept.
		/// </summary>
		public string DefaultPipeUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(defaultPipeUrlElement);
			}
			set
			{
				defaultPipeUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an ErrorCreatingDirectoryFAQUrl element; the name match is exact and
		/// case-sensitive, so an errorCreatingDirectoryFAQUrl element is ignored.
		/// </summary>
		public string ErrorCreatingDirectoryFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(errorCreatingDirectoryFAQUrlElement);
			}
			set
			{
				errorCreatingDirectoryFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an UnableToSyncWorkspaceFAQUrl element found anywhere after the body start,
		/// nested or not, because the loop does not track depth.
		/// </summary>
		public string UnableToSyncWorkspaceFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(unableToSyncWorkspaceFAQUrlElement);
			}
			set
			{
				unableToSyncWorkspaceFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a DuplicateFileNamesFAQUrl element; when the message lacks it, the field keeps
		/// its initial value.
		/// </summary>
		public string DuplicateFileNamesFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(duplicateFileNamesFAQUrlElement);
			}
			set
			{
				duplicateFileNamesFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ForgotPasswordUrl element; a prefixed name such as p:ForgotPasswordUrl does
		/// not match, because the reader's Name includes the prefix.
		/// </summary>
		public string ForgotPasswordUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(forgotPasswordUrlElement);
			}
			set
			{
				forgotPasswordUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a PrivacyStatementUrl element; each read of the property calls
		/// unEscapeIllegalXml again rather than caching the result.
		/// </summary>
		public string PrivacyStatementUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(privacyStatementUrlElement);
			}
			set
			{
				privacyStatementUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an InsecureLogUrl element; an element of this name placed before the body
		/// element is never examined.
		/// </summary>
		public string InsecureLogUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(insecureLogUrlElement);
			}
			set
			{
				insecureLogUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a PollInterval element: for &lt;PollInterval&gt;30&lt;/PollInterval&gt;,
		/// ReadString yields "30", which the setter escapes and stores, and no number conversion
		/// happens in this class.
		/// </summary>
		public string PollInterval
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(pollIntervalElement);
			}
			set
			{
				pollIntervalElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ReplicaWatcherBufferSize element; the value stays a string, so callers that
		/// parse it must handle empty or non-numeric text.
		/// </summary>
		public string ReplicaWatcherBufferSize
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(replicaWatcherBufferSizeElement);
			}
			set
			{
				replicaWatcherBufferSizeElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a RemoteVersionUrl element; the constructor assigns it only through the
		/// property, so once the element is seen the field holds escapeIllegalXml output.
		/// </summary>
		public string RemoteVersionUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(remoteVersionUrlElement);
			}
			set
			{
				remoteVersionUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a SecureLogUrl element; InsecureLogUrl fills a different field, and neither
		/// falls back to the other.
		/// </summary>
		public string SecureLogUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(secureLogUrlElement);
			}
			set
			{
				secureLogUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a DetectProxy element; it is stored as text and not parsed into a flag here.
		/// </summary>
		public string DetectProxy
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(detectProxyElement);
			}
			set
			{
				detectProxyElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a CheckForUpdates element; the constructor tests this tag midway through its
		/// chain, but since all tag names differ, the position has no effect.
		/// </summary>
		public string CheckForUpdates
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(checkForUpdatesElement);
			}
			set
			{
				checkForUpdatesElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a PathSyncMaximumPaths element; a limit such as "100" is passed on as text.
		/// </summary>
		public string PathSyncMaximumPaths
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(pathSyncMaximumPathsElement);
			}
			set
			{
				pathSyncMaximumPathsElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a CustomerSupportUrl element; an empty element such as
		/// &lt;CustomerSupportUrl/&gt; still matches and calls the setter.
		/// </summary>
		public string CustomerSupportUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(customerSupportUrlElement);
			}
			set
			{
				customerSupportUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an UnableToMountFAQUrl element; no other tag writes to this field.
		/// </summary>
		public string UnableToMountFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(unableToMountFAQUrlElement);
			}
			set
			{
				unableToMountFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a DeleteWorkspaceFAQUrl element; the property name and element name match
		/// exactly, unlike EnableReferral.
		/// </summary>
		public string DeleteWorkspaceFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(deleteWorkspaceFAQUrlElement);
			}
			set
			{
				deleteWorkspaceFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a GettingStartedGuideUrl element, which is separate from
		/// DownloadGettingStartedUrl in both element and field.
		/// </summary>
		public string GettingStartedGuideUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(gettingStartedGuideUrlElement);
			}
			set
			{
				gettingStartedGuideUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a DownloadGettingStartedUrl element; names are compared whole, so this element
		/// and GettingStartedGuideUrl never match each other's branch.
		/// </summary>
		public string DownloadGettingStartedUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(downloadGettingStartedUrlElement);
			}
			set
			{
				downloadGettingStartedUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ConfirmEmailAddressFAQUrl element; if the body omits it, the getter unescapes
		/// the field's initial value.
		/// </summary>
		public string ConfirmEmailAddressFAQUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(confirmEmailAddressFAQUrlElement);
			}
			set
			{
				confirmEmailAddressFAQUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a NotesAndStatesUrl element; ReadString stops at markup, so a child element
		/// inside it would cut the value short at that child.
		/// </summary>
		public string NotesAndStatesUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(notesAndStatesUrlElement);
			}
			set
			{
				notesAndStatesUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a MaxLogLength element; it is distinct from MaxLogSize, which has its own tag
		/// and field even though the two are tested side by side.
		/// </summary>
		public string MaxLogLength
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(maxLogLengthElement);
			}
			set
			{
				maxLogLengthElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a MaxLogSize element; a value such as "1048576" is stored as characters, not as
		/// a number.
		/// </summary>
		public string MaxLogSize
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(maxLogSizeElement);
			}
			set
			{
				maxLogSizeElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a LogBackups element; a value such as "3" reaches callers as text for them to
		/// parse.
		/// </summary>
		public string LogBackups
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(logBackupsElement);
			}
			set
			{
				logBackupsElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a WebRequestTimeOut element; the tag spells Out with a capital O, so a
		/// WebRequestTimeout element would not match.
		/// </summary>
		public string WebRequestTimeOut
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(webRequestTimeOutElement);
			}
			set
			{
				webRequestTimeOutElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a Connector element; any element with exactly this name after the body start,
		/// at any nesting level, overwrites it.
		/// </summary>
		public string Connector
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(connectorElement);
			}
			set
			{
				connectorElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a SynchronizerVersion element; it is kept as text and not compared or parsed
		/// here.
		/// </summary>
		public string SynchronizerVersion
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(synchronizerVersionElement);
			}
			set
			{
				synchronizerVersionElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an ApiUrl element; whitespace inside the element is kept, since ReadString
		/// includes whitespace and no trim follows.
		/// </summary>
		public string ApiUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(apiUrlElement);
			}
			set
			{
				apiUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a LogSalt element; it is kept exactly as ReadString returns it, with no check
		/// applied before the setter.
		/// </summary>
		public string LogSalt
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(logSaltElement);
			}
			set
			{
				logSaltElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a TrustedDomains element as one string; any list inside it is not split here.
		/// </summary>
		public string TrustedDomains
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(trustedDomainsElement);
			}
			set
			{
				trustedDomainsElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableWorkspaceCreation element; this class does no boolean parsing.
		/// </summary>
		public string EnableWorkspaceCreation
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableWorkspaceCreationElement);
			}
			set
			{
				enableWorkspaceCreationElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableAccountCreation element; when it is absent, callers get the getter's
		/// result for the initial field value and must choose their own default.
		/// </summary>
		public string EnableAccountCreation
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableAccountCreationElement);
			}
			set
			{
				enableAccountCreationElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableWorkspaceSuspension element; it is stored as the literal text the
		/// element carries.
		/// </summary>
		public string EnableWorkspaceSuspension
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableWorkspaceSuspensionElement);
			}
			set
			{
				enableWorkspaceSuspensionElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableWorkspaceRename element; a second occurrence replaces the first.
		/// </summary>
		public string EnableWorkspaceRename
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableWorkspaceRenameElement);
			}
			set
			{
				enableWorkspaceRenameElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ReferralUrl element; this is not the element that sets EnableReferral.
		/// </summary>
		public string ReferralUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(referralUrlElement);
			}
			set
			{
				referralUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Filled from an element named EnableReferralUrl (enableReferralTag), not EnableReferral,
		/// so a message must use that longer name for this property to be set.
		/// </summary>
		public string EnableReferral
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableReferralElement);
			}
			set
			{
				enableReferralElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableSignUpTheftguard element; the match is case-sensitive, so the
		/// lower-case g in Theftguard must match exactly.
		/// </summary>
		public string EnableSignUpTheftguard
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableSignUpTheftguardElement);
			}
			set
			{
				enableSignUpTheftguardElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a MaxExpiryDays element; a value such as "30" is kept as text, with no range
		/// check.
		/// </summary>
		public string MaxExpiryDays
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(maxExpiryDaysElement);
			}
			set
			{
				maxExpiryDaysElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a HidePurchase element; it is stored as text with no flag parsing.
		/// </summary>
		public string HidePurchase
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(hidePurchaseElement);
			}
			set
			{
				hidePurchaseElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		public string HideAccountsInMenu
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(hideAccountsInMenuElement);
			}
			set
			{
				hideAccountsInMenuElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		public string HideMainMenu
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(hideMainMenuElement);
			}
			set
			{
				hideMainMenuElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		public string HideManageContacts
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(hideManageContactsElement);
			}
			set
			{
				hideManageContactsElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnablePersonalFileserver element; the lower-case s in Fileserver is part of
		/// the exact name match.
		/// </summary>
		public string EnablePersonalFileserver
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enablePersonalFileserverElement);
			}
			set
			{
				enablePersonalFileserverElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an EnableMarketingQuestions element and kept as the element's text.
		/// </summary>
		public string EnableMarketingQuestions
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(enableMarketingQuestionsElement);
			}
			set
			{
				enableMarketingQuestionsElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ForceFolderLinkExpiry element; it is separate from ForcePrideRiaExpiry, and
		/// each has its own tag.
		/// </summary>
		public string ForceFolderLinkExpiry
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(forceFolderLinkExpiryElement);
			}
			set
			{
				forceFolderLinkExpiryElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a ForcePrideRiaExpiry element; if the element is absent, its field is left
		/// untouched.
		/// </summary>
		public string ForcePrideRiaExpiry
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(forcePrideRiaExpiryElement);
			}
			set
			{
				forcePrideRiaExpiryElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a SyncHelperAddinInstalled element; the value comes from the message, not from
		/// any check made by this class.
		/// </summary>
		public string SyncHelperAddinInstalled
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(syncHelperAddinInstalledElement);
			}
			set
			{
				syncHelperAddinInstalledElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from an ActiveDirectoryAddressBookHelpUrl element and stored through
		/// escapeIllegalXml like every parsed setting.
		/// </summary>
		public string ActiveDirectoryAddressBookHelpUrl
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(activeDirectoryAddressBookHelpUrlElement);
			}
			set
			{
				activeDirectoryAddressBookHelpUrlElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// Set from a CheckSyncHelperFilesDelay element, the last tag tested in the chain; the
		/// value is text and is not converted.
		/// </summary>
		public string CheckSyncHelperFilesDelay
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(checkSyncHelperFilesDelayElement);
			}
			set
			{
				checkSyncHelperFilesDelayElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		/// <summary>
		/// These are the element names the constructor compares against the reader's Name. All 52
		/// differ, so at most one branch of the chain matches a node, and renaming one changes
		/// which message element fills its property.
		/// </summary>
		protected const string autoUpdateUrlTag = "AutoUpdateUrl";
		protected const string changeAccountInfoUrlTag = "ChangeAccountInfoUrl";
		protected const string defaultPipeUrlTag = "DefaultPipeUrl";
		protected const string errorCreatingDirectoryFAQUrlTag = "ErrorCreatingDirectoryFAQUrl";
		protected const string forgotPasswordUrlTag = "ForgotPasswordUrl";
		protected const string privacyStatementUrlTag = "PrivacyStatementUrl";
		protected const string insecureLogUrlTag = "InsecureLogUrl";
		protected const string remoteVersionUrlTag = "RemoteVersionUrl";
		protected const string secureLogUrlTag = "SecureLogUrl";
		protected const string pollIntervalTag = "PollInterval";
		protected const string replicaWatcherBufferSizeTag = "ReplicaWatcherBufferSize";
		protected const string detectProxyTag = "DetectProxy";
		protected const string checkForUpdatesTag = "CheckForUpdates";
		protected const string pathSyncMaximumPathsTag = "PathSyncMaximumPaths";
		protected const string unableToMountFAQUrlTag = "UnableToMountFAQUrl";
		protected const string deleteWorkspaceFAQUrlTag = "DeleteWorkspaceFAQUrl";
		protected const string unableToSyncWorkspaceFAQUrlTag = "UnableToSyncWorkspaceFAQUrl";
		protected const string customerSupportUrlTag = "CustomerSupportUrl";
		protected const string gettingStartedGuideUrlTag = "GettingStartedGuideUrl";
		protected const string downloadGettingStartedUrlTag = "DownloadGettingStartedUrl";
		protected const string confirmEmailAddressFAQUrlTag = "ConfirmEmailAddressFAQUrl";
		protected const string duplicateFileNamesFAQUrlTag = "DuplicateFileNamesFAQUrl";
		protected const string notesAndStatesUrlTag = "NotesAndStatesUrl";
		protected const string maxLogSizeTag = "MaxLogSize";
		protected const string maxLogLengthTag = "MaxLogLength";
		protected const string logBackupsTag = "LogBackups";
		protected const string cacheProxiesTag = "CacheProxies";
		protected const string actionRequiredEnabledTag = "ActionRequiredEnabled";
		protected const string maxSyncErrorCountTag = "MaxSyncErrorCount";
		protected const string maxSSHNoConnectionCountTag = "MaxSSHNoConnectionCount";
		protected const string webRequestTimeOutTag = "WebRequestTimeOut";
		protected const string connectorTag = "Connector";
		protected const string synchronizerVersionTag = "SynchronizerVersion";
		protected const string apiUrlTag = "ApiUrl";
		protected const string logSaltTag = "LogSalt";
		protected const string trustedDomainsTag = "TrustedDomains";
		protected const string enableWorkspaceCreationTag = "EnableWorkspaceCreation";
		protected const string enableAccountCreationTag = "EnableAccountCreation";
		protected const string enableWorkspaceSuspensionTag = "EnableWorkspaceSuspension";
		protected const string enableWorkspaceRenameTag = "EnableWorkspaceRename";
		protected const string maxExpiryDaysTag = "MaxExpiryDays";
		protected const string hidePurchaseTag = "HidePurchase";
		protected const string enablePersonalFileserverTag = "EnablePersonalFileserver";
		protected const string enableMarketingQuestionsTag = "EnableMarketingQuestions";
		protected const string forcePrideRiaExpiryTag = "ForcePrideRiaExpiry";
		protected const string forceFolderLinkExpiryTag = "ForceFolderLinkExpiry";
		/// <summary>
		/// This value ends in Url while referralUrlTag is ReferralUrl; the two never collide
		/// because names are compared whole.
		/// </summary>
		protected const string enableReferralTag = "EnableReferralUrl";
		protected const string referralUrlTag = "ReferralUrl";
		protected const string syncHelperAddinInstalledTag = "SyncHelperAddinInstalled";
		protected const string enableSignUpTheftguardTag = "EnableSignUpTheftguard";
		protected const string activeDirectoryAddressBookHelpUrlTag = "ActiveDirectoryAddressBookHelpUrl";
		protected const string checkSyncHelperFilesDelayTag = "CheckSyncHelperFilesDelay";
		/// <summary>
		/// Backing store for the properties, each holding the setter's escapeIllegalXml output;
		/// every field starts as "", so a setting missing from the message still has a non-null
		/// field.
		/// </summary>
		protected string autoUpdateUrlElement = "";
		protected string changeAccountInfoUrlElement = "";
		protected string defaultPipeUrlElement = "";
		protected string errorCreatingDirectoryFAQUrlElement = "";
		protected string forgotPasswordUrlElement = "";
		protected string privacyStatementUrlElement = "";
		protected string insecureLogUrlElement = "";
		protected string pollIntervalElement = "";
		protected string replicaWatcherBufferSizeElement = "";
		protected string remoteVersionUrlElement = "";
		protected string secureLogUrlElement = "";
		protected string detectProxyElement = "";
		protected string checkForUpdatesElement = "";
		protected string pathSyncMaximumPathsElement = "";
		protected string unableToMountFAQUrlElement = "";
		protected string deleteWorkspaceFAQUrlElement = "";
		protected string unableToSyncWorkspaceFAQUrlElement = "";
		protected string customerSupportUrlElement = "";
		protected string gettingStartedGuideUrlElement = "";
		protected string downloadGettingStartedUrlElement = "";
		protected string confirmEmailAddressFAQUrlElement = "";
		protected string duplicateFileNamesFAQUrlElement = "";
		protected string notesAndStatesUrlElement = "";
		protected string maxLogLengthElement = "";
		protected string maxLogSizeElement = "";
		protected string logBackupsElement = "";
		protected string cacheProxiesElement = "";
		protected string maxSyncErrorCountElement = "";
		protected string maxSSHNoConnectionCountElement = "";
		protected string actionRequiredEnabledElement = "";
		protected string webRequestTimeOutElement = "";
		protected string connectorElement = "";
		protected string synchronizerVersionElement = "";
		protected string apiUrlElement = "";
		protected string logSaltElement = "";
		protected string trustedDomainsElement = "";
		protected string enableWorkspaceCreationElement = "";
		protected string enableAccountCreationElement = "";
		protected string enableWorkspaceSuspensionElement = "";
		protected string enableWorkspaceRenameElement = "";
		protected string maxExpiryDaysElement = "";
		protected string hidePurchaseElement = "";
		protected string hideAccountsInMenuElement = "";
		protected string hideMainMenuElement = "";
		protected string hideManageContactsElement = "";
		protected string enablePersonalFileserverElement = "";
		protected string enableMarketingQuestionsElement = "";
		protected string forceFolderLinkExpiryElement = "";
		protected string forcePrideRiaExpiryElement = "";
		protected string enableReferralElement = "";
		protected string referralUrlElement = "";
		protected string syncHelperAddinInstalledElement = "";
		protected string enableSignUpTheftguardElement = "";
		protected string activeDirectoryAddressBookHelpUrlElement = "";
		protected string checkSyncHelperFilesDelayElement = "";

		/// <summary>
		/// Parses the settings after base(xml) has run; the reader throws XmlException if it
		/// reaches malformed markup.
		/// </summary>
		public UpdateSettingsPipeMsg(string xml) : base(xml)
		{
			// Task is assigned after the base constructor, so this is the value the object holds
			// when construction ends.
			Task = "UpdateSettings";

			// XmlNodeType.Document makes the reader treat the string as a whole document; the null
			// context supplies no namespace manager or base URI.
			XmlTextReader x = new XmlTextReader(xml, XmlNodeType.Document, null);
			// With no resolver, references to external resources in the text are not fetched.
			x.XmlResolver = null;
			// Skips ahead to the first element named by _strBodyTag, so same-named elements before
			// the body never set a property.
			x.ReadToDescendant(_strBodyTag);
			// Walks every remaining node to the end of the document, at any depth. For example, a
			// body holding <PollInterval>30</PollInterval> and an unknown <Extra/> sets
			// PollInterval from "30" and skips Extra, since no tag constant equals its name.
			while (x.Read())
			{
				// Name is compared with ==, which is ordinal and case-sensitive; text nodes have
				// an empty Name and fall through every branch.
				if (x.Name == autoUpdateUrlTag)
				{
					// ReadString gathers the element's text up to the next markup, and the result
					// goes through the property setter so the field receives the escaped form.
					AutoUpdateUrl = x.ReadString();
				}
				else if (x.Name == changeAccountInfoUrlTag)
				{
					ChangeAccountInfoUrl = x.ReadString();
				}
				else if (x.Name == defaultPipeUrlTag)
				{
					DefaultPipeUrl = x.ReadString();
				}
				else if (x.Name == errorCreatingDirectoryFAQUrlTag)
				{
					ErrorCreatingDirectoryFAQUrl = x.ReadString();
				}
				else if (x.Name == forgotPasswordUrlTag)
				{
					ForgotPasswordUrl = x.ReadString();
				}
				else if (x.Name == insecureLogUrlTag)
				{
					InsecureLogUrl = x.ReadString();
				}
				else if (x.Name == pollIntervalTag)
				{
					PollInterval = x.ReadString();
				}
				else if (x.Name == replicaWatcherBufferSizeTag)
				{
					ReplicaWatcherBufferSize = x.ReadString();
				}
				else if (x.Name == remoteVersionUrlTag)
				{
					RemoteVersionUrl = x.ReadString();
				}
				else if (x.Name == secureLogUrlTag)
				{
					SecureLogUrl = x.ReadString();
				}
				else if (x.Name == detectProxyTag)
				{
					DetectProxy = x.ReadString();
				}
				else if (x.Name == pathSyncMaximumPathsTag)
				{
					PathSyncMaximumPaths = x.ReadString();
				}
				else if (x.Name == customerSupportUrlTag)
				{
					CustomerSupportUrl = x.ReadString();
				}
				else if (x.Name == unableToMountFAQUrlTag)
				{
					UnableToMountFAQUrl = x.ReadString();
				}
				else if (x.Name == unableToSyncWorkspaceFAQUrlTag)
				{
					UnableToSyncWorkspaceFAQUrl = x.ReadString();
				}
				else if (x.Name == deleteWorkspaceFAQUrlTag)
				{
					DeleteWorkspaceFAQUrl = x.ReadString();
				}
				else if (x.Name == privacyStatementUrlTag)
				{
					PrivacyStatementUrl = x.ReadString();
				}
				else if (x.Name == gettingStartedGuideUrlTag)
				{
					GettingStartedGuideUrl = x.ReadString();
				}
				else if (x.Name == downloadGettingStartedUrlTag)
				{
					DownloadGettingStartedUrl = x.ReadString();
				}
				else if (x.Name == notesAndStatesUrlTag)
				{
					NotesAndStatesUrl = x.ReadString();
				}
				else if (x.Name == confirmEmailAddressFAQUrlTag)
				{
					ConfirmEmailAddressFAQUrl = x.ReadString();
				}
				else if (x.Name == checkForUpdatesTag)
				{
					CheckForUpdates = x.ReadString();
				}
				else if (x.Name == maxLogSizeTag)
				{
					MaxLogSize = x.ReadString();
				}
				else if (x.Name == maxLogLengthTag)
				{
					MaxLogLength = x.ReadString();
				}
				else if (x.Name == logBackupsTag)
				{
					LogBackups = x.ReadString();
				}
				else if (x.Name == cacheProxiesTag)
				{
					CacheProxies = x.ReadString();
				}
				else if (x.Name == maxSyncErrorCountTag)
				{
					MaxSyncErrorCount = x.ReadString();
				}
				else if (x.Name == actionRequiredEnabledTag)
				{
					ActionRequiredEnabled = x.ReadString();
				}
				else if (x.Name == maxSSHNoConnectionCountTag)
				{
					MaxSSHNoConnectionCount = x.ReadString();
				}
				else if (x.Name == duplicateFileNamesFAQUrlTag)
				{
					DuplicateFileNamesFAQUrl = x.ReadString();
				}
				else if (x.Name == synchronizerVersionTag)
				{
					SynchronizerVersion = x.ReadString();
				}
				else if (x.Name == connectorTag)
				{
					Connector = x.ReadString();
				}
				else if (x.Name == apiUrlTag)
				{
					ApiUrl = x.ReadString();
				}
				else if (x.Name == trustedDomainsTag)
				{
					TrustedDomains = x.ReadString();
				}
				else if (x.Name == logSaltTag)
				{
					LogSalt = x.ReadString();
				}
				else if (x.Name == enableAccountCreationTag)
				{
					EnableAccountCreation = x.ReadString();
				}
				else if (x.Name == enableWorkspaceCreationTag)
				{
					EnableWorkspaceCreation = x.ReadString();
				}
				else if (x.Name == enableWorkspaceSuspensionTag)
				{
					EnableWorkspaceSuspension = x.ReadString();
				}
				else if (x.Name == enableWorkspaceRenameTag)
				{
					EnableWorkspaceRename = x.ReadString();
				}
				else if (x.Name == maxExpiryDaysTag)
				{
					MaxExpiryDays = x.ReadString();
				}
				else if (x.Name == hidePurchaseTag)
				{
					HidePurchase = x.ReadString();
				}
				else if (x.Name == enablePersonalFileserverTag)
				{
					EnablePersonalFileserver = x.ReadString();
				}
				else if (x.Name == enableMarketingQuestionsTag)
				{
					EnableMarketingQuestions = x.ReadString();
				}
				else if (x.Name == forcePrideRiaExpiryTag)
				{
					ForcePrideRiaExpiry = x.ReadString();
				}
				else if (x.Name == forceFolderLinkExpiryTag)
				{
					ForceFolderLinkExpiry = x.ReadString();
				}
				else if (x.Name == webRequestTimeOutTag)
				{
					WebRequestTimeOut = x.ReadString();
				}
				else if (x.Name == enableReferralTag)
				{
					// This branch matches EnableReferralUrl elements.
					EnableReferral = x.ReadString();
				}
				else if (x.Name == syncHelperAddinInstalledTag)
				{
					SyncHelperAddinInstalled = x.ReadString();
				}
				else if (x.Name == referralUrlTag)
				{
					ReferralUrl = x.ReadString();
				}
				else if (x.Name == enableSignUpTheftguardTag)
				{
					EnableSignUpTheftguard = x.ReadString();
				}
				else if (x.Name == activeDirectoryAddressBookHelpUrlTag)
				{
					ActiveDirectoryAddressBookHelpUrl = x.ReadString();
				}
				else if (x.Name == checkSyncHelperFilesDelayTag)
				{
					// Nodes whose name matches none of the tags fall through all branches, and the
					// loop reads on.
					CheckSyncHelperFilesDelay = x.ReadString();
				}
			}
		}
	}
}
