/*
 * Holds one popup factory in a static field so that any code can fetch a user popup.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Factory
{
    public static class PopUpProvider
    {
        private static IPopUpFactory factory;

        public static void Initialize(IPopUpFactory factory)
        {
            PopUpProvider.factory = factory;
        }

        /// <summary>
        /// Initialize must run first: until then the field is null and Get throws
        /// NullReferenceException. A later Initialize replaces the factory for all callers.
        /// </summary>
        public static IUserPopUp Get()
        {
            return factory.Get();
        }
    }
}
