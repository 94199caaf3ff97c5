using System;

namespace Utilities.Threading
{
    /// <summary>
    /// Base class for running delegates in the context of a specific thread.
    /// </summary>
    public abstract class ThreadSwitcher
    {
        protected ThreadSwitcher() { ;}
        /// <summary>
        /// Execute method in invocation thread context.
        /// Return execution result.
        /// </summary>
        /// <param name="pDel"></param>
        /// <param name="pArgs"></param>
        /// <returns></returns>
        protected abstract Object invoke(Delegate pDel, params object[] pArgs);

        /// <summary>
        /// Execute method in invocation thread context within other thread.
        /// </summary>
        /// <param name="pDel"></param>
        /// <param name="pArgs"></param>
        /// <returns></returns>
        protected abstract IAsyncResult beginInvoke(Delegate pDel, params object[] pArgs);

        /// <summary>
        /// Execute method in invocation thread context.
        /// Return execution result.
        /// </summary>
        /// <param name="pDel"></param>
        /// <param name="pArgs"></param>
        /// <returns></returns>
        public object run(Delegate pDel, params object[] pArgs)
        {
            try
            {
                // Runs in place when already on the target thread. Otherwise it runs only if the
                // thread is still alive; a dead thread gives null.
                if (this.SwitchRequired)
                {
                    if (Thread.IsAlive)
                    {
                        return invoke(pDel, pArgs);
                    }
                    return null;
                }
                return pDel.DynamicInvoke(pArgs);
            }
            catch (Exception ex)
            {
                handleException(ex, pDel, pArgs);
            }
            // This is also the result when the delegate throws, after the error is reported.
            return null;
        }


        /// <summary>
        /// Execute method in invocation thread context within other thread.
        /// Do not wait for execution end, even no return result.
        /// </summary>
        /// <param name="pDel"></param>
        /// <param name="pArgs"></param>        
        public void runAsync(Delegate pDel, params object[] pArgs)
        {
            // When a switch is needed and the thread is dead, the call is silently dropped.
            try
            {
                if (this.SwitchRequired)
                {
                    if (Thread.IsAlive)
                    {
                        beginInvoke(pDel, pArgs);
                    }

                }
                else
                {
                    pDel.DynamicInvoke(pArgs);
                }
            }
            catch (Exception ex)
            {
                handleException(ex, pDel, pArgs);
            }
        }


        /// <summary>
        /// Property considers whether it is necessary to switch to target
        /// thread context to execute method.
        /// </summary>
        public bool SwitchRequired { get { return !ReferenceEquals(System.Threading.Thread.CurrentThread, this.Thread); } }

        public abstract System.Threading.Thread Thread { get; }

        public string ThreadName
        {
            get
            {
                string sReturn;
                try
                {
                    if (string.IsNullOrEmpty(Thread.Name))
                    {
                        sReturn = Thread.ManagedThreadId.ToString();
                    }
                    else
                    {
                        sReturn = Thread.Name.ToString();
                    }
                }
                catch (Exception)
                {
                    sReturn = "Exception occurred while getting Thread Name";
                }
                return sReturn;
            }
        }
        #region Private Methods
        /// <summary>
        /// Building this text must not fail, so any error while describing the delegate or
        /// arguments is ignored and the partial message is still reported. Null arguments appear as
        /// empty lines.
        /// </summary>
        protected void handleException(Exception pEx, Delegate pDel, params object[] pArgs)
        {
            string sExceptionMsg = "An exception occurred on thread '";
            sExceptionMsg += ThreadName;
            sExceptionMsg += "' in ThreadSwitcher of type '";
            sExceptionMsg += this.GetType().ToString();
            sExceptionMsg += "'";

            try
            {
                sExceptionMsg += " when executing method '";
                if (pDel != null && pDel.Method != null)
                {
                    sExceptionMsg += pDel.Method.Name;
                    sExceptionMsg += "' on target '";
                    if (pDel.Target != null)
                    {
                        sExceptionMsg += pDel.Target.ToString();
                    }
                    sExceptionMsg += "'";
                }


                if (pArgs != null && pArgs.Length > 0)
                {
                    sExceptionMsg += " with arguments: ";
                    sExceptionMsg += System.Environment.NewLine;

                    foreach (object obj in pArgs)
                    {
                        if (obj != null)
                        {
                            sExceptionMsg += obj.ToString();
                        }

                        sExceptionMsg += System.Environment.NewLine;
                    }
                }
            }
            catch (Exception)
            {
            }
            // A failure inside report is swallowed there, so this handler never throws again.
            ErrorReporting.ErrorReporter.report(ErrorReporting.LogCode.EX_InvocationException, sExceptionMsg, pEx);
        }

        protected void handleException(Exception pEx)
        {
            string sExceptionMsg = "An exception occurred on thread '";
            sExceptionMsg += ThreadName;
            sExceptionMsg += "' in ThreadSwitcher of type '";
            sExceptionMsg += this.GetType().ToString();
            sExceptionMsg += "'";
            ErrorReporting.ErrorReporter.report(ErrorReporting.LogCode.EX_InvocationException, sExceptionMsg, pEx);
        }
        #endregion
    }
}
