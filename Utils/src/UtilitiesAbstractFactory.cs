namespace Utils
{
    /// <summary>
    /// Abstract Factory for generic Utilities Factory.
    /// </summary>
    /// <typeparam name="I">interface type.</typeparam>
    public class UtilitiesAbstractFactory<I>
    {
        /// <summary>
        /// Reference to the concrete factory.
        /// </summary>
        private static I _objConcreteFactory;

        protected static I ConcreteFactory
        {
            get
            {
                // The plugin is created on first access and then reused. The null check is not
                // locked.
                if (_objConcreteFactory == null)
                {
                    _objConcreteFactory = UtilitiesPluginFactory<I>.create();
                }

                return _objConcreteFactory;
            }
        }
    }
}
