using System;

namespace Utilities.Interfaces
{
    /// <summary>
    /// Interface class of handling the clip board.
    /// </summary>
    public interface IClipboard
    {

        /// <summary>
        /// Set the Operating Systems clip board to the given value. 
        /// </summary>
        /// <param name="pValue"></param>
        void SetText(String pValue);

    }
}
