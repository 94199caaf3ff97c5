/*
 * Carries a finished task's typed response to OnPipeMsgHandled subscribers; Response is read-only
 * and is null when conversion failed.
 */
using System;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class PipeMsgHandledEventArgs<T> : EventArgs
    {
        private T _objPipeMsgResponse;

        public PipeMsgHandledEventArgs(T pPipeMsgResponse)
        {
			_objPipeMsgResponse = pPipeMsgResponse;
        }

        public T Response
        {
            get { return _objPipeMsgResponse; }
        }
    }
}
