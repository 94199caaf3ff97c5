/*
 * Runs one PasswordView prompt per GetPassword call and keeps the entered password and the Options
 * choice for the caller to read afterwards.
 */
namespace Dornevio.OfficeAddin.WPFPresentation
{
    public class PasswordController
    {
        public string Password { get; private set; }
        public bool IsOptionsClicked { get; set; }
        /// <summary>
        /// Returns true only when OK was pressed. A false result with IsOptionsClicked set means
        /// the Options button ended the prompt rather than Cancel.
        /// </summary>
        public bool GetPassword()
        {
            PasswordView view = new PasswordView();
            bool result = view.GetPassword();
            Password = view.Password;
            IsOptionsClicked = view.IsOptionsClicked;
            return result;
        }
    }
}
