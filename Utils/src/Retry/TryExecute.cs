/*
 * Runs an action or function repeatedly until it succeeds or a retry limit is reached, then wraps
 * the last exception in ExecutionFailedException together with the info objects the caller
 * supplied. The instance stores only a default limit, which the overloads without a count pass on
 * to the counted versions. OperationCanceledException is rethrown at once and never retried.
 */
using System;

namespace Utils.Retry
{
    public class TryExecute
    {
        private readonly int maxRetries;

        public TryExecute(int maxRetries)
        {
            this.maxRetries = maxRetries;
        }

        public void Execute(Action action, params object[] exception)
        {
            Execute(action, maxRetries, exception);
        }

        public void Execute(Action action, int retryCount, params object[] exceptionInfo)
        {
            int currentRetryCount = 0;

            // retryCount is the total number of attempts. With 3, the action runs at most three
            // times and the third failure throws; with 0 or less nothing runs and no exception
            // occurs.
            while (retryCount > currentRetryCount)
            {
                try
                {
                    action.Invoke();
                    break;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    currentRetryCount++;

                    if (currentRetryCount >= retryCount)
                    {
                        throw new ExecutionFailedException(ex, exceptionInfo);
                    }
                }
            }
        }

        public R Execute<R>(Func<R> func, params object[] exception)
        {
            return Execute(func, maxRetries, exception);
        }

        public R Execute<R>(Func<R> func, int retryCount, params object[] exceptionInfo)
        {
            int currentRetryCount = 0;

            while (retryCount > currentRetryCount)
            {
                try
                {
                    R response = func.Invoke();

                    return response;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    currentRetryCount++;

                    if (currentRetryCount >= retryCount)
                    {
                        throw new ExecutionFailedException(ex, exceptionInfo);
                    }
                }
            }

            // Reached only when retryCount is 0 or less, because every attempt otherwise returns
            // or throws.
            return default(R);
        }

        /// <summary>
        /// Info holds the objects passed to Execute; HasInfo is false only when a null array was
        /// passed.
        /// </summary>
        public class ExecutionFailedException : Exception
        {
            public bool HasInfo
            {
                get { return Info != null; }
            }
            public object[] Info { get; private set; }

            public ExecutionFailedException(string message, object[] info) : base(message)
            {
                Info = info;
            }
            public ExecutionFailedException(Exception ex, object[] info) : base("Function failed", ex)
            {
                Info = info;
            }
            public ExecutionFailedException(string message, Exception ex, object[] info) : base(message, ex)
            {
                Info = info;
            }
        }
    }
}
