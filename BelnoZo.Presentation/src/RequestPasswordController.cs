/*
 * Asks for an account's password to reopen a workspace, and checks it by opening the account's
 * stored client certificate. initialise shows the workspace label and account email straight away.
 * OK decodes the base64 certificate and opens it with a derived password. If the certificate
 * opens, the password and certificate go onto the account, the ACLs are activated with the
 * workspace key, the preferred mount path is applied when one is given, and the workspace is
 * opened. If it does not open, the form stays up with an error message.
 */
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System;
using System.Security.Cryptography.X509Certificates;
using Utilities;

namespace BelnoZo.Presentation
{
    public class RequestPasswordController : BaseController<IRequestPassword, RequestPasswordFormInfo>
    {
        public RequestPasswordController( IRequestPassword pGuiInterface )
            : base( pGuiInterface ) { }


        public RequestPasswordController( IRequestPassword pGuiInterface, RequestPasswordFormInfo pFormInfo )
            : base( pGuiInterface, pFormInfo ) { }

        protected override void initialise( )
        {
            _GuiInterface.cancelClicked += new ClickEventHandler( btnCancel_Click );
            _GuiInterface.okClicked += new ClickEventHandler( btnOK_Click );
            _GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
            _GuiInterface.load += new LoadEventHandler( _GuiInterface_load );

            // These values are set while wiring events rather than in the load handler, which does
            // nothing.
            _GuiInterface.SetWorkspace( MyFormInfo.Workspace.Label );
            _GuiInterface.SetAccount( MyFormInfo.Account.Email );
        }

        private void _GuiInterface_load( )
        {
        }

        private void _GuiInterface_closed( IForm sender )
        {
            _GuiInterface.cancelClicked -= new ClickEventHandler( btnCancel_Click );
            _GuiInterface.okClicked -= new ClickEventHandler( btnOK_Click );
            _GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
        }

        private void btnCancel_Click( )
        {
            _GuiInterface.Close( );
        }

        private void btnOK_Click( )
        {
            _GuiInterface.SetMessage( GUIMessageCode.LogginOn, GUIKnightRiderType.Centre );
            string password = _GuiInterface.GetPassword( );

            // Open the client certificate to verify the password
            X509Certificate2 certificate = null;
            try
            {
                // The certificate password is chosen by auth method. For OpenId accounts it comes
                // from Account.createSecureHash, with the flag true only for SAML; the typed
                // password is not used for it but is still stored on the account below. For other
                // accounts it is Crypter.ShortMD5 of the typed password.
                certificate = new X509Certificate2(
                        Convert.FromBase64String( MyFormInfo.Account.ClientCertificate ),
                        MyFormInfo.Account.AuthMethod == Accounts.AuthMethod.OpenId ? Account.createSecureHash( MyFormInfo.Account, MyFormInfo.Account.AuthMethod == Accounts.AuthMethod.OpenId && MyFormInfo.Account.SamlType == Accounts.SamlType.Saml ) : Crypter.ShortMD5( password ) );
            }
            catch( System.Security.Cryptography.CryptographicException )
            {
                //Incorrect password, certificate = null
                //We don't want to log this to save expensing IT departments having to review spurious logs produced by the client
            }
            catch( Exception ex )
            {
                // Other failures, such as a ClientCertificate that is not valid base64
                // (Convert.FromBase64String throws FormatException), are reported and also leave
                // certificate null.
                Singleton<ErrorReportManager>.Instance.Report( LogCode.AddAccountStoreClientCertificateException, "Exception occurred while trying to open the Client certificate during AddAccountWizard!", ex );
            }

            // Both catch paths leave certificate null, so a wrong password and an unreadable
            // certificate end in the same message.
            if( certificate != null )
            {
                MyFormInfo.Account.Password = password;
                MyFormInfo.Account.Certificate = certificate;

                Acl objAcl = AclFactory.getByAccountAndWorkspace( MyFormInfo.Account, MyFormInfo.Workspace );
                // The ACL's WorkspaceKey is the key used to activate the ACLs for this workspace.
                AclTask.getInstance( ).ActivateAcls( MyFormInfo.Workspace, objAcl.WorkspaceKey );

                #region Set the given mountpoint
                try
                {
                    // A null or empty preferred path skips the update, and an unchanged path
                    // avoids a write. Any exception in this block is swallowed, so opening the
                    // workspace still goes ahead.
                    if( !string.IsNullOrEmpty( MyFormInfo.PreferredMountPath ) )
                    {
                        LocalReplica objLocal = LocalReplicaFactory.getByWorkspace( MyFormInfo.Workspace );
                        if( objLocal.PreferredPath != MyFormInfo.PreferredMountPath )
                        {
                            objLocal.PreferredPath = MyFormInfo.PreferredMountPath;
                            LocalReplicaFactory.Update( objLocal );
                        }
                    }
                }
                catch( Exception ) { }
                #endregion

                WorkspaceTask.getInstance( ).Open( MyFormInfo.Workspace, false );

                _GuiInterface.ClearMessage( );
                _GuiInterface.Close( );
            }
            else
            {
                // The form stays open, so the user can type the password again.
                _GuiInterface.SetMessage( LogCode.LoginOnFailedNoCertificateFound, GUIKnightRiderType.Off );
            }
        }

    }
}
