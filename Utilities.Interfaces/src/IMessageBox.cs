namespace Utilities.Interfaces
{

    /// <summary>
    /// Listed in order of growing choice; implicit values follow declaration order, so keep new
    /// members at the end.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
    }

    /// <summary>
    /// Three overloads add a title and then buttons; none returns the button the user pressed, so
    /// callers cannot branch on the answer.
    /// </summary>
    public interface IMessageBox
    {

        /// <summary>
        /// Show the default application messagebox. With the supplied text.
        /// </summary>
        /// <param name="pText">Message for window</param>
        void show(string pText);


        /// <summary>
        /// Show the default application messagebox. With standard title and message.
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pTitle"></param>
        void show(string pText, string pTitle);
        

        /// <summary>
        /// Show messagebox window with text, title and buttons supplied.
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pTitle"></param>
        /// <param name="pButtons"></param>
        void show(string pText, string pTitle, MessageBoxButtons pButtons);
    }
}
