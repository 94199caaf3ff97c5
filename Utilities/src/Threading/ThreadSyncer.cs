using System;
using System.Threading;
using Utilities.ErrorReporting;

namespace Utilities.Threading
{
    #region AsyncWorkItem
    /// <summary>
    /// This class encapsulates a method invocation and provides 
    /// a mechanism by which the calling thread can wait until the delegate 
    /// completes execution.
    /// </summary>
    [Serializable]    
    class WorkItem :IAsyncResult
    {
        /// <summary>
        /// Parameters for this delegate.
        /// </summary>
        private object[] _arrArgs;

        /// <summary>
        /// Any additional data.
        /// </summary>
        private object _objAsyncState;

        /// <summary>
        /// flags that the task is completed
        /// </summary>        
        private bool _blnCompleted;

        /// <summary>
        /// The delegate.
        /// </summary>
        private Delegate _delMethod;


        /// <summary>
        /// A manual reset event.
        /// </summary>
        private ManualResetEvent _objResetEvent;

        /// <summary>
        /// The value which is returned by this worker.
        /// </summary>
        private object _objMethodReturnedValue;

        /// <summary>
        /// Event raised when an exception occurs
        /// </summary>
        public event ExceptionEventHandler unhandledExceptionOcurred;

        /// <summary>
        /// Construct an instance of this class.
        /// </summary>
        /// <param name="pAsyncState"></param>
        /// <param name="pMethod"></param>
        /// <param name="pArgs"></param>
        internal WorkItem(object pAsyncState,
                                       Delegate pMethod,
                                       params object[] pArgs)
        {
            // pArgs is stored by reference, so changes the caller makes to that array before
            // CallBack runs are seen by the invocation.
            _objAsyncState = pAsyncState;
            _delMethod = pMethod;
            _arrArgs = pArgs;
            // The event starts unsignalled, which means waiters block until CallBack has finished.
            _objResetEvent = new ManualResetEvent(false);
            _blnCompleted = false;
        }

        /// <summary>
        /// Implements AsyncState.
        /// </summary>
        object IAsyncResult.AsyncState
        {
            get { return _objAsyncState; }
        }

        /// <summary>
        /// Implements AsyncWaitHandle.
        /// </summary>
        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return _objResetEvent; }
        }

        /// <summary>
        /// Implements CompletedSynchronously.
        /// </summary>
        bool IAsyncResult.CompletedSynchronously
        {
            // Always reports false, because the work item only ever runs through CallBack and
            // never inline on the creating thread.
            get { return false; }
        }

        /// <summary>
        /// Implements IsCompleted.
        /// </summary>
        bool IAsyncResult.IsCompleted
        {
            get { return Completed; }
        }

        /// <summary>
        /// The status of this work item.
        /// </summary>
        private bool Completed
        {
            get
            {
                bool result;
                // Locking on this guards the flag, so it is read and written atomically across
                // threads.
                lock (this) { result = _blnCompleted; }
                return result;
            }
            set
            {
                lock (this) { _blnCompleted = value; }
            }
        }

        /// <summary>
        /// Call back to invoke the method.
        /// </summary>
        internal void CallBack()
        {
            try
            {
                // Call the method on the passed in object.
                // Keep a copy of the returned value in 'MethodReturnedValue'
                MethodReturnedValue = _delMethod.DynamicInvoke(_arrArgs);
            }
            catch(Exception e)
            {
                // If no handler is attached, the exception is dropped, and the caller only sees a
                // null result.
                if (unhandledExceptionOcurred != null)
                {
                    unhandledExceptionOcurred(this, e, _delMethod, _arrArgs);
                }
                // A failed call and a method that really returns null look the same to anyone who
                // reads MethodReturnedValue.
                MethodReturnedValue = null;
            }
            // Unblock the other thread
            _objResetEvent.Set();

            // Completed is set after the event, so a thread woken by the wait handle can briefly
            // still read IsCompleted as false.
            Completed = true;
        }

        /// <summary>
        /// The returned value for this work item.
        /// </summary>
        internal object MethodReturnedValue
        {
            get
            {
                object result;
                lock (this) { result = _objMethodReturnedValue; }
                return result;
            }
            set
            {
                // The value is written before the event is set, so a waiter that wakes on the
                // handle reads the final result.
                lock (this) { _objMethodReturnedValue = value; }
            }
        }
    }
    #endregion AsyncWorkItem
	
	#region TypeSafeAsyncThreadSwitchers
	
	/// <summary>
	/// TypeSafe AsyncThreadSwitcher, providing Lambda Expressions.
	/// </summary>
	public class TypeSafeAsyncThreadSwitcher
	{
		/// <summary>
		/// This wrapper does not check for null. A null switcher fails at the first SwitchRequired
		/// or runAsync call.
		/// </summary>
		private ThreadSwitcher _objThreadSwitcher;

		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		/// <summary>
		/// A named delegate type lets callers pass a lambda directly while the underlying
		/// ThreadSwitcher takes an untyped Delegate.
		/// </summary>
		public delegate void func();
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher.func pDel)
		{
			// Returns without waiting for the call to finish. Results and exceptions do not come
			// back through this method.
			this._objThreadSwitcher.runAsync(pDel);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A>.func pDel, A arg1)
		{
			// Arguments are evaluated on the calling thread and passed by value. The target thread
			// sees reference-type arguments as they are at the time of execution, not as they were
			// at the time of the call.
			this._objThreadSwitcher.runAsync(pDel, arg1);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B>.func pDel, A arg1, B arg2)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2);
		}
	}
	
	public class TypeSafeAsyncThreadSwitcher<A, B, C>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C>.func pDel, A arg1, B arg2, C arg3)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B, C, D>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D>.func pDel, A arg1, B arg2, C arg3, D arg4)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B, C, D, E>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		/// <param name="arg5">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D, E>.func pDel, A arg1, B arg2, C arg3, D arg4, E arg5)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		/// <param name="arg5">Arguments for the target method.</param>
		/// <param name="arg6">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F>.func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6);
		}
	}

	/// <summary>
	/// There is no type with seven or eight parameters, and the arities jump from 6 to 9, 11 and
	/// 14. A delegate with another count has to use the untyped ThreadSwitcher directly.
	/// </summary>
	public class TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		/// <param name="arg5">Arguments for the target method.</param>
		/// <param name="arg6">Arguments for the target method.</param>
		/// <param name="arg7">Arguments for the target method.</param>
		/// <param name="arg8">Arguments for the target method.</param>
		/// <param name="arg9">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I>.func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I, J, K>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		/// <param name="arg5">Arguments for the target method.</param>
		/// <param name="arg6">Arguments for the target method.</param>
		/// <param name="arg7">Arguments for the target method.</param>
		/// <param name="arg8">Arguments for the target method.</param>
		/// <param name="arg9">Arguments for the target method.</param>
		/// <param name="arg10">Arguments for the target method.</param>
		/// <param name="arg11">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I, J, K>.func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
		}
	}

	public class TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I, J, K, L, M, N>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "AsyncThreadSwitcher" to instantiate a new TypeSafeAsyncThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeAsyncThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14);
		/// <summary>
		/// Asynchronously runs a given function or method.
		/// If you want to call a method blocking, so that you can use a return value, use SyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		/// <param name="arg4">Arguments for the target method.</param>
		/// <param name="arg5">Arguments for the target method.</param>
		/// <param name="arg6">Arguments for the target method.</param>
		/// <param name="arg7">Arguments for the target method.</param>
		/// <param name="arg8">Arguments for the target method.</param>
		/// <param name="arg9">Arguments for the target method.</param>
		/// <param name="arg10">Arguments for the target method.</param>
		/// <param name="arg11">Arguments for the target method.</param>
		/// <param name="arg12">Arguments for the target method.</param>
		/// <param name="arg13">Arguments for the target method.</param>
		/// <param name="arg14">Arguments for the target method.</param>
		public void runAsync(TypeSafeAsyncThreadSwitcher<A, B, C, D, E, F, G, H, I, J, K, L, M, N>.func pDel, A arg1, B arg2, C arg3, D arg4, E arg5, F arg6, G arg7, H arg8, I arg9, J arg10, K arg11, L arg12, M arg13, N arg14)
		{
			this._objThreadSwitcher.runAsync(pDel, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, arg13, arg14);
		}
	}
	
	
	/// <summary>
	/// TypeSafe ThreadSwitcher, providing Lambda Expressions.
	/// </summary>
	public class TypeSafeThreadSwitcher<R>
	{
		private ThreadSwitcher _objThreadSwitcher;

		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "ThreadSwitcher" to instantiate a new TypeSafeThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate R func();
		/// <summary>
		/// Synchronously runs a given function or method.
		/// If you don't need a return value and don't want to call synchronously, use an AsyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		public R run(TypeSafeThreadSwitcher<R>.func pDel)
		{
			// Returns an untyped object, which may be null either because the target returned null
			// or because the invocation failed.
			Object result = this._objThreadSwitcher.run(pDel);

			// A null result maps to default(R). For a value type this turns into 0 or false, so a
			// failure can't be told apart from a real zero or false result.
			if (result == null)
			{
				return default(R);
			}
			else
			{
				try
				{
					// Unboxing needs an exact type match. For example, a boxed int cast to long
					// throws InvalidCastException, which lands in the catch below.
					return (R)result;
				}
				catch (Exception e)
				{
					// The cast failure is reported rather than rethrown, so the caller always gets
					// a value back.
					ErrorReporter.report(LogCode.EX_InvocationException, "Exception while casting invocation result to correct type." +
					                                          " The default return value for the requested type will be returned.", e);
					return default(R);
				}
			}
		}
	}

	public class TypeSafeThreadSwitcher<R, A>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "ThreadSwitcher" to instantiate a new TypeSafeThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate R func(A arg1);
		/// <summary>
		/// Synchronously runs a given function or method.
		/// If you don't need a return value and don't want to call synchronously, use an AsyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		public R run(TypeSafeThreadSwitcher<R, A>.func pDel, A arg1)
		{
			Object result = this._objThreadSwitcher.run(pDel, arg1);

			if (result == null)
			{
				return default(R);
			}
			else
			{
				try
				{
					return (R)result;
				}
				catch (Exception e)
				{
					ErrorReporter.report(LogCode.EX_InvocationException, "Exception while casting invocation result to correct type." +
					                                          " The default return value for the requested type will be returned.", e);
					return default(R);
				}
			}
		}
	}

	public class TypeSafeThreadSwitcher<R, A, B>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "ThreadSwitcher" to instantiate a new TypeSafeThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate R func(A arg1, B arg2);
		/// <summary>
		/// Synchronously runs a given function or method.
		/// If you don't need a return value and don't want to call synchronously, use an AsyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		public R run(TypeSafeThreadSwitcher<R, A, B>.func pDel, A arg1, B arg2)
		{
			Object result = this._objThreadSwitcher.run(pDel, arg1, arg2);

			if (result == null)
			{
				return default(R);
			}
			else
			{
				try
				{
					return (R)result;
				}
				catch (Exception e)
				{
					ErrorReporter.report(LogCode.EX_InvocationException, "Exception while casting invocation result to correct type." +
					                                          " The default return value for the requested type will be returned.", e);
					return default(R);
				}
			}
		}
	}
	
	public class TypeSafeThreadSwitcher<R, A, B, C>
	{
		private ThreadSwitcher _objThreadSwitcher;
		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "ThreadSwitcher" to instantiate a new TypeSafeThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate R func(A arg1, B arg2, C arg3);
		/// <summary>
		/// Synchronously runs a given function or method.
		/// If you don't need a return value and don't want to call synchronously, use an AsyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="arg1">Arguments for the target method.</param>
		/// <param name="arg2">Arguments for the target method.</param>
		/// <param name="arg3">Arguments for the target method.</param>
		public R run(TypeSafeThreadSwitcher<R, A, B, C>.func pDel, A arg1, B arg2, C arg3)
		{
			Object result = this._objThreadSwitcher.run(pDel, arg1, arg2, arg3);

			if (result == null)
			{
				return default(R);
			}
			else
			{
				try
				{
					return (R)result;
				}
				catch (Exception e)
				{
					ErrorReporter.report(LogCode.EX_InvocationException, "Exception while casting invocation result to correct type." +
					                                          " The default return value for the requested type will be returned.", e);
					return default(R);
				}
			}
		}
	}
	
	/// <summary>
	/// TypeSafe ThreadSwitcher, providing Lambda Expressions.
	/// </summary>
	public class TypeSafeVoidThreadSwitcher<A>
	{
		private ThreadSwitcher _objThreadSwitcher;

		/// <summary>
		/// Constructor.
		/// Use the GUI-extension-method "VoidThreadSwitcher" to instantiate a new TypeSafeVoidThreadSwitcher.
		/// </summary>
		/// <param name="pTS">A ThreadSwitcher. Use the static "ThreadSwitcherFactory" to obtain one.</param>
		public TypeSafeVoidThreadSwitcher(ThreadSwitcher pTS)
		{
			this._objThreadSwitcher = pTS;
		}

		public bool SwitchRequired
		{
			get
			{
				return this._objThreadSwitcher.SwitchRequired;
			}
		}

		public delegate void func(A pArg1);
		/// <summary>
		/// Synchronously runs a given function or method.
		/// If you want to call a method not synchronously, use a TypeSafeAsyncThreadSwitcher instead.
		/// </summary>
		/// <param name="pDel">A Func or method with the arguments needed. Pass it as a Lambda expression.</param>
		/// <param name="pArg1">Arguments for the target method.</param>
		public void run(TypeSafeVoidThreadSwitcher<A>.func pDel, A pArg1)
		{
			// Any return value from the switcher is discarded. This type only adds the blocking
			// run for a single-argument void delegate.
			this._objThreadSwitcher.run(pDel, pArg1);
		}
	}
	#endregion TypeSafeAsyncThreadSwitcher
}
