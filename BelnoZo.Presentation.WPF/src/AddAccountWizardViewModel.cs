/*
 * Holds the editable state of an account form: email address, first and last name, password
 * entries, username, two-factor code, several flags, an account status and a validation status.
 * Every settable property follows one pattern: the setter stores the value in its backing field,
 * then calls onPropertyChanged from the ViewModel base with the property's own name as a string.
 * The class itself does no checking or comparison, so AccountStatus and ValidationStatus change
 * only when a caller assigns them.
 */
using BelnoZo.Presentation.Interfaces;
using System;

namespace BelnoZo.Presentation.WPF
{
    public class AddAccountWizardViewModel : ViewModel
    {
        /// <summary>
        /// These start at Default and Undefined, so a new instance reports those states until a
        /// caller assigns others.
        /// </summary>
        private GUIAccountStatus _objAccountStatus = GUIAccountStatus.Default;
        private GUIValidationStatus _objValidationStatus = GUIValidationStatus.Undefined;

        /// <summary>
        /// Most text fields start as String.Empty. _strTwoFactorCode and _strUsername below start
        /// as null, so code that reads Username or TwoFactorCode before they are set must handle
        /// null.
        /// </summary>
        private String _strEmailAddress = String.Empty;
        private String _strConfirmPassword = String.Empty;
        private string _strCreatePassword = string.Empty;

        private String _strPassword = String.Empty;
        private String _strFirstName = String.Empty;
        private String _strLastName = String.Empty;
        private String _strTwoFactorCode;
        /// <summary>
        /// Resending the confirmation mail is allowed from the start, and only an assignment to
        /// AllowResendConfirmationMail turns it off.
        /// </summary>
        private bool _blnAllowResendConfirmationMail = true;
        private string _strUsername;
        private bool _bIsSamlUsernameVisible;
        private bool _usesTwoFactorAuth;

        public String EmailAddress
        {
            get
            {
                return this._strEmailAddress;
            }

            set
            {
                _strEmailAddress = value;
                // The string must match the property name exactly, or the name passed to
                // onPropertyChanged no longer matches the property. Every setter makes this call
                // even when the new value equals the old one.
                onPropertyChanged("EmailAddress");
            }
        }

        /// <summary>
        /// Fixed at 22 and has no setter, so the value never changes and no change call is made for
        /// it.
        /// </summary>
        public Int32 TextBoxHeight
        {
            get
            {
                return 22;
            }
        }

        public String FirstName
        {
            get
            {
                return _strFirstName;
            }

            set
            {
                _strFirstName = value;
                onPropertyChanged("FirstName");
            }
        }

        public String LastName
        {
            get
            {
                return _strLastName;
            }

            set
            {
                _strLastName = value;
                onPropertyChanged("LastName");
            }
        }

        public String ConfirmPassword
        {
            get
            {
                return _strConfirmPassword;
            }

            set
            {
                _strConfirmPassword = value;
                onPropertyChanged("ConfirmPassword");
            }
        }

        public String CreatePassword
        {
            get
            {
                return _strCreatePassword;
            }

            set
            {
                _strCreatePassword = value;
                onPropertyChanged("CreatePassword");
            }
        }

        public String Username
        {
            get
            {
                return _strUsername;
            }

            set
            {
                _strUsername = value;
                onPropertyChanged("Username");
            }
        }

        /// <summary>
        /// The property name is spelled Visable, unlike its backing field. The literal in the
        /// setter uses the same spelling, so anything that refers to the property by name must use
        /// it too.
        /// </summary>
        public Boolean IsSamlUsernameVisable
        {
            get
            {
                return _bIsSamlUsernameVisible;
            }

            set
            {
                _bIsSamlUsernameVisible = value;
                onPropertyChanged("IsSamlUsernameVisable");
            }
        }

        public String Password
        {
            get
            {
                return _strPassword;
            }

            set
            {
                _strPassword = value;
                onPropertyChanged("Password");
            }
        }

        public Boolean AllowResendConfirmationMail
        {
            get
            {
                return _blnAllowResendConfirmationMail;
            }

            set
            {
                _blnAllowResendConfirmationMail = value;
                onPropertyChanged("AllowResendConfirmationMail");
            }
        }

        public String TwoFactorCode
        {
            get
            {
                return _strTwoFactorCode;
            }

            set
            {
                _strTwoFactorCode = value;
                onPropertyChanged("TwoFactorCode");
            }
        }

        public Boolean UsesTwoFactorAuth
        {
            get
            {
                return _usesTwoFactorAuth;
            }

            set
            {
                _usesTwoFactorAuth = value;
                onPropertyChanged("UsesTwoFactorAuth");
            }
        }

        /// <summary>
        /// Holds whatever GUIAccountStatus a caller assigns, because nothing in this class changes
        /// it.
        /// </summary>
        public GUIAccountStatus AccountStatus
        {
            set
            {
                _objAccountStatus = value;
                onPropertyChanged("AccountStatus");
            }

            get
            {
                return _objAccountStatus;
            }
        }

        /// <summary>
        /// ValidationStatus leaves Undefined only through an outside assignment.
        /// </summary>
        public GUIValidationStatus ValidationStatus
        {
            set
            {
                _objValidationStatus = value;
                onPropertyChanged("ValidationStatus");
            }

            get
            {
                return _objValidationStatus;
            }
        }
    }

}
