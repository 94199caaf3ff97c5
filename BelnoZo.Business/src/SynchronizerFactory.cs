/*
 * Lazily creates one SynchronizerFactory on the first getInstance call and returns that same
 * instance afterwards.
 */
namespace BelnoZo.Business
{
	using Utilities;

	public class SynchronizerFactory : CachedFactory<Synchronizer>, ISynchronizerFactory
	{
		public static ISynchronizerFactory _objFactory;

		public static ISynchronizerFactory getInstance()
		{
			if (_objFactory == null)
			{
				_objFactory = new SynchronizerFactory();
			}
			return _objFactory;
		}

		public SynchronizerFactory()
		{
		}
	}
}
