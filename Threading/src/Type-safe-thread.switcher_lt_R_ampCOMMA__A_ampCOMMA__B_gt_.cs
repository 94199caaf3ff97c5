using System;
using DaldeNor;

namespace Threading
{
	/// <summary>
	/// Type-safe wrapper around a <see cref="ThreadSwitcher"/> object.
	/// </summary>
	/// <typeparam name="R">Type of object returned from method call.</typeparam>
	/// <typeparam name="A">Type of first argument to method call.</typeparam>
	/// <typeparam name="B">Type of second argument to method call.</typeparam>
	public class TypeSafeThreadSwitcher<R, A, B> : ErrorReportInvoker
	{
		/// <summary>
		/// Delegate method that defines the format of the method you wish to call.
		/// </summary>
		/// <param name="arg1">First argument to delegate method.</param>
		/// <param name="arg2">Second argument to delegate method.</param>
		/// <returns>Method return object.</returns>
		public delegate R func(A arg1, B arg2);

		/// <summary>
		/// All calls go through this switcher; a null one makes SwitchRequired and run throw.
		/// </summary>
		private ThreadSwitcher _objThreadSwitcher;

		/// <summary>
		/// Instantiate a new type-safe thread switcher.
		/// </summary>
		/// <param name="pTS">Thread switcher to wrap into type-safe object.</param>
		public TypeSafeThreadSwitcher(ThreadSwitcher pTS)
		{
			_objThreadSwitcher = pTS;
		}

		/// <summary>
		/// Indicates whether a thread switch is required to run the desired method call.
		/// </summary>
		public bool SwitchRequired
		{
			get
			{
				return _objThreadSwitcher.SwitchRequired;
			}
		}

		/// <summary>
		/// Run the specified method using the encapsulated thread switcher.
		/// </summary>
		/// <param name="pDel">Method to run using the thread switcher.</param>
		/// <param name="arg1">First argument to method call.</param>
		/// <param name="arg2">Second argument to method call.</param>
		/// <returns>Method result.</returns>
		public R run(func pDel, A arg1, B arg2)
		{
			// Arguments are passed in the delegate's order; changing the order here would hand
			// them to the wrong parameters without any compile error.
			object objReturnValue = _objThreadSwitcher.run(pDel, arg1, arg2);

			// A null result gives default(R), for example 0 when R is int, with no error reported.
			if (objReturnValue == null)
				return default(R);

			// A failed cast is reported with EX_InvocationException rather than thrown, so callers
			// see default(R) and must watch the error report to tell a bad cast from a real
			// default result.
			try
			{
				return (R)objReturnValue;
			}
			catch (Exception objEx)
			{
				LogCode enmCode = LogCode.EX_InvocationException;

				base.ReportError(this, new ErrorReportEventArgs((int)enmCode, "Exception while casting invocation result to correct type. The default return value for the requested type will be returned.", objEx));

				return default(R);
			}
		}
	}
}
