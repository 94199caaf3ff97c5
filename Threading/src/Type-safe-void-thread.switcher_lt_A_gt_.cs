using System;
using DaldeNor;

namespace Threading
{
	/// <summary>
	/// Type-safe wrapper around a <see cref="ThreadSwitcher"/> object for methods which do
	/// not have a return value.
	/// </summary>
	/// <typeparam name="A">Type of first argument to method call.</typeparam>
	public class TypeSafeVoidThreadSwitcher<A>
	{
		/// <summary>
		/// Delegate method that defines the format of the method you wish to call.
		/// </summary>
		/// <param name="pArg1">First argument to method call.</param>
		public delegate void func(A pArg1);

		/// <summary>
		/// All calls go through this switcher; a null one makes SwitchRequired and run throw.
		/// </summary>
		private ThreadSwitcher _objThreadSwitcher;

		/// <summary>
		/// Instantiate a new type-safe thread switcher.
		/// </summary>
		/// <param name="pTS">Thread switcher to wrap into type-safe object.</param>
		public TypeSafeVoidThreadSwitcher(ThreadSwitcher pTS)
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
		/// <param name="pArg1">First argument to method call.</param>
		public void run(func pDel, A pArg1)
		{
			// Any value the switcher returns is discarded, and this class does not derive from
			// ErrorReportInvoker, so nothing is reported here.
			_objThreadSwitcher.run(pDel, pArg1);
		}
	}
}
