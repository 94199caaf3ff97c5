/*
 * Implements IClipboard by passing text directly to the Windows Forms clipboard.
 */
using Utilities.Interfaces;
namespace Utilities.Windows
{
    class Clipboard : IClipboard
    {
        #region IClipboard Members

        public void SetText(string pValue)
        {
            System.Windows.Forms.Clipboard.SetText(pValue);
        }

        #endregion
    }
}
