using System;
using DaldeNor;

namespace Threading
{
	/// <summary>
	/// Type-safe wrapper around a <see cref="ThreadSwitcher"/> object.
	/// </summary>
	/// <typeparam name="R">Type of object returned from method call.</typeparam>
	public class TypeSafeThreadSwitcher<R> : ErrorReportInvoker
	{
		/// <summary>
		/// Delegate method that defines the format of the method you wish to call.
		/// </summary>
		/// <returns>Method return object.</returns>
		public delegate R func();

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
		/// <returns>Method result.</returns>
		public R run(func pDel)
		{
			object objReturnValue = _objThreadSwitcher.run(pDel);

			// A null result covers both a method that returned null and any case where the
			// switcher yielded nothing; either way the caller gets default(R), for example 0 when
			// R is int.
			if (objReturnValue == null)
				return default(R);

			// A failed cast is reported through ReportError rather than thrown, so the caller sees
			// only default(R) and must watch the error report to tell it apart from a real result.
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
