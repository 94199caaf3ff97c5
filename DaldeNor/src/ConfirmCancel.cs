/*
 * Wraps the handle that Cancel waits on. DoCancel calls Confirm to set it, and clearing the field
 * makes any later Confirm do nothing.
 */
using System.Threading;

namespace DaldeNor
{
    public class ConfirmCancel
    {
        #region Class members 

        public ConfirmCancel(ManualResetEvent resetEvent)
        {
            this.resetEvent = resetEvent;
        }

        public void Confirm()
        {
            resetEvent?.Set();
            resetEvent = null;
        }

        #endregion Class members 

        #region Fields
        private ManualResetEvent resetEvent;

        #endregion Fields
    }
}
