/*
 * Supplies the interface texts as static read-only properties, most of which pass a fixed key to a
 * shared ResourceManager. The private ResourceManager getter reads the thread's UI culture and
 * builds a manager for a resource set whose base name carries that culture's name. It probes that
 * set with one key and falls back to the default set if the probe throws. It caches the chosen
 * manager and culture in two static fields. Each property evaluates that getter before reading
 * resourceCulture, so the culture argument is the one just stored. getString adds a per-key
 * fallback to the default set, which the named properties lack.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace BelnoZo.Presentation.Interfaces.Properties {
	/// <summary>
	/// This class exposes each interface text as a static property whose name matches its key,
	/// served from one cached ResourceManager per display language. All members are static.
	/// </summary>
	public class LocalizedStrings {
		/// <summary>
		/// Cached manager, written only inside the ResourceManager getter, right after
		/// resourceCulture is stored in the same rebuild. A null here, as at start-up, is one of
		/// the conditions that trigger a rebuild. Once set it is never cleared, only replaced by a
		/// later rebuild.
		/// </summary>
		private static ResourceManager objResourceMan;
		/// <summary>
		/// This stays null until the ResourceManager getter first runs. C# evaluates the receiver
		/// before the arguments, so in ResourceManager.GetString(key, resourceCulture) the getter
		/// stores the culture before the argument is read.
		/// </summary>
		private static CultureInfo resourceCulture;
		
		/// <summary>
		/// This is internal and empty, because the class is used only through its static members.
		/// </summary>
		internal LocalizedStrings() {
		}
		
		/// <summary>
		/// Nearly every member below reaches the resource data only through this getter, so it is
		/// the one place where the set is chosen. Because it is a property and not a stored value,
		/// each text lookup pays for the culture read and the Equals comparison. When the culture
		/// differs, that lookup also pays for a full rebuild with a probe.
		/// </summary>
		private static ResourceManager ResourceManager
		{
			get
			{
                // The culture is read on every access, so a change to the thread's UI culture
                // takes effect on the next lookup, with no reset call.
                CultureInfo localCulture = Thread.CurrentThread.CurrentUICulture;
                // The invariant culture has an empty name and would give a base name ending in
                // "Resources_". It is treated as "en-US" instead.
                if (String.IsNullOrEmpty(localCulture.Name))
                {
                    // A fresh CultureInfo is made on each such call, so the cache test below must
                    // compare by Equals and not by reference. Equals matches two separate "en-US"
                    // instances. A thread on the invariant culture therefore matches a cached
                    // en-US on later calls and does not rebuild each time.
                    localCulture = new CultureInfo("en-US");
                }
                // The manager is rebuilt only when nothing is cached yet or the UI culture differs
                // from the cached one. Both fields are static, so all threads share them, and a
                // thread with a different UI culture causes a rebuild for everyone.
                if ((ReferenceEquals(objResourceMan, null) || ReferenceEquals(resourceCulture, null) || !localCulture.Equals(resourceCulture)))
				{
                    // The new manager lives in a local until the probe has run. objResourceMan is
                    // replaced only after one branch has produced the manager to keep, so a
                    // manager whose probe threw never reaches the cache.
                    ResourceManager resourceManager = null;
                    // The probe passes resourceCulture, which is assigned only after this try
                    // block. On the first build that field is still null, and GetString then uses
                    // the thread's current UI culture. On a later rebuild the field still holds
                    // the previously cached culture. The probe only checks that the lookup does
                    // not throw; a null result still counts as success.
                    try
                    {
                        // The base name carries the culture name as a suffix. For example, "fr-FR"
                        // looks for "BelnoZo.Presentation.Interfaces.Properties.Resources_fr-FR".
                        // Creating the manager does not check that the set exists, which is why
                        // the lookup below is needed.
                        resourceManager = new ResourceManager("BelnoZo.Presentation.Interfaces.Properties.Resources_" + localCulture.Name, typeof(LocalizedStrings).Assembly);
                        // Test if the resources exists, otherwise a exception will raised
                        resourceManager.GetString("InSync", resourceCulture);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while probing falls back to the default set. The language is
                        // still recorded below, so the same culture does not retry the translated
                        // set on later calls.
                        resourceManager = new ResourceManager("BelnoZo.Presentation.Interfaces.Properties.Resources", typeof(LocalizedStrings).Assembly);
                    }
                    // The culture and the manager are stored together. The next call with the same
                    // culture then returns the cached manager without probing again.
                    resourceCulture = localCulture;
                    // After this assignment the cache test above is false for the same culture.
                    // Repeated lookups in one language then cost one Equals comparison each, with
                    // no manager creation and no probe.
                    objResourceMan = resourceManager;
                }
                // This is never null when returned, because both branches above assign a manager
                // before this point.
                return objResourceMan;
			}
		}

        #region BelnoZo Utils
        /// <summary>
        /// This looks up any key by name, with a second chance in the default set. The named
        /// properties below have no such second chance.
        /// </summary>
        public static string getString(string pKey)
        {
            // English is default
            string returnString = ResourceManager.GetString(pKey, resourceCulture);
            // Only this method falls back per key. An empty translation counts as missing here, so
            // the default text is used instead of showing a blank.
            if (!String.IsNullOrEmpty(returnString))
            {
                // For a key with a non-empty value in the selected set, this is the whole path:
                // one lookup through the cached manager, with no extra manager or culture created.
                // Only a miss reaches the slower line below.
                return returnString;
            }
            // Any key that is missing or empty in the current set is read from the default set,
            // using "en-US". A new manager is built on each such call. If the key exists in
            // neither set, the result is null.
            return new ResourceManager("BelnoZo.Presentation.Interfaces.Properties.Resources", typeof(LocalizedStrings).Assembly).GetString(pKey, new CultureInfo("en-US"));
        }

        #endregion


        /// <summary>
        /// Like the other key-named properties, this returns null when the key is absent from the
        /// selected set. Unlike getString, it does not fall back to the default set per key.
        /// </summary>
        public static string PrideRia_chkRequireIdent
        {
            // Each read re-enters the ResourceManager getter, so the text follows the thread's UI
            // culture at the moment of reading. A string a caller already holds is a snapshot and
            // keeps its old language after a culture change. Only a fresh read of the property
            // returns text from the new set.
            get
            {
                return ResourceManager.GetString("PrideRia_chkRequireIdent", resourceCulture);
            }
        }

        /// <summary>
        /// The key string is written out separately from the property name. Renaming the property
        /// alone keeps the lookup working. Changing the key alone makes the getter return null
        /// unless a resource entry with the new name exists.
        /// </summary>
        public static string arEG
        {
            get
            {
                // For a culture such as fr-FR, the ResourceManager searches fr-FR resources, then
                // fr, then the neutral resources of the base name the getter picked. If none of
                // them holds the key, the result is null and no exception is raised.
                return ResourceManager.GetString("arEG", resourceCulture);
            }
        }

        public static string Invalid_SSL_Cert
        {
            get
            {
                // Worked case: if the set for the current culture was found but lacks this key,
                // this returns null. getString("Invalid_SSL_Cert") would instead return the
                // default set's text, read with en-US. Callers that cannot show a blank may prefer
                // getString with the same key.
                return ResourceManager.GetString("Invalid_SSL_Cert", resourceCulture);
            }
        }

		public static string About_LblCopyright
		{
			get
			{
				// Two threads with different UI cultures share the static cache. Suppose reads
				// come in turn from a fr-FR thread, a sv-SE thread and the fr-FR thread again.
				// Each read finds a culture unlike the cached one, so three reads cause three
				// rebuilds, each creating a manager and running the probe.
				return ResourceManager.GetString("About_LblCopyright", resourceCulture);
			}
		}
		
		public static string About_LblVersion
		{
			get
			{
				return ResourceManager.GetString("About_LblVersion", resourceCulture);
			}
		}
		
		public static string About_Body
		{
			get
			{
				return ResourceManager.GetString("About_Body", resourceCulture);
			}
		}
		
		public static string About_Title
		{
			get
			{
				return ResourceManager.GetString("About_Title", resourceCulture);
			}
		}
		
		public static string ACC_AddExistingAccountFailed
		{
			get
			{
				// When the probe for a culture has thrown, the getter has already switched to the
				// default set. This property then returns the default text for that culture. For
				// example, a thread on de-DE with no de-DE suffixed set gets the default entry
				// here and in every other named property.
				return ResourceManager.GetString("ACC_AddExistingAccountFailed", resourceCulture);
			}
		}
		
		public static string ACC_AddExistingAccountPipeMessageFailed
		{
			get
			{
				return ResourceManager.GetString("ACC_AddExistingAccountPipeMessageFailed", resourceCulture);
			}
		}
		
		public static string ACC_AlreadyLoggedOn
		{
			get
			{
				return ResourceManager.GetString("ACC_AlreadyLoggedOn", resourceCulture);
			}
		}
		
		public static string ACC_CreateNewAccountAndWorkspaceFailed
		{
			get
			{
				return ResourceManager.GetString("ACC_CreateNewAccountAndWorkspaceFailed", resourceCulture);
			}
		}
		
		public static string ACC_CreateNewAccountAndWorkspacePipeMsgFailed
		{
			get
			{
				return ResourceManager.GetString("ACC_CreateNewAccountAndWorkspacePipeMsgFailed", resourceCulture);
			}
		}
		
		public static string ACC_CreationNotAllowed
		{
			get
			{
				// The value comes back unchanged from the resource set. Nothing here trims,
				// formats or substitutes placeholders, so any composition with runtime values
				// happens in the code that reads it.
				return ResourceManager.GetString("ACC_CreationNotAllowed", resourceCulture);
			}
		}
		
		public static string ACC_CreationNotAllowed_MCK
		{
			get
			{
				// This key differs from ACC_CreationNotAllowed only by its suffix, and the two are
				// separate entries. Editing one text in a resource file leaves the other as it
				// was.
				return ResourceManager.GetString("ACC_CreationNotAllowed_MCK", resourceCulture);
			}
		}
		
		public static string ACC_NotFound
		{
			get
			{
				return ResourceManager.GetString("ACC_NotFound", resourceCulture);
			}
		}
		
		public static string ACC_ResendConfirmationMailFailed
		{
			get
			{
				return ResourceManager.GetString("ACC_ResendConfirmationMailFailed", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalEmail2Folder
		{
			get
			{
				// The AccessSettings_txbGlobal* keys and the plain AccessSettings_txb* keys are
				// distinct entries, even where their suffixes match. Each text has to be
				// maintained on its own in every language set.
				return ResourceManager.GetString("AccessSettings_txbGlobalEmail2Folder", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalReadOnly
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalReadOnly", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalAllowInvite
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalAllowInvite", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalAllowFolderLink
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalAllowFolderLink", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalAllowWidget
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalAllowWidget", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalAllowTransferOwner
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalAllowTransferOwner", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalAllowChangeSettings
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalAllowChangeSettings", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbName
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbName", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbEmail
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbEmail", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbReadOnly
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbReadOnly", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbE2F
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbE2F", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbInvite
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbInvite", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbFolderLink
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbFolderLink", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbWidget
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbWidget", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbTransferOwner
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbTransferOwner", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbChangeSettings
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbChangeSettings", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbSetFileserverPermissions
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbSetFileserverPermissions", resourceCulture);
			}
		}
		
		public static string AccessSettings_txbGlobalSettings
		{
			get
			{
				return ResourceManager.GetString("AccessSettings_txbGlobalSettings", resourceCulture);
			}
		}
		
		public static string AccessSettings_Title
		{
			get
			{
				// As with every key-based property, the culture argument is the static
				// resourceCulture. The getter has just stored it for the calling thread's UI
				// culture, so the set and the culture passed to GetString always agree for that
				// call.
				return ResourceManager.GetString("AccessSettings_Title", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_btnResentMail
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_btnResentMail", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_DaysLeft
		{
			get
			{
				// The text is returned exactly as stored. If the entry carries a placeholder for a
				// count, filling it in is left to the reader; this getter takes no arguments and
				// does no formatting.
				return ResourceManager.GetString("AccountConfirmation_DaysLeft", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_gpbAccountAccountConfirmationTitle
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_gpbAccountAccountConfirmationTitle", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_lblExpiresToday
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_lblExpiresToday", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_Link
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_Link", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_Text
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_Text", resourceCulture);
			}
		}
		
		public static string AccountConfirmation_Title
		{
			get
			{
				return ResourceManager.GetString("AccountConfirmation_Title", resourceCulture);
			}
		}
		
		public static string AccountExpired_btnResentMail
		{
			get
			{
				return ResourceManager.GetString("AccountExpired_btnResentMail", resourceCulture);
			}
		}
		
		public static string AccountExpired_Explination
		{
			get
			{
				// The key must match the resource entry character for character, including its
				// present spelling. Changing the spelling here without changing the entry in every
				// set makes this property return null.
				return ResourceManager.GetString("AccountExpired_Explination", resourceCulture);
			}
		}
		
		public static string AccountExpired_gpbAccountExpiredTitle
		{
			get
			{
				return ResourceManager.GetString("AccountExpired_gpbAccountExpiredTitle", resourceCulture);
			}
		}
		
		public static string AccountExpired_Text
		{
			get
			{
				return ResourceManager.GetString("AccountExpired_Text", resourceCulture);
			}
		}
		
		public static string AccountExpired_Title
		{
			get
			{
				return ResourceManager.GetString("AccountExpired_Title", resourceCulture);
			}
		}
		
		public static string ActionRequired
		{
			get
			{
				return ResourceManager.GetString("ActionRequired", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_btnActivate
		{
			get
			{
				return ResourceManager.GetString("ActivateWorkspaces_btnActivate", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_lblActivate
		{
			get
			{
				return ResourceManager.GetString("ActivateWorkspaces_lblActivate", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_lblNotEnoughAvailableDiskSpace
		{
			get
			{
				// ActivateWorkspaces_lblNotEnoughAvailableDiskSpace and the
				// AddExistingAccountWizardImportWorkspaces entry with the same suffix are separate
				// keys. A change to one text does not carry over to the other.
				return ResourceManager.GetString("ActivateWorkspaces_lblNotEnoughAvailableDiskSpace", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_lblAvailableDiskSpace
		{
			get
			{
				return ResourceManager.GetString("ActivateWorkspaces_lblAvailableDiskSpace", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_lblTotalRequiredDiskSpace
		{
			get
			{
				return ResourceManager.GetString("ActivateWorkspaces_lblTotalRequiredDiskSpace", resourceCulture);
			}
		}
		
		public static string ActivateWorkspaces_Title
		{
			get
			{
				return ResourceManager.GetString("ActivateWorkspaces_Title", resourceCulture);
			}
		}
		
		public static string Activity_btnClear
		{
			get
			{
				return ResourceManager.GetString("Activity_btnClear", resourceCulture);
			}
		}
		
		public static string Activity_btnPause
		{
			get
			{
				return ResourceManager.GetString("Activity_btnPause", resourceCulture);
			}
		}
		
		public static string Activity_btnResume
		{
			get
			{
				return ResourceManager.GetString("Activity_btnResume", resourceCulture);
			}
		}
		
		public static string Activity_Title
		{
			get
			{
				return ResourceManager.GetString("Activity_Title", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_gpbTellUsAboutYourself
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_gpbTellUsAboutYourself", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblBreadCrumbAccount
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblBreadCrumbAccount", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblBreadCrumbFinish
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblBreadCrumbFinish", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblBreadCrumbWorkspaces
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblBreadCrumbWorkspaces", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblConfirmPassword
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblConfirmPassword", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblCreatePassword
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblCreatePassword", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblEmail
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblEmail", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblEnterPassword
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblEnterPassword", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblEnterTwoFactorCode
		{
			get
			{
				// Logon_PreFilledEnterTwoFactorCode builds its text by reading this property and
				// removing the last character. Changing this entry in any language therefore also
				// changes that placeholder. An empty or absent value here makes that other
				// property throw.
				return ResourceManager.GetString("AddAccountWizard_lblEnterTwoFactorCode", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblFirstName
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblFirstName", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblLastName
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblLastName", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblWelcome
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblWelcome", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_lblTermsOfService
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_lblTermsOfService", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_Title
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_Title", resourceCulture);
			}
		}

        public static string ApiError_InviteNotExistingAccount
        {
            get
            {
                // This entry sits among the AddAccountWizard keys but follows the same rule as the
                // other ApiError_* properties. It returns the selected set's text, or null when
                // the key is absent there.
                return ResourceManager.GetString("ApiError_InviteNotExistingAccount", resourceCulture);
            }
        }
		
		public static string AddAccountWizard_txtAccountExpired
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_txtAccountExpired", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_txtConfirmationMailSend
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_txtConfirmationMailSend", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_txtInvitationMailSend
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_txtInvitationMailSend", resourceCulture);
			}
		}
		
		public static string AddAccountWizard_txtPendingAccount
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizard_txtPendingAccount", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_chkPersonalFileserver
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_chkPersonalFileserver", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_chkTeamFileserver
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_chkTeamFileserver", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lblPersonalDesc
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lblPersonalDesc", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lblPersonalFileserver
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lblPersonalFileserver", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lblTeamDesc
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lblTeamDesc", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lblTeamDescPersonalFSDisabled
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lblTeamDescPersonalFSDisabled", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lblTeamFileserver
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lblTeamFileserver", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_lnkMoreInfo
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_lnkMoreInfo", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_NotePersonalFileserverName
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_NotePersonalFileserverName", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_NoteTeamFileserverName
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_NoteTeamFileserverName", resourceCulture);
			}
		}
		
		public static string AddAccountWizardCreateWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("AddAccountWizardCreateWorkspace_Title", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_btnImport
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_btnImport", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_lblImport
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_lblImport", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_lblNotEnoughAvailableDiskSpace
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_lblNotEnoughAvailableDiskSpace", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_lblAvailableDiskSpace
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_lblAvailableDiskSpace", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_lblTotalRequiredDiskSpace
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_lblTotalRequiredDiskSpace", resourceCulture);
			}
		}
		
		public static string AddExistingAccountWizardImportWorkspaces_Title
		{
			get
			{
				return ResourceManager.GetString("AddExistingAccountWizardImportWorkspaces_Title", resourceCulture);
			}
		}
		
		public static string AddFileNote_btnAddNote
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_btnAddNote", resourceCulture);
			}
		}
		
		public static string AddFileNote_btnViewNotes
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_btnViewNotes", resourceCulture);
			}
		}
		
		public static string AddFileNote_gpbAddNote
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_gpbAddNote", resourceCulture);
			}
		}
		
		public static string AddFileNote_lblFileNameDesc
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_lblFileNameDesc", resourceCulture);
			}
		}
		
		public static string AddFileNote_lblNote
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_lblNote", resourceCulture);
			}
		}
		
		public static string AddFileNote_lnkTellMeMore
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_lnkTellMeMore", resourceCulture);
			}
		}
		
		public static string AddFileNote_Title
		{
			get
			{
				return ResourceManager.GetString("AddFileNote_Title", resourceCulture);
			}
		}
		
		public static string API_PasswordExpired
		{
			get
			{
				// There is no setter. The text can be changed only through the resource sets or by
				// switching the thread's UI culture before reading.
				return ResourceManager.GetString("API_PasswordExpired", resourceCulture);
			}
		}
		
		public static string ApiError_AccountBlocked
		{
			get
			{
				return ResourceManager.GetString("ApiError_AccountBlocked", resourceCulture);
			}
		}
		
		public static string ApiError_AccountExpired
		{
			get
			{
				return ResourceManager.GetString("ApiError_AccountExpired", resourceCulture);
			}
		}
		
		public static string ApiError_AccountNotFound
		{
			get
			{
				return ResourceManager.GetString("ApiError_AccountNotFound", resourceCulture);
			}
		}
		
		public static string ApiError_FileDoesNotExist
		{
			get
			{
				return ResourceManager.GetString("ApiError_FileDoesNotExist", resourceCulture);
			}
		}
		
		public static string ApiError_FileServerNotPaid
		{
			get
			{
				return ResourceManager.GetString("ApiError_FileServerNotPaid", resourceCulture);
			}
		}
		
		public static string ApiError_FileserverNotFound
		{
			get
			{
				return ResourceManager.GetString("ApiError_FileserverNotFound", resourceCulture);
			}
		}
		
		public static string ApiError_FileserverWasRemoved
		{
			get
			{
				return ResourceManager.GetString("ApiError_FileserverWasRemoved", resourceCulture);
			}
		}
		
		public static string ApiError_InvalidEmailAddress
		{
			get
			{
				return ResourceManager.GetString("ApiError_InvalidEmailAddress", resourceCulture);
			}
		}

        public static string ApiError_TwoFactorSecret
        {
            get
            {
                // The ApiError_* keys are looked up one by one. Nothing here maps an error code to
                // a key, so choosing which property to read is left to the caller.
                return ResourceManager.GetString("ApiError_TwoFactorSecret", resourceCulture);
            }
        }

        public static string ApiError_InvalidTwoFactorCode
        {
            get
            {
                return ResourceManager.GetString("ApiError_InvalidTwoFactorCode", resourceCulture);
            }
        }

        public static string ApiError_InvalidFileOrFolderName
        {
            get
            {
                return ResourceManager.GetString("ApiError_InvalidFileOrFolderName", resourceCulture);
            }
        }

        public static string ApiError_UnauthorizedAction
        {
            get
            {
                return ResourceManager.GetString("ApiError_UnauthorizedAction", resourceCulture);
            }
        }
        public static string ApiError_MaxVaultsReached
        {
            get
            {
                return ResourceManager.GetString("ApiError_MaxVaultsReached", resourceCulture);
            }
        }
		
		public static string AUTH_AccountExpired
		{
			get
			{
				return ResourceManager.GetString("AUTH_AccountExpired", resourceCulture);
			}
		}
		
		public static string AUTH_AccountNotAuthorized
		{
			get
			{
				return ResourceManager.GetString("AUTH_AccountNotAuthorized", resourceCulture);
			}
		}
		
		public static string BreadCrum_Account
		{
			get
			{
				return ResourceManager.GetString("BreadCrum_Account", resourceCulture);
			}
		}
		
		public static string BreadCrum_Fileservers
		{
			get
			{
				return ResourceManager.GetString("BreadCrum_Fileservers", resourceCulture);
			}
		}
		
		public static string BreadCrum_Finish
		{
			get
			{
				return ResourceManager.GetString("BreadCrum_Finish", resourceCulture);
			}
		}
		
		public static string btnAdd
		{
			get
			{
				// The generic btn* keys are independent of form-specific keys such as
				// CloseWhileSyncWarning_btnExit or UpdateAvailable_btnExit. Each holds its own
				// text, so the same button word can differ between forms.
				return ResourceManager.GetString("btnAdd", resourceCulture);
			}
		}
		
		public static string btnBrowse
		{
			get
			{
				return ResourceManager.GetString("btnBrowse", resourceCulture);
			}
		}
		
		public static string btnCancel
		{
			get
			{
				return ResourceManager.GetString("btnCancel", resourceCulture);
			}
		}
		
		public static string btnClear
		{
			get
			{
				return ResourceManager.GetString("btnClear", resourceCulture);
			}
		}
		
		public static string btnClose
		{
			get
			{
				return ResourceManager.GetString("btnClose", resourceCulture);
			}
		}
		
		public static string btnContinue
		{
			get
			{
				return ResourceManager.GetString("btnContinue", resourceCulture);
			}
		}
		
		public static string btnDelete
		{
			get
			{
				return ResourceManager.GetString("btnDelete", resourceCulture);
			}
		}
		
		public static string btnFinish
		{
			get
			{
				return ResourceManager.GetString("btnFinish", resourceCulture);
			}
		}
		
		public static string btnNext
		{
			get
			{
				return ResourceManager.GetString("btnNext", resourceCulture);
			}
		}
		
		public static string btnOk
		{
			get
			{
				return ResourceManager.GetString("btnOk", resourceCulture);
			}
		}
		
		public static string btnResend
		{
			get
			{
				return ResourceManager.GetString("btnResend", resourceCulture);
			}
		}
		
		public static string btnRetry
		{
			get
			{
				return ResourceManager.GetString("btnRetry", resourceCulture);
			}
		}
		
		public static string btnTo
		{
			get
			{
				return ResourceManager.GetString("btnTo", resourceCulture);
			}
		}
		
		public static string btnExit
		{
			get
			{
				// btnExit, Dashboard_mniExit, StatusIcon_Exit and the form-specific exit keys are
				// all read separately. Updating the word in one entry does not update the others.
				return ResourceManager.GetString("btnExit", resourceCulture);
			}
		}
		
		public static string BusinessUser
		{
			get
			{
				return ResourceManager.GetString("BusinessUser", resourceCulture);
			}
		}
		
		public static string CloseWarning_DoNotShowAgain
		{
			get
			{
				return ResourceManager.GetString("CloseWarning_DoNotShowAgain", resourceCulture);
			}
		}
		
		public static string CloseWarning_lblDescription
		{
			get
			{
				return ResourceManager.GetString("CloseWarning_lblDescription", resourceCulture);
			}
		}
		
		public static string CloseWarning_Title
		{
			get
			{
				return ResourceManager.GetString("CloseWarning_Title", resourceCulture);
			}
		}
		
		public static string CloseWhileSyncWarning_btnContinue
		{
			get
			{
				return ResourceManager.GetString("CloseWhileSyncWarning_btnContinue", resourceCulture);
			}
		}
		
		public static string CloseWhileSyncWarning_btnExit
		{
			get
			{
				return ResourceManager.GetString("CloseWhileSyncWarning_btnExit", resourceCulture);
			}
		}
		
		public static string CloseWhileSyncWarning_gpbStillSyncing
		{
			get
			{
				return ResourceManager.GetString("CloseWhileSyncWarning_gpbStillSyncing", resourceCulture);
			}
		}
		
		public static string CloseWhileSyncWarning_Title
		{
			get
			{
				return ResourceManager.GetString("CloseWhileSyncWarning_Title", resourceCulture);
			}
		}
		
		public static string CloseWhileSyncWarning_txtStillSyncing
		{
			get
			{
				return ResourceManager.GetString("CloseWhileSyncWarning_txtStillSyncing", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_Title
		{
			get
			{
				// Like its neighbours it forwards a fixed key. Its position among the
				// CloseWhileSyncWarning keys has no effect, since lookups are by name and not by
				// order.
				return ResourceManager.GetString("SyncProblemHandler_Title", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_btnCreate
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_btnCreate", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbChooseLabel
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbChooseLabel", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbSelectAccount
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbSelectAccount", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbSelectDriveLetter
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbSelectDriveLetter", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbSelectDriveType
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbSelectDriveType", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbWorkspaceType
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbWorkspaceType", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblFileserverName
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblFileserverName", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblPersonal
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblPersonal", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblPersonalDesc
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblPersonalDesc", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblPurchase
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblPurchase", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblPurchaseConfirm
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblPurchaseConfirm", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_gpbPurchaseInformation
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_gpbPurchaseInformation", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblSelectFileserverType
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblSelectFileserverType", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblSpecialCharsNote
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblSpecialCharsNote", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblTeam
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblTeam", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lblTeamDesc
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lblTeamDesc", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_lnkMore
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_lnkMore", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_PrefilledLblFileserver
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_PrefilledLblFileserver", resourceCulture);
			}
		}
		
		public static string CreateWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("CreateWorkspace_Title", resourceCulture);
			}
		}
		
		public static string Dashboard_lnkTrialPurchase
		{
			get
			{
				return ResourceManager.GetString("Dashboard_lnkTrialPurchase", resourceCulture);
			}
		}
		
		public static string Dashboard_txbTrialText_Oneday
		{
			get
			{
				// Dashboard_txbTrialText_Oneday and Dashboard_txbTrialText are separate entries.
				// No count is taken here, so deciding which of the two applies is left to the
				// caller.
				return ResourceManager.GetString("Dashboard_txbTrialText_Oneday", resourceCulture);
			}
		}
		
		public static string Dashboard_mniAboutDorneVio
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniAboutDorneVio", resourceCulture);
			}
		}
		
		public static string Dashboard_mniAccount
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniAccount", resourceCulture);
			}
		}
		
		public static string Dashboard_mniAccountInfo
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniAccountInfo", resourceCulture);
			}
		}
		
		public static string Dashboard_mniAccounts
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniAccounts", resourceCulture);
			}
		}
		
		public static string Dashboard_mniAddAccount
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniAddAccount", resourceCulture);
			}
		}
		
		public static string Dashboard_mniCheckForUpdates
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniCheckForUpdates", resourceCulture);
			}
		}
		
		public static string Dashboard_mniClose
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniClose", resourceCulture);
			}
		}
		
		public static string Dashboard_mniConnectAllFileservers
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniConnectAllFileservers", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextConnect
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextConnect", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextImportAsSyncedVault
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextImportAsSyncedVault", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextImportAsWebDrive
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextImportAsWebDrive", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextImportAsSyncedFolder
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextImportAsSyncedFolder", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextDisconnect
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextDisconnect", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextIgnoreFiles
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextIgnoreFiles", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextInviteGuests
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextInviteGuests", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextUsersAndPermissions
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextUsersAndPermissions", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextManageIgnores
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextManageIgnores", resourceCulture);
			}
		}

        /// <summary>
        /// Unlike its neighbours, this member never calls the ResourceManager getter. Reading it
        /// neither triggers a rebuild nor depends on any resource set being present.
        /// </summary>
        public static string Dashboard_mniContextManageExternalClientAccess
        {
            get
            {
                // This returns this literal in every language, without a resource lookup, so it
                // does not change with the display language.
                return "Invite Client and Admin Options ...";
            }
        }
        
		public static string Dashboard_mniContextOpen
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextOpen", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextOpenWebInterface
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextOpenWebInterface", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextProperties
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextProperties", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextRemove
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextRemove", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextRename
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextRename", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextSuspend
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextSuspend", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextRemoveguests
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextRemoveguests", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextHandleSyncProblems
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextHandleSyncProblems", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextGetHelp
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextGetHelp", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextRetry
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextRetry", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextShowActivityLog
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextShowActivityLog", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextSyncNow
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextSyncNow", resourceCulture);
			}
		}
		
		public static string Dashboard_mniContextUpgradeToTeamFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniContextUpgradeToTeamFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_mniDisconnectAllFileservers
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniDisconnectAllFileservers", resourceCulture);
			}
		}
		
		public static string Dashboard_mniExit
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniExit", resourceCulture);
			}
		}
		
		public static string Dashboard_mniFile
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniFile", resourceCulture);
			}
		}
		
		public static string Dashboard_mniFileNewAccount
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniFileNewAccount", resourceCulture);
			}
		}
		
		public static string Dashboard_mniFileNewFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniFileNewFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_mniFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_mniFileservers
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniFileservers", resourceCulture);
			}
		}
		
		public static string Dashboard_mniHelp
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniHelp", resourceCulture);
			}
		}
		
		public static string Dashboard_mniHideMenu
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniHideMenu", resourceCulture);
			}
		}
		
		public static string Dashboard_mniLogonLogoff
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniLogonLogoff", resourceCulture);
			}
		}
		
		public static string Dashboard_mniMyDorneVio
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniMyDorneVio", resourceCulture);
			}
		}
		
		public static string Dashboard_mniNew
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniNew", resourceCulture);
			}
		}
		
		public static string Dashboard_mniNewFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniNewFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_mniDorneVioHomePage
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniDorneVioHomePage", resourceCulture);
			}
		}
		
		public static string Dashboard_mniDorneVioSupport
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniDorneVioSupport", resourceCulture);
			}
		}
		
		public static string Dashboard_mniOptions
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniOptions", resourceCulture);
			}
		}
		
		public static string Dashboard_mniServiceSetup
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniServiceSetup", resourceCulture);
			}
		}

        public static string Dashboard_ShowUnimportedVaults
        {
            get
            {
                // The show and hide texts for unimported vaults are two entries. A toggle that
                // swaps between them reads the matching property on each change, and each read
                // goes through the cache check again.
                return ResourceManager.GetString("Dashboard_ShowUnimportedVaults", resourceCulture);
            }
        }
        public static string Dashboard_HideUnimportedVaults
        {
            get
            {
                return ResourceManager.GetString("Dashboard_HideUnimportedVaults", resourceCulture);
            }
        }
		
		public static string Dashboard_mniPurchase
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniPurchase", resourceCulture);
			}
		}
		
		public static string Dashboard_mniReAddFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniReAddFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_mniRemoveAccount
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniRemoveAccount", resourceCulture);
			}
		}
		
		public static string Dashboard_mniShowMenu
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniShowMenu", resourceCulture);
			}
		}
		
		public static string Dashboard_mniSyncAllFileservers
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniSyncAllFileservers", resourceCulture);
			}
		}
		
		public static string Dashboard_mniTheftGuard
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniTheftGuard", resourceCulture);
			}
		}
		
		public static string Dashboard_mniTools
		{
			get
			{
				return ResourceManager.GetString("Dashboard_mniTools", resourceCulture);
			}
		}
		
		public static string Dashboard_Title
		{
			get
			{
				// When the getter has fallen back to the default set because the probe threw, the
				// title comes from that set for every culture lacking its own suffixed set.
				return ResourceManager.GetString("Dashboard_Title", resourceCulture);
			}
		}
		
		public static string Dashboard_TooltipCollapse
		{
			get
			{
				return ResourceManager.GetString("Dashboard_TooltipCollapse", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipDriveLetter
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipDriveLetter", resourceCulture);
			}
		}
		
		public static string Dashboard_TooltipExpand
		{
			get
			{
				return ResourceManager.GetString("Dashboard_TooltipExpand", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipFileserverName
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipFileserverName", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipLastSync
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipLastSync", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipOptionsButton
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipOptionsButton", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipPersonalFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipPersonalFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipSyncstate
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipSyncstate", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipSyncTimeLeft
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipSyncTimeLeft", resourceCulture);
			}
		}
		
		public static string Dashboard_ToolTipTeamFileserver
		{
			get
			{
				return ResourceManager.GetString("Dashboard_ToolTipTeamFileserver", resourceCulture);
			}
		}
		
		public static string Dashboard_txbComputerDescription
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbComputerDescription", resourceCulture);
			}
		}
		
		public static string Dashboard_txbLastUpdatedOn
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbLastUpdatedOn", resourceCulture);
			}
		}
		
		public static string Dashboard_txbTrialExpired
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbTrialExpired", resourceCulture);
			}
		}
		
		public static string Dashboard_txbTheftGuard
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbTheftGuard", resourceCulture);
			}
		}
		
		public static string Dashboard_txbTrialExpiresTodayText
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbTrialExpiresTodayText", resourceCulture);
			}
		}
		
		public static string Dashboard_txbTrialText
		{
			get
			{
				return ResourceManager.GetString("Dashboard_txbTrialText", resourceCulture);
			}
		}
		
		public static string Dashboard_txbVersion
		{
			get
			{
				// The value is plain stored text. Any version number shown with it must be added
				// by the reader, because this getter neither formats nor looks up assembly data.
				return ResourceManager.GetString("Dashboard_txbVersion", resourceCulture);
			}
		}
		
		public static string DashboardSettings_btnCheckNow
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_btnCheckNow", resourceCulture);
			}
		}
		
		public static string DashboardSettings_btnProxySettings
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_btnProxySettings", resourceCulture);
			}
		}

        public static string About_btnExportLogs
        {
            get
            {
                return ResourceManager.GetString("About_btnExportLogs", resourceCulture);
            }
        }
		
		public static string DashboardSettings_gpbCheckNow
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_gpbCheckNow", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblAutoSolveConflict
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblAutoSolveConflict", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblAllowImportAsWebDrive
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblAllowImportAsWebDrive", resourceCulture);
			}
		}
		
		public static string DashboardSettings_gpbProxyCredentials
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_gpbProxyCredentials", resourceCulture);
			}
		}
		
		public static string DashboardSettings_grpDashboardLanguage
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_grpDashboardLanguage", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblCheckNow
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblCheckNow", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblProxySettings
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblProxySettings", resourceCulture);
			}
		}
		
		public static string DashboardSettings_Title
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_Title", resourceCulture);
			}
		}
		
		public static string DashboardSettings_txtRestartRequired
		{
			get
			{
				// This text is read through the same culture check as any other. Reading it after
				// the thread's UI culture changes already returns the text in the new language,
				// whatever the wording of the entry says about restarting.
				return ResourceManager.GetString("DashboardSettings_txtRestartRequired", resourceCulture);
			}
		}
		
		public static string DashboardSettings_BandwidthControl
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_BandwidthControl", resourceCulture);
			}
		}
		
		public static string DashboardSettings_UploadBandwidthControl
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_UploadBandwidthControl", resourceCulture);
			}
		}
		
		public static string DashboardSettings_DownloadBandwidthControl
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_DownloadBandwidthControl", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblMountForAllUsers
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblMountForAllUsers", resourceCulture);
			}
		}
		
		public static string DashboardSettings_lblEnableFolderSync
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_lblEnableFolderSync", resourceCulture);
			}
		}
		
		public static string DashboardSettings_DontLimit
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_DontLimit", resourceCulture);
			}
		}
		
		public static string DashboardSettings_LimitTo
		{
			get
			{
				return ResourceManager.GetString("DashboardSettings_LimitTo", resourceCulture);
			}
		}
		
		public static string Dashboard_KilobytePerSecond
		{
			get
			{
				// Only the unit label is stored here. The number placed beside it comes from
				// elsewhere, and a missing entry yields null, not an empty label.
				return ResourceManager.GetString("Dashboard_KilobytePerSecond", resourceCulture);
			}
		}
		
		public static string DriveType_Chache
		{
			get
			{
				// The key keeps its exact spelling. Renaming it without renaming the resource
				// entry in each set would turn this property's result into null.
				return ResourceManager.GetString("DriveType_Chache", resourceCulture);
			}
		}
		
		public static string DriveType_NoCache
		{
			get
			{
				return ResourceManager.GetString("DriveType_NoCache", resourceCulture);
			}
		}
		
		public static string ETA_Day
		{
			get
			{
				// ETA_Day and ETA_Days, and likewise the hour, minute and second pairs, are
				// separate entries. No count is taken here, so choosing the singular or plural
				// entry is left to whoever reads them.
				return ResourceManager.GetString("ETA_Day", resourceCulture);
			}
		}
		
		public static string ETA_Days
		{
			get
			{
				return ResourceManager.GetString("ETA_Days", resourceCulture);
			}
		}
		
		public static string ETA_Hour
		{
			get
			{
				return ResourceManager.GetString("ETA_Hour", resourceCulture);
			}
		}
		
		public static string ETA_Hours
		{
			get
			{
				return ResourceManager.GetString("ETA_Hours", resourceCulture);
			}
		}
		
		public static string ETA_Minute
		{
			get
			{
				return ResourceManager.GetString("ETA_Minute", resourceCulture);
			}
		}
		
		public static string ETA_Minutes
		{
			get
			{
				return ResourceManager.GetString("ETA_Minutes", resourceCulture);
			}
		}
		
		public static string ETA_Second
		{
			get
			{
				return ResourceManager.GetString("ETA_Second", resourceCulture);
			}
		}
		
		public static string ETA_Seconds
		{
			get
			{
				return ResourceManager.GetString("ETA_Seconds", resourceCulture);
			}
		}
		
		public static string enUS
		{
			get
			{
				// The key 'enUS' is looked up with the current culture like any other entry. It
				// plays no part in choosing the resource set, which the getter derives only from
				// the thread's UI culture.
				return ResourceManager.GetString("enUS", resourceCulture);
			}
		}
		
		public static string PrideRia_btnSend
		{
			get
			{
				return ResourceManager.GetString("PrideRia_btnSend", resourceCulture);
			}
		}
		
		public static string PrideRia_chkAllowDownload
		{
			get
			{
				return ResourceManager.GetString("PrideRia_chkAllowDownload", resourceCulture);
			}
		}
		
		public static string PrideRia_btnTo
		{
			get
			{
				// PrideRia_btnTo and the generic btnTo are separate keys. A form using this one is
				// unaffected by edits to btnTo.
				return ResourceManager.GetString("PrideRia_btnTo", resourceCulture);
			}
		}
		
		public static string PrideRia_cboAvailable
		{
			get
			{
				return ResourceManager.GetString("PrideRia_cboAvailable", resourceCulture);
			}
		}
		
		public static string PrideRia_chkNotifyMe
		{
			get
			{
				return ResourceManager.GetString("PrideRia_chkNotifyMe", resourceCulture);
			}
		}
		
		public static string PrideRia_txtNumberOfDownloads
		{
			get
			{
				return ResourceManager.GetString("PrideRia_txtNumberOfDownloads", resourceCulture);
			}
		}
		
		public static string PrideRia_txtPasswordProtect
		{
			get
			{
				return ResourceManager.GetString("PrideRia_txtPasswordProtect", resourceCulture);
			}
		}
		
		public static string PrideRia_chkExpire
		{
			get
			{
				return ResourceManager.GetString("PrideRia_chkExpire", resourceCulture);
			}
		}
		
		public static string PrideRia_chkExpireDays
		{
			get
			{
				return ResourceManager.GetString("PrideRia_chkExpireDays", resourceCulture);
			}
		}
		
		public static string PrideRia_gpbTitle
		{
			get
			{
				return ResourceManager.GetString("PrideRia_gpbTitle", resourceCulture);
			}
		}
		
		public static string PrideRia_lblFilename
		{
			get
			{
				return ResourceManager.GetString("PrideRia_lblFilename", resourceCulture);
			}
		}
		
		public static string PrideRia_lblMessage
		{
			get
			{
				return ResourceManager.GetString("PrideRia_lblMessage", resourceCulture);
			}
		}
		
		public static string PrideRia_lblTitle
		{
			get
			{
				return ResourceManager.GetString("PrideRia_lblTitle", resourceCulture);
			}
		}
		
		public static string PrideRia_Title
		{
			get
			{
				return ResourceManager.GetString("PrideRia_Title", resourceCulture);
			}
		}
		
		public static string Prideria_Access
		{
			get
			{
				// The key begins with 'Prideria', not 'PrideRia'. ResourceManager matches names
				// case-sensitively unless IgnoreCase is set, which the getter never does, so the
				// resource entry must use this exact casing.
				return ResourceManager.GetString("Prideria_Access", resourceCulture);
			}
		}
		
		public static string Prideria_AccessReadOnly
		{
			get
			{
				return ResourceManager.GetString("Prideria_AccessReadOnly", resourceCulture);
			}
		}
		
		public static string Prideria_AccessReadWrite
		{
			get
			{
				return ResourceManager.GetString("Prideria_AccessReadWrite", resourceCulture);
			}
		}
		
		public static string Prideria_AccessViewOnly
		{
			get
			{
				return ResourceManager.GetString("Prideria_AccessViewOnly", resourceCulture);
			}
		}
		
		public static string FolderLink_chkNotifyMe
		{
			get
			{
				return ResourceManager.GetString("FolderLink_chkNotifyMe", resourceCulture);
			}
		}
		
		public static string FolderLink_gpbTitle
		{
			get
			{
				return ResourceManager.GetString("FolderLink_gpbTitle", resourceCulture);
			}
		}
		
		public static string FolderLink_lblFoldername
		{
			get
			{
				return ResourceManager.GetString("FolderLink_lblFoldername", resourceCulture);
			}
		}
		
		public static string FolderLink_lblTitle
		{
			get
			{
				return ResourceManager.GetString("FolderLink_lblTitle", resourceCulture);
			}
		}
		
		public static string FolderLink_Title
		{
			get
			{
				return ResourceManager.GetString("FolderLink_Title", resourceCulture);
			}
		}
		
		public static string FolderLink_txtDefaultMessage
		{
			get
			{
				return ResourceManager.GetString("FolderLink_txtDefaultMessage", resourceCulture);
			}
		}
		
		public static string FolderLink_chkAllowChanges
		{
			get
			{
				return ResourceManager.GetString("FolderLink_chkAllowChanges", resourceCulture);
			}
		}
		
		public static string FOL_PersonalNotAllowed
		{
			get
			{
				return ResourceManager.GetString("FOL_PersonalNotAllowed", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_chkShowGettingStarted
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_chkShowGettingStarted", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_chkShowWorkspaces
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_chkShowWorkspaces", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_lblIndustry
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_lblIndustry", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_lblIndustryOther
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_lblIndustryOther", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_lblSize
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_lblSize", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_lblUse
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_lblUse", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_lblWorklocation
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_lblWorklocation", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_Title
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_Title", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_txtExistingMessage
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_txtExistingMessage", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_txtInvitedMessage
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_txtInvitedMessage", resourceCulture);
			}
		}
		
		public static string FinishAddAccountWizard_txtNewMessage
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccountWizard_txtNewMessage", resourceCulture);
			}
		}
		
		public static string FinishAddAccoutWizard_Marketing_Size_1
		{
			get
			{
				// The whole key, including its digits and underscores, is the resource name. It is
				// matched as one string; nothing here parses the number part.
				return ResourceManager.GetString("FinishAddAccoutWizard_Marketing_Size_1", resourceCulture);
			}
		}
		
		public static string FinishAddAccoutWizard_Marketing_Size_2_5
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccoutWizard_Marketing_Size_2_5", resourceCulture);
			}
		}
		
		public static string FinishAddAccoutWizard_Marketing_Size_200Plus
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccoutWizard_Marketing_Size_200Plus", resourceCulture);
			}
		}
		
		public static string FinishAddAccoutWizard_Marketing_Size_21_200
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccoutWizard_Marketing_Size_21_200", resourceCulture);
			}
		}
		
		public static string FinishAddAccoutWizard_Marketing_Size_6_20
		{
			get
			{
				return ResourceManager.GetString("FinishAddAccoutWizard_Marketing_Size_6_20", resourceCulture);
			}
		}
		
		public static string frFR
		{
			get
			{
				// Reading this key does not change any culture. The text comes from whichever set
				// the current UI culture selected, the same as for the enUS, jaJP, svSE, nlBE and
				// arEG keys.
				return ResourceManager.GetString("frFR", resourceCulture);
			}
		}
		
		public static string jaJP
		{
			get
			{
				return ResourceManager.GetString("jaJP", resourceCulture);
			}
		}
		
		public static string svSE
		{
			get
			{
				return ResourceManager.GetString("svSE", resourceCulture);
			}
		}
		
		public static string GUISubscriberStatus_Admin
		{
			get
			{
				// Each subscriber status has its own key. Nothing here maps a status value to a
				// property, so the mapping lives with the caller.
				return ResourceManager.GetString("GUISubscriberStatus_Admin", resourceCulture);
			}
		}
		
		public static string GUISubscriberStatus_Guest
		{
			get
			{
				return ResourceManager.GetString("GUISubscriberStatus_Guest", resourceCulture);
			}
		}
		
		public static string GUISubscriberStatus_Owner
		{
			get
			{
				return ResourceManager.GetString("GUISubscriberStatus_Owner", resourceCulture);
			}
		}
		
		public static string GUISubscriberStatus_Pending
		{
			get
			{
				return ResourceManager.GetString("GUISubscriberStatus_Pending", resourceCulture);
			}
		}
		
		public static string Home
		{
			get
			{
				return ResourceManager.GetString("Home", resourceCulture);
			}
		}
		
		public static string IGN_InvalidPattern
		{
			get
			{
				// These IGN_* texts are fetched without any pattern data. Inserting the offending
				// pattern into the message, if the entry has a slot for it, is left to the reader.
				return ResourceManager.GetString("IGN_InvalidPattern", resourceCulture);
			}
		}
		
		public static string IGN_PatternExists
		{
			get
			{
				return ResourceManager.GetString("IGN_PatternExists", resourceCulture);
			}
		}
		
		public static string Ignores_BrowseDialogTitle
		{
			get
			{
				return ResourceManager.GetString("Ignores_BrowseDialogTitle", resourceCulture);
			}
		}
		
		public static string Ignores_gpbPermanentIgnores
		{
			get
			{
				return ResourceManager.GetString("Ignores_gpbPermanentIgnores", resourceCulture);
			}
		}
		
		public static string Ignores_gpbQuickIgnores
		{
			get
			{
				return ResourceManager.GetString("Ignores_gpbQuickIgnores", resourceCulture);
			}
		}
		
		public static string Ignores_gpbWorkspaceName
		{
			get
			{
				return ResourceManager.GetString("Ignores_gpbWorkspaceName", resourceCulture);
			}
		}
		
		public static string Ignores_hdrActive
		{
			get
			{
				return ResourceManager.GetString("Ignores_hdrActive", resourceCulture);
			}
		}
		
		public static string Ignores_hdrPattern
		{
			get
			{
				return ResourceManager.GetString("Ignores_hdrPattern", resourceCulture);
			}
		}
		
		public static string Ignores_Title
		{
			get
			{
				return ResourceManager.GetString("Ignores_Title", resourceCulture);
			}
		}
		
		public static string IN_AccessSettings
		{
			get
			{
				// The IN_* properties follow the common form. Each read checks the cache, may
				// rebuild, then returns the stored text or null.
				return ResourceManager.GetString("IN_AccessSettings", resourceCulture);
			}
		}
		
		public static string IN_AccountFound
		{
			get
			{
				return ResourceManager.GetString("IN_AccountFound", resourceCulture);
			}
		}
		
		public static string IN_ActivateWorkspacesAlreadyImported
		{
			get
			{
				return ResourceManager.GetString("IN_ActivateWorkspacesAlreadyImported", resourceCulture);
			}
		}

        public static string IN_ActivateSuspendedWorkspaces
        {
            get
            {
                return ResourceManager.GetString("IN_ActivateSuspendedWorkspaces", resourceCulture);
            }
        }
		
		public static string IN_ActivateWorkspacesNoAvailable
		{
			get
			{
				return ResourceManager.GetString("IN_ActivateWorkspacesNoAvailable", resourceCulture);
			}
		}
		
		public static string IN_ActivatingWorkspaces
		{
			get
			{
				return ResourceManager.GetString("IN_ActivatingWorkspaces", resourceCulture);
			}
		}
		
		public static string IN_AddNewAccountAndWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_AddNewAccountAndWorkspace", resourceCulture);
			}
		}
		
		public static string IN_AlreadyHasAccess
		{
			get
			{
				return ResourceManager.GetString("IN_AlreadyHasAccess", resourceCulture);
			}
		}
		
		public static string IN_CheckAclActivationAllowed
		{
			get
			{
				return ResourceManager.GetString("IN_CheckAclActivationAllowed", resourceCulture);
			}
		}
		
		public static string IN_CheckingForUpdates
		{
			get
			{
				return ResourceManager.GetString("IN_CheckingForUpdates", resourceCulture);
			}
		}
		
		public static string IN_ComputerDescription
		{
			get
			{
				return ResourceManager.GetString("IN_ComputerDescription", resourceCulture);
			}
		}
		
		public static string IN_ConfirmationMailSend
		{
			get
			{
				return ResourceManager.GetString("IN_ConfirmationMailSend", resourceCulture);
			}
		}
		
		public static string IN_CreateNewWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_CreateNewWorkspace", resourceCulture);
			}
		}
		
		public static string IN_CreatingWidget
		{
			get
			{
				return ResourceManager.GetString("IN_CreatingWidget", resourceCulture);
			}
		}
		
		public static string IN_DownloadingUpdate
		{
			get
			{
				return ResourceManager.GetString("IN_DownloadingUpdate", resourceCulture);
			}
		}
		
		public static string IN_DownloadingGettingStarted
		{
			get
			{
				return ResourceManager.GetString("IN_DownloadingGettingStarted", resourceCulture);
			}
		}
		
		public static string IN_EmailInvalid
		{
			get
			{
				return ResourceManager.GetString("IN_EmailInvalid", resourceCulture);
			}
		}
		
		public static string IN_FileHistory
		{
			get
			{
				return ResourceManager.GetString("IN_FileHistory", resourceCulture);
			}
		}
		
		public static string IN_ImportingExistingAccount
		{
			get
			{
				return ResourceManager.GetString("IN_ImportingExistingAccount", resourceCulture);
			}
		}
		
		public static string IN_ImportingWorkspaces
		{
			get
			{
				return ResourceManager.GetString("IN_ImportingWorkspaces", resourceCulture);
			}
		}
		
		public static string IN_InvalidSearchString
		{
			get
			{
				return ResourceManager.GetString("IN_InvalidSearchString", resourceCulture);
			}
		}

        public static string IN_SearchStringTooShort
        {
            get
            {
                return ResourceManager.GetString("IN_SearchStringTooShort", resourceCulture);
            }
        }
		
		public static string IN_InvitationEmailSend
		{
			get
			{
				return ResourceManager.GetString("IN_InvitationEmailSend", resourceCulture);
			}
		}
		
		public static string IN_InvitationSuccess
		{
			get
			{
				return ResourceManager.GetString("IN_InvitationSuccess", resourceCulture);
			}
		}
		
		public static string IN_InvitingGuest
		{
			get
			{
				return ResourceManager.GetString("IN_InvitingGuest", resourceCulture);
			}
		}
		
		public static string IN_LookingForExistingAccount
		{
			get
			{
				return ResourceManager.GetString("IN_LookingForExistingAccount", resourceCulture);
			}
		}
		
		public static string IN_LoggingOn
		{
			get
			{
				return ResourceManager.GetString("IN_LoggingOn", resourceCulture);
			}
		}
		
		public static string IN_NoDriveLettersAvailable
		{
			get
			{
				return ResourceManager.GetString("IN_NoDriveLettersAvailable", resourceCulture);
			}
		}
		
		public static string IN_NoEmailSupplied
		{
			get
			{
				return ResourceManager.GetString("IN_NoEmailSupplied", resourceCulture);
			}
		}
		
		public static string IN_NoUpdatesAvailable
		{
			get
			{
				return ResourceManager.GetString("IN_NoUpdatesAvailable", resourceCulture);
			}
		}
		
		public static string IN_NoUsersSelected
		{
			get
			{
				return ResourceManager.GetString("IN_NoUsersSelected", resourceCulture);
			}
		}
		
		public static string CreateDirectory_SelectVault
		{
			get
			{
				return ResourceManager.GetString("CreateDirectory_SelectVault", resourceCulture);
			}
		}
		
		public static string CreateDirectory_syncExistingVault
		{
			get
			{
				return ResourceManager.GetString("CreateDirectory_syncExistingVault", resourceCulture);
			}
		}
		
		public static string CreateDirectory_createNewVault
		{
			get
			{
				return ResourceManager.GetString("CreateDirectory_createNewVault", resourceCulture);
			}
		}
		
		public static string IN_Path
		{
			get
			{
				// Like the other IN_* entries, this one is fetched fresh on every read and not
				// stored in a field. A culture switch between two reads can make them return
				// different languages.
				return ResourceManager.GetString("IN_Path", resourceCulture);
			}
		}
		
		public static string IN_ProxyLoggingOn
		{
			get
			{
				return ResourceManager.GetString("IN_ProxyLoggingOn", resourceCulture);
			}
		}
		
		public static string IN_ReInviteFailed
		{
			get
			{
				return ResourceManager.GetString("IN_ReInviteFailed", resourceCulture);
			}
		}
		
		public static string IN_RemoveAccount
		{
			get
			{
				return ResourceManager.GetString("IN_RemoveAccount", resourceCulture);
			}
		}
		
		public static string IN_RemoveGuestAccess
		{
			get
			{
				return ResourceManager.GetString("IN_RemoveGuestAccess", resourceCulture);
			}
		}
		
		public static string IN_RemoveWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_RemoveWorkspace", resourceCulture);
			}
		}
		
		public static string IN_RenameWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_RenameWorkspace", resourceCulture);
			}
		}
		
		public static string IN_SuspendWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_SuspendWorkspace", resourceCulture);
			}
		}
		
		public static string IN_ResendingConfirmationMail
		{
			get
			{
				return ResourceManager.GetString("IN_ResendingConfirmationMail", resourceCulture);
			}
		}
		
		public static string IN_ResendingInvitationEmail
		{
			get
			{
				return ResourceManager.GetString("IN_ResendingInvitationEmail", resourceCulture);
			}
		}
		
		public static string IN_Searching
		{
			get
			{
				return ResourceManager.GetString("IN_Searching", resourceCulture);
			}
		}

        public static string IN_SendingPrideRia
        {
            get
            {
                // The key carries PrideRia in the middle of its name. It is matched exactly as
                // written, with the same case-sensitive rule as the Prideria_* keys.
                return ResourceManager.GetString("IN_SendingPrideRia", resourceCulture);
            }
        }

        public static string IN_SendingMarketingQuestions
        {
            get
            {
                return ResourceManager.GetString("IN_SendingMarketingQuestions", resourceCulture);
            }
        }
		
		public static string IN_UpdateWorkspaceProperties
		{
			get
			{
				return ResourceManager.GetString("IN_UpdateWorkspaceProperties", resourceCulture);
			}
		}
		
		public static string IN_UpgradingWorkspace
		{
			get
			{
				return ResourceManager.GetString("IN_UpgradingWorkspace", resourceCulture);
			}
		}
		
		public static string IN_LockItem
		{
			get
			{
				return ResourceManager.GetString("IN_LockItem", resourceCulture);
			}
		}
		
		public static string IN_UnlockItem
		{
			get
			{
				return ResourceManager.GetString("IN_UnlockItem", resourceCulture);
			}
		}
		
		public static string Invalid_Credentials
		{
			get
			{
				return ResourceManager.GetString("Invalid_Credentials", resourceCulture);
			}
		}
		
		public static string Industry_Accounting
		{
			get
			{
				return ResourceManager.GetString("Industry_Accounting", resourceCulture);
			}
		}
		
		public static string Industry_Construction
		{
			get
			{
				return ResourceManager.GetString("Industry_Construction", resourceCulture);
			}
		}
		
		public static string Industry_Education
		{
			get
			{
				return ResourceManager.GetString("Industry_Education", resourceCulture);
			}
		}
		
		public static string Industry_Energy
		{
			get
			{
				return ResourceManager.GetString("Industry_Energy", resourceCulture);
			}
		}
		
		public static string Industry_Engineering
		{
			get
			{
				return ResourceManager.GetString("Industry_Engineering", resourceCulture);
			}
		}
		
		public static string Industry_Entertainment
		{
			get
			{
				return ResourceManager.GetString("Industry_Entertainment", resourceCulture);
			}
		}
		
		public static string Industry_FinalcialServices
		{
			get
			{
				return ResourceManager.GetString("Industry_FinalcialServices", resourceCulture);
			}
		}
		
		public static string Industry_GraphicDesign
		{
			get
			{
				return ResourceManager.GetString("Industry_GraphicDesign", resourceCulture);
			}
		}
		
		public static string Industry_HealthCare
		{
			get
			{
				return ResourceManager.GetString("Industry_HealthCare", resourceCulture);
			}
		}
		
		public static string Industry_HR
		{
			get
			{
				return ResourceManager.GetString("Industry_HR", resourceCulture);
			}
		}
		
		public static string Industry_Insurance
		{
			get
			{
				return ResourceManager.GetString("Industry_Insurance", resourceCulture);
			}
		}
		
		public static string Industry_ITConsulting
		{
			get
			{
				return ResourceManager.GetString("Industry_ITConsulting", resourceCulture);
			}
		}
		
		public static string Industry_Law
		{
			get
			{
				return ResourceManager.GetString("Industry_Law", resourceCulture);
			}
		}
		
		public static string Industry_ManagementConsulting
		{
			get
			{
				return ResourceManager.GetString("Industry_ManagementConsulting", resourceCulture);
			}
		}
		
		public static string Industry_MarketingPR
		{
			get
			{
				return ResourceManager.GetString("Industry_MarketingPR", resourceCulture);
			}
		}
		
		public static string Industry_NonProfit
		{
			get
			{
				return ResourceManager.GetString("Industry_NonProfit", resourceCulture);
			}
		}
		
		public static string Industry_Publishing
		{
			get
			{
				return ResourceManager.GetString("Industry_Publishing", resourceCulture);
			}
		}
		
		public static string Industry_RealEstate
		{
			get
			{
				return ResourceManager.GetString("Industry_RealEstate", resourceCulture);
			}
		}
		
		public static string Industry_Recruiting
		{
			get
			{
				return ResourceManager.GetString("Industry_Recruiting", resourceCulture);
			}
		}
		
		public static string Industry_Telecom
		{
			get
			{
				return ResourceManager.GetString("Industry_Telecom", resourceCulture);
			}
		}
		
		public static string Industry_Transcription
		{
			get
			{
				return ResourceManager.GetString("Industry_Transcription", resourceCulture);
			}
		}
		
		public static string Industry_Translation
		{
			get
			{
				return ResourceManager.GetString("Industry_Translation", resourceCulture);
			}
		}
		
		public static string InSync
		{
			get
			{
				// This is the same key the ResourceManager getter probes. The probe only requires
				// that the lookup does not throw, so this property can still return null if a
				// suffixed set exists but lacks the entry.
				return ResourceManager.GetString("InSync", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_gpbInviteFolderTitle
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_gpbInviteFolderTitle", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_gpbInviteTitle
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_gpbInviteTitle", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_lblFileserverLabel
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_lblFileserverLabel", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_lblMessage
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_lblMessage", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_lblSeperate
		{
			get
			{
				// The key keeps its exact spelling, so any resource file adding a translation must
				// use the same name for the lookup to find it.
				return ResourceManager.GetString("InviteNewGuest_lblSeperate", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_Title
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_Title", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txtDefaultMessage
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txtDefaultMessage", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txtFolderMessage
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txtFolderMessage", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_lblSettings
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_lblSettings", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbReadOnly
		{
			get
			{
				// InviteNewGuest_txb* and AccessSettings_txb* keys with similar suffixes are
				// separate entries. Updating one set of texts leaves the other unchanged.
				return ResourceManager.GetString("InviteNewGuest_txbReadOnly", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbEmail2Folder
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbEmail2Folder", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbAllowInvite
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbAllowInvite", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbAllowFolderLink
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbAllowFolderLink", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbAllowWidget
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbAllowWidget", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbAllowTransferOwner
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbAllowTransferOwner", resourceCulture);
			}
		}
		
		public static string InviteNewGuest_txbAllowChangeSettings
		{
			get
			{
				return ResourceManager.GetString("InviteNewGuest_txbAllowChangeSettings", resourceCulture);
			}
		}
		
		public static string LargeBusiness
		{
			get
			{
				return ResourceManager.GetString("LargeBusiness", resourceCulture);
			}
		}
		
		public static string lblWorkspace
		{
			get
			{
				return ResourceManager.GetString("lblWorkspace", resourceCulture);
			}
		}
		
		public static string LogCode_Invalid_Credentials
		{
			get
			{
				// LogCode_Invalid_Credentials and Invalid_Credentials are two keys read by two
				// properties. They can hold different texts in each set.
				return ResourceManager.GetString("LogCode_Invalid_Credentials", resourceCulture);
			}
		}
		
		public static string Logon_btnClose
		{
			get
			{
				return ResourceManager.GetString("Logon_btnClose", resourceCulture);
			}
		}
		
		public static string Logon_btnForgotPassword
		{
			get
			{
				return ResourceManager.GetString("Logon_btnForgotPassword", resourceCulture);
			}
		}
		
		public static string Logon_btnLogoff
		{
			get
			{
				return ResourceManager.GetString("Logon_btnLogoff", resourceCulture);
			}
		}
		
		public static string Logon_btnLogon
		{
			get
			{
				return ResourceManager.GetString("Logon_btnLogon", resourceCulture);
			}
		}
		
		public static string Logon_lnkAddAccount
		{
			get
			{
				return ResourceManager.GetString("Logon_lnkAddAccount", resourceCulture);
			}
		}
		
		public static string Logon_chkRememberPassword
		{
			get
			{
				return ResourceManager.GetString("Logon_chkRememberPassword", resourceCulture);
			}
		}
		
		public static string Logon_lblAccount
		{
			get
			{
				return ResourceManager.GetString("Logon_lblAccount", resourceCulture);
			}
		}
		
		public static string Logon_lblPassword
		{
			get
			{
				return ResourceManager.GetString("Logon_lblPassword", resourceCulture);
			}
		}
		
		public static string Logon_PreFilledEnterPasswd
		{
			get
			{
				// Prefilled texts are returned in full, unlike Logon_PreFilledEnterTwoFactorCode,
				// which trims a character from another key's value.
				return ResourceManager.GetString("Logon_PreFilledEnterPasswd", resourceCulture);
			}
		}

        /// <summary>
        /// Each read builds a new string with Remove. For example, a six-character label gives a
        /// five-character result. The getter lookup happens once, inside the wizard label property.
        /// </summary>
        public static string Logon_PreFilledEnterTwoFactorCode
        {
            get
            {
                // This reads the wizard label property, so it uses the same culture and the same
                // fallback as every other property.
                string resString = AddAccountWizard_lblEnterTwoFactorCode;
                // This drops the last character of the wizard label to reuse it as a placeholder.
                // For example, "Code:" becomes "Code". An empty label throws
                // ArgumentOutOfRangeException, because Remove gets -1. A null label, from a
                // missing key, throws NullReferenceException.
                return resString.Remove(resString.Length - 1);
            }
        }
		
		public static string Logon_PreFilledEnterAccount
		{
			get
			{
				return ResourceManager.GetString("Logon_PreFilledEnterAccount", resourceCulture);
			}
		}
		
		public static string Logon_Title
		{
			get
			{
				return ResourceManager.GetString("Logon_Title", resourceCulture);
			}
		}
		
		public static string Logon_txbLogon
		{
			get
			{
				return ResourceManager.GetString("Logon_txbLogon", resourceCulture);
			}
		}
		
		public static string Logon_txbLogonLogoff
		{
			get
			{
				return ResourceManager.GetString("Logon_txbLogonLogoff", resourceCulture);
			}
		}
		
		public static string LookingForChanges
		{
			get
			{
				return ResourceManager.GetString("LookingForChanges", resourceCulture);
			}
		}
		
		public static string LR_ChangeDataLocationFailed
		{
			get
			{
				return ResourceManager.GetString("LR_ChangeDataLocationFailed", resourceCulture);
			}
		}
		
		public static string NC_ProxyError
		{
			get
			{
				// NC_ProxyError and NC_ProxyInvalidCredentials are independent entries, each
				// returning null where the selected set lacks it.
				return ResourceManager.GetString("NC_ProxyError", resourceCulture);
			}
		}
		
		public static string NC_ProxyInvalidCredentials
		{
			get
			{
				return ResourceManager.GetString("NC_ProxyInvalidCredentials", resourceCulture);
			}
		}
		
		public static string nlBE
		{
			get
			{
				return ResourceManager.GetString("nlBE", resourceCulture);
			}
		}
		
		public static string NoAccess
		{
			get
			{
				return ResourceManager.GetString("NoAccess", resourceCulture);
			}
		}
		
		public static string NoConnection
		{
			get
			{
				return ResourceManager.GetString("NoConnection", resourceCulture);
			}
		}
		
		public static string NoneBusinessUser
		{
			get
			{
				return ResourceManager.GetString("NoneBusinessUser", resourceCulture);
			}
		}
		
		public static string NotApplicable
		{
			get
			{
				return ResourceManager.GetString("NotApplicable", resourceCulture);
			}
		}
		
		public static string Notifier_ActionRequiredText
		{
			get
			{
				// Notifier_ActionRequiredText and Notifier_UserActionRequiredText are separate
				// entries, as are the ActionRequired and UserActionRequired keys read elsewhere in
				// this class.
				return ResourceManager.GetString("Notifier_ActionRequiredText", resourceCulture);
			}
		}
		
		public static string Notifier_UserActionRequiredText
		{
			get
			{
				return ResourceManager.GetString("Notifier_UserActionRequiredText", resourceCulture);
			}
		}
		
		public static string Notifier_LocalDiskSpaceWarningText
		{
			get
			{
				return ResourceManager.GetString("Notifier_LocalDiskSpaceWarningText", resourceCulture);
			}
		}
		
		public static string Notifier_VirusDetectedText
		{
			get
			{
				return ResourceManager.GetString("Notifier_VirusDetectedText", resourceCulture);
			}
		}
		
		public static string Notifier_DeletedWorkspace
		{
			get
			{
				return ResourceManager.GetString("Notifier_DeletedWorkspace", resourceCulture);
			}
		}
		
		public static string Notifier_DiskQuotaExeeded
		{
			get
			{
				// The key is matched exactly as written. A translation entry under a differently
				// spelled name would not be found, and the result would be null.
				return ResourceManager.GetString("Notifier_DiskQuotaExeeded", resourceCulture);
			}
		}
		
		public static string Notifier_DuplicateFileNames
		{
			get
			{
				return ResourceManager.GetString("Notifier_DuplicateFileNames", resourceCulture);
			}
		}
		
		public static string Notifier_ErrorCreatingDirectoryText
		{
			get
			{
				return ResourceManager.GetString("Notifier_ErrorCreatingDirectoryText", resourceCulture);
			}
		}
		
		public static string Notifier_LocalFileNameTooLong
		{
			get
			{
				return ResourceManager.GetString("Notifier_LocalFileNameTooLong", resourceCulture);
			}
		}
		
		public static string Notifier_InvalidCredentialsText
		{
			get
			{
				return ResourceManager.GetString("Notifier_InvalidCredentialsText", resourceCulture);
			}
		}
		
		public static string Notifier_MountFailed
		{
			get
			{
				return ResourceManager.GetString("Notifier_MountFailed", resourceCulture);
			}
		}
		
		public static string Notifier_NewWorkspace
		{
			get
			{
				return ResourceManager.GetString("Notifier_NewWorkspace", resourceCulture);
			}
		}
		
		public static string Notifier_RemoteFileNameTooLongText
		{
			get
			{
				return ResourceManager.GetString("Notifier_RemoteFileNameTooLongText", resourceCulture);
			}
		}
		
		public static string Notifier_ActivateMessageQueueText
		{
			get
			{
				return ResourceManager.GetString("Notifier_ActivateMessageQueueText", resourceCulture);
			}
		}
		
		public static string Notifier_Title
		{
			get
			{
				return ResourceManager.GetString("Notifier_Title", resourceCulture);
			}
		}
		
		public static string NotInSync
		{
			get
			{
				return ResourceManager.GetString("NotInSync", resourceCulture);
			}
		}
		
		public static string NotPaid
		{
			get
			{
				return ResourceManager.GetString("NotPaid", resourceCulture);
			}
		}
		
		public static string LowLocalDiskSpace
		{
			get
			{
				return ResourceManager.GetString("LowLocalDiskSpace", resourceCulture);
			}
		}
		
		public static string Office
		{
			get
			{
				return ResourceManager.GetString("Office", resourceCulture);
			}
		}
		
		public static string PersonalFileserver
		{
			get
			{
				return ResourceManager.GetString("PersonalFileserver", resourceCulture);
			}
		}
		
		public static string Pipe
		{
			get
			{
				// This key is named only 'Pipe'. It is distinct from Pipe_ServerUnreachable, and
				// the lookup does not combine the two names in any way.
				return ResourceManager.GetString("Pipe", resourceCulture);
			}
		}
		
		public static string Pipe_ServerUnreachable
		{
			get
			{
				// API_ServerUnreachable reads this same key. Editing this entry in any set changes
				// the text both properties return.
				return ResourceManager.GetString("Pipe_ServerUnreachable", resourceCulture);
			}
		}
		
		public static string ProxyLogon_lblDescription
		{
			get
			{
				return ResourceManager.GetString("ProxyLogon_lblDescription", resourceCulture);
			}
		}
		
		public static string ProxyLogon_lblPassword
		{
			get
			{
				return ResourceManager.GetString("ProxyLogon_lblPassword", resourceCulture);
			}
		}
		
		public static string ProxyLogon_lblUsername
		{
			get
			{
				return ResourceManager.GetString("ProxyLogon_lblUsername", resourceCulture);
			}
		}
		
		public static string ProxyLogon_Title
		{
			get
			{
				return ResourceManager.GetString("ProxyLogon_Title", resourceCulture);
			}
		}
		
		public static string ProxySettings_DefaultPort
		{
			get
			{
				// The value comes back as text like every entry. Turning it into a port number is
				// left to the reader, and a missing entry gives null rather than a default.
				return ResourceManager.GetString("ProxySettings_DefaultPort", resourceCulture);
			}
		}
		
		public static string ProxySettings_DefaultUrl
		{
			get
			{
				// Like the port entry, this is stored text per language set. Each set can carry
				// its own value, and the set is chosen by the thread's UI culture.
				return ResourceManager.GetString("ProxySettings_DefaultUrl", resourceCulture);
			}
		}
		
		public static string ProxySettings_cbbType_HTTP
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_cbbType_HTTP", resourceCulture);
			}
		}
		
		public static string ProxySettings_cbbType_SOCKS4
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_cbbType_SOCKS4", resourceCulture);
			}
		}
		
		public static string ProxySettings_cbbType_SOCKS5
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_cbbType_SOCKS5", resourceCulture);
			}
		}
		
		public static string ProxySettings_cbCredentials
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_cbCredentials", resourceCulture);
			}
		}
		
		public static string ProxySettings_gpbProxySettings
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_gpbProxySettings", resourceCulture);
			}
		}
		
		public static string ProxySettings_lblPassword
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_lblPassword", resourceCulture);
			}
		}
		
		public static string ProxySettings_lblServer
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_lblServer", resourceCulture);
			}
		}
		
		public static string ProxySettings_lblServerPort
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_lblServerPort", resourceCulture);
			}
		}
		
		public static string ProxySettings_lblType
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_lblType", resourceCulture);
			}
		}
		
		public static string ProxySettings_lblUsername
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_lblUsername", resourceCulture);
			}
		}
		
		public static string ProxySettings_rbSettings_AutoDetect
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_rbSettings_AutoDetect", resourceCulture);
			}
		}
		
		public static string ProxySettings_rbSettings_Manual
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_rbSettings_Manual", resourceCulture);
			}
		}
		
		public static string ProxySettings_rbSettings_NoProxy
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_rbSettings_NoProxy", resourceCulture);
			}
		}
		
		public static string ProxySettings_Title
		{
			get
			{
				return ResourceManager.GetString("ProxySettings_Title", resourceCulture);
			}
		}
		
		public static string RB_RebootFailed
		{
			get
			{
				// RB_RebootFailed and the RebootRequired_* keys are separate. Nothing here decides
				// which one a given situation uses.
				return ResourceManager.GetString("RB_RebootFailed", resourceCulture);
			}
		}
		
		public static string RebootRequired_btnQuit
		{
			get
			{
				return ResourceManager.GetString("RebootRequired_btnQuit", resourceCulture);
			}
		}
		
		public static string RebootRequired_btnReboot
		{
			get
			{
				return ResourceManager.GetString("RebootRequired_btnReboot", resourceCulture);
			}
		}
		
		public static string RebootRequired_Text
		{
			get
			{
				return ResourceManager.GetString("RebootRequired_Text", resourceCulture);
			}
		}
		
		public static string RebootRequired_Title
		{
			get
			{
				return ResourceManager.GetString("RebootRequired_Title", resourceCulture);
			}
		}
		
		public static string ReinvitePendingGuests_btnReinvite
		{
			get
			{
				return ResourceManager.GetString("ReinvitePendingGuests_btnReinvite", resourceCulture);
			}
		}
		
		public static string ReinvitePendingGuests_gpbTitle
		{
			get
			{
				return ResourceManager.GetString("ReinvitePendingGuests_gpbTitle", resourceCulture);
			}
		}
		
		public static string ReinvitePendingGuests_Message
		{
			get
			{
				return ResourceManager.GetString("ReinvitePendingGuests_Message", resourceCulture);
			}
		}
		
		public static string ReinvitePendingGuests_Title
		{
			get
			{
				return ResourceManager.GetString("ReinvitePendingGuests_Title", resourceCulture);
			}
		}
		
		public static string ReinvitePendingGuests_txtDefaultMessage
		{
			get
			{
				return ResourceManager.GetString("ReinvitePendingGuests_txtDefaultMessage", resourceCulture);
			}
		}
		
		public static string RemoveAccount_gpbTitle
		{
			get
			{
				return ResourceManager.GetString("RemoveAccount_gpbTitle", resourceCulture);
			}
		}
		
		public static string RemoveAccount_lblAboutToRemove
		{
			get
			{
				return ResourceManager.GetString("RemoveAccount_lblAboutToRemove", resourceCulture);
			}
		}
		
		public static string RemoveAccount_lblNote
		{
			get
			{
				return ResourceManager.GetString("RemoveAccount_lblNote", resourceCulture);
			}
		}
		
		public static string RemoveAccount_Title
		{
			get
			{
				return ResourceManager.GetString("RemoveAccount_Title", resourceCulture);
			}
		}
		
		public static string RemoveGuests_btnRemove
		{
			get
			{
				return ResourceManager.GetString("RemoveGuests_btnRemove", resourceCulture);
			}
		}
		
		public static string RemoveGuests_Fileserver
		{
			get
			{
				return ResourceManager.GetString("RemoveGuests_Fileserver", resourceCulture);
			}
		}
		
		public static string RemoveGuests_lblCheckBoxListTitle
		{
			get
			{
				return ResourceManager.GetString("RemoveGuests_lblCheckBoxListTitle", resourceCulture);
			}
		}
		
		public static string RemoveGuests_Text
		{
			get
			{
				return ResourceManager.GetString("RemoveGuests_Text", resourceCulture);
			}
		}
		
		public static string RemoveGuests_Title
		{
			get
			{
				return ResourceManager.GetString("RemoveGuests_Title", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_Account
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_Account", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_btnRemoveWorkspace
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_btnRemoveWorkspace", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_lblFileserverLabel
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_lblFileserverLabel", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_lblTitle
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_lblTitle", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_Note
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_Note", resourceCulture);
			}
		}
		
		public static string RemoveWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("RemoveWorkspace_Title", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_Account
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_Account", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_btnSuspendWorkspace
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_btnSuspendWorkspace", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_lblFileserverLabel
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_lblFileserverLabel", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_lblTitle
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_lblTitle", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_Title", resourceCulture);
			}
		}
		
		public static string SuspendWorkspace_lblDescription
		{
			get
			{
				return ResourceManager.GetString("SuspendWorkspace_lblDescription", resourceCulture);
			}
		}
		
		public static string RequestPassword_Password
		{
			get
			{
				return ResourceManager.GetString("RequestPassword_Password", resourceCulture);
			}
		}
		
		public static string RequestPassword_Text
		{
			get
			{
				return ResourceManager.GetString("RequestPassword_Text", resourceCulture);
			}
		}
		
		public static string RequestPassword_Title
		{
			get
			{
				return ResourceManager.GetString("RequestPassword_Title", resourceCulture);
			}
		}
		
		public static string Road
		{
			get
			{
				// Road, Office, SmallOfficeAndHome and the business-size keys are plain entries.
				// Nothing here orders or groups them, so any list built from them takes its order
				// from the caller.
				return ResourceManager.GetString("Road", resourceCulture);
			}
		}
		
		public static string SmallBusiness
		{
			get
			{
				return ResourceManager.GetString("SmallBusiness", resourceCulture);
			}
		}
		
		public static string SmallOfficeAndHome
		{
			get
			{
				return ResourceManager.GetString("SmallOfficeAndHome", resourceCulture);
			}
		}
		
		public static string StatusIcon_Exit
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_Exit", resourceCulture);
			}
		}
		
		public static string StatusIcon_MAC_ToolTip
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_MAC_ToolTip", resourceCulture);
			}
		}
		
		public static string StatusIcon_Manange
		{
			get
			{
				// The key keeps its exact spelling. Renaming it in code without renaming the entry
				// in every set would make this property return null.
				return ResourceManager.GetString("StatusIcon_Manange", resourceCulture);
			}
		}
		
		public static string StatusIcon_mnuLogOnLogOff
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_mnuLogOnLogOff", resourceCulture);
			}
		}
		
		public static string StatusIcon_mnuPreferences
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_mnuPreferences", resourceCulture);
			}
		}
		
		public static string StatusIcon_mnuSyncAll
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_mnuSyncAll", resourceCulture);
			}
		}
		
		public static string StatusIcon_OpenDashboard
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_OpenDashboard", resourceCulture);
			}
		}
		
		public static string StatusIcon_QuickIgnores
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_QuickIgnores", resourceCulture);
			}
		}
		
		public static string StatusIcon_Quit
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_Quit", resourceCulture);
			}
		}
		
		public static string StatusIcon_ToolTip
		{
			get
			{
				return ResourceManager.GetString("StatusIcon_ToolTip", resourceCulture);
			}
		}
		
		public static string Syncing
		{
			get
			{
				return ResourceManager.GetString("Syncing", resourceCulture);
			}
		}
		
		public static string TeamFileserver
		{
			get
			{
				return ResourceManager.GetString("TeamFileserver", resourceCulture);
			}
		}
		
		public static string TG_FailedToUpdateName
		{
			get
			{
				return ResourceManager.GetString("TG_FailedToUpdateName", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_Description
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_Description", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_Explination
		{
			get
			{
				// Like AccountExpired_Explination, this key must match its resource entry exactly.
				// The two entries are unrelated apart from the shared suffix.
				return ResourceManager.GetString("TheftGuardSettings_Explination", resourceCulture);
			}
		}

		public static string TheftGuardSettings_lblID
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_lblID", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_lnkMoreInfo
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_lnkMoreInfo", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_TheftGuardID
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_TheftGuardID", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_Title
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_Title", resourceCulture);
			}
		}
		
		public static string TheftGuardSettings_UpdatingOnServer
		{
			get
			{
				return ResourceManager.GetString("TheftGuardSettings_UpdatingOnServer", resourceCulture);
			}
		}
		
		public static string UnableToSync
		{
			get
			{
				return ResourceManager.GetString("UnableToSync", resourceCulture);
			}
		}
		
		public static string UP_OutdatedClient
		{
			get
			{
				// The UP_* texts are looked up with no version data. Any version shown alongside
				// them is joined in by the reader.
				return ResourceManager.GetString("UP_OutdatedClient", resourceCulture);
			}
		}
		
		public static string UP_UpgradeFailed
		{
			get
			{
				return ResourceManager.GetString("UP_UpgradeFailed", resourceCulture);
			}
		}
		
		public static string UP_UpgradeMigration
		{
			get
			{
				return ResourceManager.GetString("UP_UpgradeMigration", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_btnCancel
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_btnCancel", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_btnContinue
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_btnContinue", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_btnDownload
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_btnDownload", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_btnExit
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_btnExit", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_btnWhatsNew
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_btnWhatsNew", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_gbxUpdateAvailable
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_gbxUpdateAvailable", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_lblDaysRemaining
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_lblDaysRemaining", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_lblUpdateAvailable
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_lblUpdateAvailable", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_lblWhyInstall
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_lblWhyInstall", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_lblDeadline
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_lblDeadline", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_lblWhyUpdate
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_lblWhyUpdate", resourceCulture);
			}
		}
		
		public static string UpdateAvailable_Title
		{
			get
			{
				return ResourceManager.GetString("UpdateAvailable_Title", resourceCulture);
			}
		}
		
		public static string Updater
		{
			get
			{
				return ResourceManager.GetString("Updater", resourceCulture);
			}
		}
		
		public static string Upgrade
		{
			get
			{
				return ResourceManager.GetString("Upgrade", resourceCulture);
			}
		}
		
		public static string Upgrade_NotAllowed
		{
			get
			{
				return ResourceManager.GetString("Upgrade_NotAllowed", resourceCulture);
			}
		}
		
		public static string UpgradeRequired
		{
			get
			{
				return ResourceManager.GetString("UpgradeRequired", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_btnCancel
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_btnCancel", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_btnLearnMore
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_btnLearnMore", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_btnUpgrade
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_btnUpgrade", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_gbxUpgradeWorkspace
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_gbxUpgradeWorkspace", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_lblUpgradeWorkspace
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_lblUpgradeWorkspace", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_lblUpgradeWorkspace1
		{
			get
			{
				// UpgradeWorkspace_lblUpgradeWorkspace, ...1 and ...2 are three separate entries.
				// Nothing here joins them, so their order on screen is set by the reader.
				return ResourceManager.GetString("UpgradeWorkspace_lblUpgradeWorkspace1", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_lblUpgradeWorkspace2
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_lblUpgradeWorkspace2", resourceCulture);
			}
		}
		
		public static string UpgradeWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("UpgradeWorkspace_Title", resourceCulture);
			}
		}
		
		public static string UserActionRequired
		{
			get
			{
				return ResourceManager.GetString("UserActionRequired", resourceCulture);
			}
		}
		
		public static string UserDisconnected
		{
			get
			{
				return ResourceManager.GetString("UserDisconnected", resourceCulture);
			}
		}
		
		public static string VE_EmailAddressBlackListed
		{
			get
			{
				// Each VE_* property returns the stored validation text only. The validation
				// itself and the choice of which text to show take place outside this class.
				return ResourceManager.GetString("VE_EmailAddressBlackListed", resourceCulture);
			}
		}
		
		public static string VE_FirstLastNameAndPhoneRequired
		{
			get
			{
				return ResourceManager.GetString("VE_FirstLastNameAndPhoneRequired", resourceCulture);
			}
		}
		
		public static string VE_FirstLastNameRequired
		{
			get
			{
				return ResourceManager.GetString("VE_FirstLastNameRequired", resourceCulture);
			}
		}
		
		public static string VE_InvalidComputerDescription
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidComputerDescription", resourceCulture);
			}
		}
		
		public static string VE_InvalidDriveLetter
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidDriveLetter", resourceCulture);
			}
		}
		
		public static string VE_InvalidEmailAddress
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidEmailAddress", resourceCulture);
			}
		}
		
		public static string VE_InvalidExpiryDays
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidExpiryDays", resourceCulture);
			}
		}
		
		public static string VE_InvalidNumberOfDownloads
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidNumberOfDownloads", resourceCulture);
			}
		}
		
		public static string VE_InvalidPassword
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidPassword", resourceCulture);
			}
		}
		
		public static string VE_InvalidPhoneNumber
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidPhoneNumber", resourceCulture);
			}
		}
		
		public static string VE_InvalidPostalCode
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidPostalCode", resourceCulture);
			}
		}
		
		public static string VE_InvalidWorkspaceLabel
		{
			get
			{
				return ResourceManager.GetString("VE_InvalidWorkspaceLabel", resourceCulture);
			}
		}
		
		public static string VE_NoCreateFileserverSelected
		{
			get
			{
				return ResourceManager.GetString("VE_NoCreateFileserverSelected", resourceCulture);
			}
		}
		
		public static string VE_NoEmailAddressSelected
		{
			get
			{
				return ResourceManager.GetString("VE_NoEmailAddressSelected", resourceCulture);
			}
		}
		
		public static string VE_PasswordsNotEqual
		{
			get
			{
				return ResourceManager.GetString("VE_PasswordsNotEqual", resourceCulture);
			}
		}
		
		public static string VE_WorkspaceAlreadyType
		{
			get
			{
				return ResourceManager.GetString("VE_WorkspaceAlreadyType", resourceCulture);
			}
		}
		
		public static string VE_WorkspaceLabelBlackListed
		{
			get
			{
				return ResourceManager.GetString("VE_WorkspaceLabelBlackListed", resourceCulture);
			}
		}
		
		public static string VE_WorkspaceLabelExists
		{
			get
			{
				return ResourceManager.GetString("VE_WorkspaceLabelExists", resourceCulture);
			}
		}
		
		public static string VE_UnicodeVaultName
		{
			get
			{
				return ResourceManager.GetString("VE_UnicodeVaultName", resourceCulture);
			}
		}
		
		public static string WorkspaceLabelToolTip
		{
			get
			{
				return ResourceManager.GetString("WorkspaceLabelToolTip", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_btnChangeDataLocation
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_btnChangeDataLocation", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_chkAutoConnect
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_chkAutoConnect", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_gpbDriveInfo
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_gpbDriveInfo", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_gpbServerInfo
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_gpbServerInfo", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_gpbWorkspaceName
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_gpbWorkspaceName", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblDataLocation
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblDataLocation", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblDriveLetter
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblDriveLetter", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblHostNameDesc
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblHostNameDesc", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblMinutes
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblMinutes", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblPortDesc
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblPortDesc", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblRemotePathDesc
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblRemotePathDesc", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblSecondsDelay
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblSecondsDelay", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblSynchronizeEvery
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblSynchronizeEvery", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblSyncOnFileChange
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblSyncOnFileChange", resourceCulture);
			}
		}
		
		public static string WorkspaceProperties_lblUsernameDesc
		{
			get
			{
				return ResourceManager.GetString("WorkspaceProperties_lblUsernameDesc", resourceCulture);
			}
		}

        public static string WorkspaceProperties_Title
        {
            get
            {
                // The getter path is the same as for the other WorkspaceProperties_* keys. If the
                // current culture's set lacks the title, the result is null here, not the default
                // text.
                return ResourceManager.GetString("WorkspaceProperties_Title", resourceCulture);
            }
        }

        public static string WorkspaceProperties_gpbSynchronization
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_gpbSynchronization", resourceCulture);
            }
        }

        public static string WorkspaceProperties_btnSynchronize
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_btnSynchronize", resourceCulture);
            }
        }

        public static string WorkspaceProperties_lblSynchronize
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_lblSynchronize", resourceCulture);
            }
        }

        public static string WorkspaceProperties_lblNewMaxVaultSize
        {
            get
            {
                // Any size figure shown with this label is supplied by the reader. The entry holds
                // only the label text.
                return ResourceManager.GetString("WorkspaceProperties_lblNewMaxVaultSize", resourceCulture);
            }
        }

        public static string WorkspaceProperties_btnResize
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_btnResize", resourceCulture);
            }
        }

        public static string WorkspaceProperties_btnCompact
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_btnCompact", resourceCulture);
            }
        }

		public static string WorkspaceSubscribers_hdrEmail
		{
			get
			{
				return ResourceManager.GetString("WorkspaceSubscribers_hdrEmail", resourceCulture);
			}
		}
		
		public static string WorkspaceSubscribers_hdrName
		{
			get
			{
				return ResourceManager.GetString("WorkspaceSubscribers_hdrName", resourceCulture);
			}
		}
		
		public static string WorkspaceSubscribers_hdrStatus
		{
			get
			{
				return ResourceManager.GetString("WorkspaceSubscribers_hdrStatus", resourceCulture);
			}
		}
		
		public static string WorkspaceSubscribers_Title
		{
			get
			{
				return ResourceManager.GetString("WorkspaceSubscribers_Title", resourceCulture);
			}
		}
		
		public static string WS_AccessSettingsUpdateFailed
		{
			get
			{
				return ResourceManager.GetString("WS_AccessSettingsUpdateFailed", resourceCulture);
			}
		}
		
		public static string WS_AccessSettingsUpdateFailedNotOwner
		{
			get
			{
				return ResourceManager.GetString("WS_AccessSettingsUpdateFailedNotOwner", resourceCulture);
			}
		}
		
		public static string WS_ActivationFailed
		{
			get
			{
				return ResourceManager.GetString("WS_ActivationFailed", resourceCulture);
			}
		}
		
		public static string WS_ChangeTypeFailed
		{
			get
			{
				return ResourceManager.GetString("WS_ChangeTypeFailed", resourceCulture);
			}
		}
		
		public static string WS_CreateNewWorkspaceFailed
		{
			get
			{
				return ResourceManager.GetString("WS_CreateNewWorkspaceFailed", resourceCulture);
			}
		}
		
		public static string WS_EmailToFolderFailed
		{
			get
			{
				return ResourceManager.GetString("WS_EmailToFolderFailed", resourceCulture);
			}
		}
		
		public static string WS_EmailToFolderUpdateFailedNotOwner
		{
			get
			{
				return ResourceManager.GetString("WS_EmailToFolderUpdateFailedNotOwner", resourceCulture);
			}
		}
		
		public static string WS_NotFound
		{
			get
			{
				return ResourceManager.GetString("WS_NotFound", resourceCulture);
			}
		}
		
		public static string WS_NotPaidGuest
		{
			get
			{
				return ResourceManager.GetString("WS_NotPaidGuest", resourceCulture);
			}
		}
		
		public static string WS_NotPaidOwner
		{
			get
			{
				return ResourceManager.GetString("WS_NotPaidOwner", resourceCulture);
			}
		}
		
		public static string WS_ReinviteFailedNotOwner
		{
			get
			{
				return ResourceManager.GetString("WS_ReinviteFailedNotOwner", resourceCulture);
			}
		}
		
		public static string WS_RemovedOnServer
		{
			get
			{
				return ResourceManager.GetString("WS_RemovedOnServer", resourceCulture);
			}
		}
		
		public static string WS_RemoveGuestFailedNotOwner
		{
			get
			{
				return ResourceManager.GetString("WS_RemoveGuestFailedNotOwner", resourceCulture);
			}
		}
		
		public static string WS_DataBaseNotEmptyOnImport
		{
			get
			{
				return ResourceManager.GetString("WS_DataBaseNotEmptyOnImport", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_Calculating
		{
			get
			{
				// Each byte-size label is a separate entry. Nothing here converts byte counts;
				// these properties only supply the words and unit names.
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_Calculating", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_Unknown
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_Unknown", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_Bytes
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_Bytes", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_TB
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_TB", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_MB
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_MB", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_KB
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_KB", resourceCulture);
			}
		}
		
		public static string ByteToHumanReadableFormatConverter_GB
		{
			get
			{
				return ResourceManager.GetString("ByteToHumanReadableFormatConverter_GB", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblRenameNote
		{
			get
			{
				// The SyncProblemHandler_* keys are looked up one per property. A form showing
				// several of them triggers one cache check per read.
				return ResourceManager.GetString("SyncProblemHandler_lblRenameNote", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblRenameLocalNote
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblRenameLocalNote", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblDescription
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblDescription", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblAction
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblAction", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblWhatHappened
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblWhatHappened", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lnkMoreInformation
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lnkMoreInformation", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lnkOpenFileLocation
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lnkOpenFileLocation", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lnkMoreInformation_Unknown
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lnkMoreInformation_Unknown", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_btnSolve
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_btnSolve", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_colAction
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_colAction", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_colIssue
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_colIssue", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_colName
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_colName", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_txbExplanation
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_txbExplanation", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_Item_Tooltip
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_Item_Tooltip", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblLocal
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblLocal", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblSize
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblSize", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblFileserver
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblFileserver", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblDate
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblDate", resourceCulture);
			}
		}
		
		public static string SyncProblemHandler_lblRemote
		{
			get
			{
				return ResourceManager.GetString("SyncProblemHandler_lblRemote", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_ChangedFile
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_ChangedFile", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_Unknown
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_Unknown", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_ChangedDirectory
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_ChangedDirectory", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_Deleted
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_Deleted", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_NewFile
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_NewFile", resourceCulture);
			}
		}
		
		public static string GUIFileEvent_Props
		{
			get
			{
				return ResourceManager.GetString("GUIFileEvent_Props", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_TempIgnore
		{
			get
			{
				// Each solution type has a short entry and a separate _Description entry. Editing
				// one leaves the other unchanged in every set.
				return ResourceManager.GetString("GUISyncProblemSolutionType_TempIgnore", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_Skip
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_Skip", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_Rename
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_Rename", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_RenameLocal
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_RenameLocal", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_OverwriteLocal
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_OverwriteLocal", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_DeleteLocal
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_DeleteLocal", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_DeleteRemote
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_DeleteRemote", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_OverwriteRemote
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_OverwriteRemote", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_TempIgnore_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_TempIgnore_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_Skip_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_Skip_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_Rename_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_Rename_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_RenameLocal_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_RenameLocal_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_OverwriteLocal_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_OverwriteLocal_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_OverwriteRemote_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_OverwriteRemote_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_DeleteLocal_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_DeleteLocal_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemSolutionType_DeleteRemote_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemSolutionType_DeleteRemote_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_CaseSensitivity
		{
			get
			{
				// The problem types also come as short name and _Description pairs. Either can be
				// absent from a set independently and then returns null on its own.
				return ResourceManager.GetString("GUISyncProblemType_CaseSensitivity", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_RemotePermissionDenied
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_RemotePermissionDenied", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_RemotePermissionDenied_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_RemotePermissionDenied_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Conflict
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Conflict", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_InvalidCharacters
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_InvalidCharacters", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_PathTooLong
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_PathTooLong", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Unknown
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Unknown", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_LocalPermissionDenied
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_LocalPermissionDenied", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Locked
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Locked", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_QuotaExceeded
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_QuotaExceeded", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_CaseSensitivity_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_CaseSensitivity_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Conflict_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Conflict_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_InvalidCharacters_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_InvalidCharacters_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_PathTooLong_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_PathTooLong_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Unknown_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Unknown_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_LocalPermissionDenied_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_LocalPermissionDenied_Description", resourceCulture);
			}
		}
		
		public static string GUISyncProblemType_Locked_Description
		{
			get
			{
				return ResourceManager.GetString("GUISyncProblemType_Locked_Description", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_gpbChooseLabel
		{
			get
			{
				// RenameWorkspace_* keys are separate from the CreateWorkspace_* keys with
				// matching suffixes, such as gpbChooseLabel and PrefilledLblFileserver.
				return ResourceManager.GetString("RenameWorkspace_gpbChooseLabel", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_lblFileserverName
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_lblFileserverName", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_PrefilledLblFileserver
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_PrefilledLblFileserver", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_Title
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_Title", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_Note
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_Note", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_btnRenameWorkspace
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_btnRenameWorkspace", resourceCulture);
			}
		}
		
		public static string RenameWorkspace_lblOldFileserverLabel
		{
			get
			{
				return ResourceManager.GetString("RenameWorkspace_lblOldFileserverLabel", resourceCulture);
			}
		}
		
		public static string SignUp_Title
		{
			get
			{
				return ResourceManager.GetString("SignUp_Title", resourceCulture);
			}
		}
		
		public static string btnSelectAll
		{
			get
			{
				// The select-all and deselect-all texts are separate keys. Both are read each time
				// they are needed, through the same cache check.
				return ResourceManager.GetString("btnSelectAll", resourceCulture);
			}
		}
		
		public static string btnDe_SelectAll
		{
			get
			{
				return ResourceManager.GetString("btnDe_SelectAll", resourceCulture);
			}
		}
		
		public static string btnTryAgain
		{
			get
			{
				return ResourceManager.GetString("btnTryAgain", resourceCulture);
			}
		}
		
		public static string SizeAvailable
		{
			get
			{
				return ResourceManager.GetString("SizeAvailable", resourceCulture);
			}
		}
		
		public static string SizeLeft
		{
			get
			{
				return ResourceManager.GetString("SizeLeft", resourceCulture);
			}
		}
		
		public static string btnBack
		{
			get
			{
				return ResourceManager.GetString("btnBack", resourceCulture);
			}
		}
		
		public static string btnSkip
		{
			get
			{
				return ResourceManager.GetString("btnSkip", resourceCulture);
			}
		}

        public static string TermsOfService
        {
            get
            {
                return ResourceManager.GetString("TermsOfService", resourceCulture);
            }
        }

        /// <summary>
        /// The property is named Here but the key starts with SignUp_. Searching the resource files
        /// for 'Here' will not find the entry this property reads.
        /// </summary>
        public static string Here
        {
            get
            {
                // The property name and the key differ: this reads "SignUp_Here".
                return ResourceManager.GetString("SignUp_Here", resourceCulture);
            }
        }

        public static string API_ServerUnreachable
        {
            get
            {
                // This shares the "Pipe_ServerUnreachable" key with Pipe_ServerUnreachable, so
                // both show the same text.
                return ResourceManager.GetString("Pipe_ServerUnreachable", resourceCulture);
            }
        }
        
        public static string GetLink_btnCopyToClipboard
        {
            get
            {
                return ResourceManager.GetString("GetLink_btnCopyToClipboard", resourceCulture);
            }
        }
               
        public static string GetLink_lblTitle
        {
            get
            {
                return ResourceManager.GetString("GetLink_lblTitle", resourceCulture);
            }
        }
        
        public static string GetLink_lblName
        {
            
            get
            {
                return ResourceManager.GetString("GetLink_lblName", resourceCulture);
            }
        }
        
        
        public static string GetLink_Title
        {
            get
            {
                return ResourceManager.GetString("GetLink_Title", resourceCulture);
            }
        }

        public static string IN_SendingGetLink
        {
            get
            {
                return ResourceManager.GetString("GetLink_Title", resourceCulture);
            }
        }

        public static string Opening
        {
            get
            {
                return ResourceManager.GetString("Opening", resourceCulture);
            }
        }

        public static string OpenFailed
        {
            get
            {
                return ResourceManager.GetString("OpenFailed", resourceCulture);
            }
        }
        public static string QuotaExceeded
        {
            get
            {
                return ResourceManager.GetString("QuotaExceeded", resourceCulture);
            }
        }
        
        public static string SetHostname_ConnectingToServer
        {
            get
            {
                // The SetHostname_* texts are read like the others. Placeholder and tooltip
                // entries return null where the selected set lacks them, which a text box may show
                // as empty.
                return ResourceManager.GetString("SetHostname_ConnectingToServer", resourceCulture);
            }

        }
        
        
        public static string SetHostname_HostnamePlaceholder
        {
            get
            {
                return ResourceManager.GetString("SetHostname_HostnamePlaceholder", resourceCulture);
            }
        }
        
        public static string SetHostname_Title
        {
            get
            {
                return ResourceManager.GetString("SetHostname_Title", resourceCulture);
            }
        }
        
        public static string SetHostname_HostnameTooltip
        {
            get
            {
                return ResourceManager.GetString("SetHostname_HostnameTooltip", resourceCulture);
            }
        }

        public static string SetHostname_Info
        {
            get
            {
                return ResourceManager.GetString("SetHostname_Info", resourceCulture);
            }
        }

        public static string SetHostname_HostnameLabel
        {
            get
            {
                return ResourceManager.GetString("SetHostname_HostnameLabel", resourceCulture);
            }
        }
        
        public static string TourFirstPageNumber
        {
            get
            {
                // The page number texts are stored strings, not integers. Each language set can
                // write them in its own form.
                return ResourceManager.GetString("TourFirstPageNumber", resourceCulture);
            }
        }
        
        public static string TourSecondPageNumber
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageNumber", resourceCulture);
            }
        }
        
        public static string TourThirdPageNumber
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageNumber", resourceCulture);
            }
        }
        
        public static string TourFirstPageTitle
        {
            get
            {
                return ResourceManager.GetString("TourFirstPageTitle", resourceCulture);
            }
        }

        public static string TourFirstPageMessage
        {
            get
            {
                return ResourceManager.GetString("TourFirstPageMessage", resourceCulture);
            }
        }
        
        public static string TourFirstPageMessageExplorer
        {
            get
            {
                // TourFirstPageMessage, TourFirstPageMessageExplorer and
                // TourFirstPageMessageFinder are three entries. Nothing here picks one by
                // platform; the reader chooses which property to use.
                return ResourceManager.GetString("TourFirstPageMessageExplorer", resourceCulture);
            }
        }
        
        public static string TourFirstPageMessageFinder
        {
            get
            {
                return ResourceManager.GetString("TourFirstPageMessageFinder", resourceCulture);
            }
        }
        
        public static string Tour_DontShowAgain
        {
            get
            {
                return ResourceManager.GetString("Tour_DontShowAgain", resourceCulture);
            }
        }

        public static string TourSecondPageTitle
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageTitle", resourceCulture);
            }
        }
        
        public static string TourSecondPageMessage
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageMessage", resourceCulture);
            }
        }
        
        public static string TourThirdPageTitle
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageTitle", resourceCulture);
            }
        }
        
        public static string TourThirdPageMessage
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageMessage", resourceCulture);
            }
        }

        public static string LaunchPageTitle
        {
            get
            {
                return ResourceManager.GetString("LaunchPageTitle", resourceCulture);
            }
        }
        
        public static string LaunchPageMessage
        {
            get
            {
                return ResourceManager.GetString("LaunchPageMessage", resourceCulture);
            }
        }
        
        public static string btnLaunch
        {
            get
            {
                return ResourceManager.GetString("btnLaunch", resourceCulture);
            }
        }
        public static string TourSecondPageColumnOne
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageColumnOne", resourceCulture);
            }
        }
        
        public static string TourSecondPageColumnTwo
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageColumnTwo", resourceCulture);
            }
        }
        
        public static string TourSecondPageColumnThree
        {
            get
            {
                return ResourceManager.GetString("TourSecondPageColumnThree", resourceCulture);
            }
        }
        
        public static string TourThirdPageColumnLeftTitle
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageColumnLeftTitle", resourceCulture);
            }
        }
        
        public static string TourThirdPageColumnLeftBottom
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageColumnLeftBottom", resourceCulture);
            }
        }
        
        public static string TourThirdPageColumnRightTitle
        {
            get
            {
                return ResourceManager.GetString("TourThirdPageColumnRightTitle", resourceCulture);
            }
        }

        public static string TourFirstPageCloudText
        {
            get
            {
                return ResourceManager.GetString("TourFirstPageCloudText", resourceCulture);
            }
        }

        public static string InviteUserSetUp_Title
        {
            get
            {
                return ResourceManager.GetString("InviteUserSetUp_Title", resourceCulture);
            }
        }

        public static string InviteUserSetUp_Message
        {
            get
            {
                return ResourceManager.GetString("InviteUserSetUp_Message", resourceCulture);
            }
        }

        public static string InviteUser_Title
        {
            get
            {
                return ResourceManager.GetString("InviteUser_Title", resourceCulture);
            }
        }

        public static string InviteUser_Message
        {
            get
            {
                return ResourceManager.GetString("InviteUser_Message", resourceCulture);
            }
        }

        public static string InviteUser_AddRemoveMessage
        {
            get
            {
                return ResourceManager.GetString("InviteUser_AddRemoveMessage", resourceCulture);
            }
        }
        public static string VE_NoneAdminAccount
        {
            get
            {
                return ResourceManager.GetString("VE_NoneAdminAccount", resourceCulture);
            }
        }
        public static string CheckForUpdates_Title
        {
            get
            {
                return ResourceManager.GetString("CheckForUpdates_Title", resourceCulture);
            }
        }
        public static string ServicesNotLoggedInAlert
        {
            get
            {
                return ResourceManager.GetString("ServicesNotLoggedInAlert", resourceCulture);
            }
        }
        public static string ServicesOnNonFileServer
        {
            get
            {
                return ResourceManager.GetString("ServicesOnNonFileServer", resourceCulture);
            }
        }
        public static string ServicesInviteOnFile
        {
            get
            {
                return ResourceManager.GetString("ServicesInviteOnFile", resourceCulture);
            }
        }
        public static string InstallingInstruction
        {
            get
            {
                return ResourceManager.GetString("InstallingInstruction", resourceCulture);
            }
        }
        public static string UninstallingInstruction
        {
            get
            {
                return ResourceManager.GetString("UninstallingInstruction", resourceCulture);
            }
        }

        public static string LancherWindowName
        {
            get
            {
                // The key is matched as written, letter for letter, so it must stay in step with
                // the entry name in each resource set.
                return ResourceManager.GetString("LancherWindowName", resourceCulture);
            }
        }

        public static string LauncherInfoText
        {
            get
            {
                return ResourceManager.GetString("LauncherInfoText", resourceCulture);
            }
        }

        public static string Locking_IsFolder
        {
            get
            {
                return ResourceManager.GetString("Locking_IsFolder", resourceCulture);
            }
        }

        public static string Locking_IsFile
        {
            get
            {
                return ResourceManager.GetString("Locking_IsFile", resourceCulture);
            }
        }

        public static string Locking_LockTilte
        {
            get
            {
                // Like the other Locking_* keys, this one is used exactly as spelled. Correcting
                // it here alone would make the lookup return null.
                return ResourceManager.GetString("Locking_LockTilte", resourceCulture);
            }
        }

        public static string Locking_UnlockTitle
        {
            get
            {
                return ResourceManager.GetString("Locking_UnlockTitle", resourceCulture);
            }
        }

        public static string Locking_ActionLock
        {
            get
            {
                return ResourceManager.GetString("Locking_ActionLock", resourceCulture);
            }
        }

        public static string Locking_ActionUnlock
        {
            get
            {
                return ResourceManager.GetString("Locking_ActionUnlock", resourceCulture);
            }
        }
        public static string Locking_Name
        {
            get
            {
                return ResourceManager.GetString("Locking_Name", resourceCulture);
            }
        }
        public static string Locking_Path
        {
            get
            {
                return ResourceManager.GetString("Locking_Path", resourceCulture);
            }
        }
        public static string Locking_Duration
        {
            get
            {
                return ResourceManager.GetString("Locking_Duration", resourceCulture);
            }
        }
        public static string Locking_BtnLock
        {
            get
            {
                return ResourceManager.GetString("Locking_BtnLock", resourceCulture);
            }
        }
        public static string Locking_BtnUnlock
        {
            get
            {
                return ResourceManager.GetString("Locking_BtnUnlock", resourceCulture);
            }
        }
        public static string Locking_LockedBy
        {
            get
            {
                return ResourceManager.GetString("Locking_LockedBy", resourceCulture);
            }
        }
        public static string Locking_LockedExp
        {
            get
            {
                return ResourceManager.GetString("Locking_LockedExp", resourceCulture);
            }
        }
        public static string Locking_LockedOn
        {
            get
            {
                return ResourceManager.GetString("Locking_LockedOn", resourceCulture);
            }
        }
        public static string Locking_Info_Link
        {
            get
            {
                return ResourceManager.GetString("Locking_Info_Link", resourceCulture);
            }
        }
        public static string Vault_ResetIndex
        {
            get
            {
                // Same form as the others: the getter's cache check, then a lookup that yields the
                // stored text or null.
                return ResourceManager.GetString("Vault_ResetIndex", resourceCulture);
            }
        }

        public static string IN_Hours
        {
            get
            {
                // IN_Hours and IN_Minutes are separate from the ETA_Hour and ETA_Minute entries.
                // Each family is maintained on its own.
                return ResourceManager.GetString("IN_Hours", resourceCulture);
            }
        }
        public static string IN_Minutes
        {
            get
            {
                return ResourceManager.GetString("IN_Minutes", resourceCulture);
            }
        }
        public static string WorkspaceProperties_PU_Dir_Not_Empty_Header
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_PU_Dir_Not_Empty_Header", resourceCulture);
            }
        }
        public static string WorkspaceProperties_PU_Dir_Not_Empty_Text
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_PU_Dir_Not_Empty_Text", resourceCulture);
            }
        }
        public static string WorkspaceProperties_PU_Invalid_Dir
        {
            get
            {
                return ResourceManager.GetString("WorkspaceProperties_PU_Invalid_Dir", resourceCulture);
            }
        }
        public static string Import_As_Synchronized_Folder_Warning
        {
            get
            {
                return ResourceManager.GetString("Import_As_Synchronized_Folder_Warning", resourceCulture);
            }
        }

        public static string SET_HOST_Select_Country
        {
            get
            {
                // Country texts come from the set chosen by the UI culture. Nothing here lists or
                // sorts countries; it returns one stored string.
                return ResourceManager.GetString("SET_HOST_Select_Country", resourceCulture);
            }
        }

        public static string SET_HOST_Select_Country_Info
        {
            get
            {
                return ResourceManager.GetString("SET_HOST_Select_Country_Info", resourceCulture);
            }
        }

        // Keys 068 (ShellTask) and 097 (DownloadGettingStarted) read; same form as the others.
        public static string ServicesWidgetOnFile
        {
            get
            {
                // Fetched with the shared culture each time. A missing entry in the selected set
                // returns null here, because only getString falls back per key.
                return ResourceManager.GetString("ServicesWidgetOnFile", resourceCulture);
            }
        }

        public static string DownloadGettingStarted_lblDownloadGettingStartedOffline
        {
            get
            {
                // The offline variant is its own key. It is not derived from any other entry, so
                // it must be present in each set that should show it.
                return ResourceManager.GetString("DownloadGettingStarted_lblDownloadGettingStartedOffline", resourceCulture);
            }
        }

        // Keys 015 (GetWidgetController, WidgetHTMLController) reads; same form as the others.
        public static string Widget_lblTitle
        {
            get
            {
                // Reads go through the same cache check as every other property, so the result
                // depends on the calling thread's UI culture at that moment.
                return ResourceManager.GetString("Widget_lblTitle", resourceCulture);
            }
        }

        public static string WidgetHTML_Text
        {
            get
            {
                // WidgetHTML_Text and WidgetHTML_HTML are two separate entries read by two
                // properties. Neither is derived from or escaped against the other here.
                return ResourceManager.GetString("WidgetHTML_Text", resourceCulture);
            }
        }

        public static string WidgetHTML_HTML
        {
            get
            {
                // The value is returned exactly as stored, with no encoding or escaping applied
                // here. Any markup in the entry reaches the caller unchanged.
                return ResourceManager.GetString("WidgetHTML_HTML", resourceCulture);
            }
        }
	}
}
