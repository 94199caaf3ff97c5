namespace BelnoZo.Business
{
	/// <summary>
	/// represents a Singleton Factory Pattern for an Availability Test of a <see cref="Service"/>
	/// </summary>
	internal class AvailabilityTestFactory
	{
		#region Fields

		private static AvailabilityTestFactory _objInstance;

		#endregion

		#region Methods: Construction and Destruction

		/// <summary>
		/// private constructor for singleton pattern
		/// </summary>
		private AvailabilityTestFactory()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the instance lazily with no locking.
		/// </summary>
		public static AvailabilityTestFactory getInstance()
		{
			if (_objInstance != null)
			{
				return _objInstance;
			}

			return _objInstance = new AvailabilityTestFactory();
		}

		/// <summary>
		/// public method which gives back the <see cref="IAvailabilityTest"/> for a <see cref="Service"/>
		/// </summary>
		/// <param name="pService">the <see cref="Service"/> to determine the right test for</param>
		/// <returns>always <c>null</c></returns>
		public IAvailabilityTest getTest(Service pService)
		{
			// No test is provided for any service, so callers always receive null.
			return null;
		}

		#endregion
	}
}
