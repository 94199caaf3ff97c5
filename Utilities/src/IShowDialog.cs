using System.Windows.Forms;

namespace Utilities {
    /// <summary>
    ///     Used by FormFramework framework to support modal showing of forms.
    /// </summary>
    public interface IShowDialog {
        /// <summary>
        ///     Modally shows a UI element and returns a result.
        /// </summary>
        /// <returns>The result of the user interaction with the UI element.</returns>
        DialogResult ShowDialog();
    }
}
