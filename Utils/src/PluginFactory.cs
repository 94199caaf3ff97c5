using DaldeNor;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Utils
{
    /// <summary>
    /// Singleton PluginFactory base class.
    /// I.e.:
    ///     public sealed class SamplePluginFactory : PluginFactory&lt;I, SamplePluginFactory&gt;
    /// </summary>
    /// <typeparam name="I">The return type.</typeparam>
    /// <typeparam name="F">The type of the deriver (i.e. MarketDataCOMDataPluginFactory)</typeparam>
    public abstract class PluginFactory<I, F> : Singleton<F> where F : class
    {
        #region  Fields

        /// <summary>
        /// Cached map of object types to their assemblies.
        /// </summary>
        private static Dictionary<string, AssemblyLoadInfo> _dicAss;

        #endregion  Fields

        #region  Methods

        #region  Abstracts

        /// <summary>
        /// Defines all available assembly names.
        /// </summary>
        /// <returns></returns>
        protected abstract Dictionary<string, AssemblyLoadInfo> populateTypeAssembly();

        /// <summary>
        /// Based on implemented decisions returns the name of the type that needs to be loaded.
        /// </summary>
        /// <returns></returns>
        protected abstract string detectObjectType();

        #endregion  Abstracts

        private Dictionary<string, AssemblyLoadInfo> TypeAssembly
        {
            get
            {
                if (_dicAss == null)
                {
                    _dicAss = populateTypeAssembly();
                }

                return _dicAss;
            }
        }

        /// <summary>
        /// Loads the assemblies and retrieves the proper object.
        /// </summary>
        /// <returns></returns>
        protected I detectAndCreateObject()
        {
            var type = detectObjectType();

            // The key is whatever detectObjectType returns, so it must match a key from
            // populateTypeAssembly exactly.
            if (!TypeAssembly.ContainsKey(type))
            {
                throw new NotSupportedException(string.Format("The {0} ObjectType is not supported for {1}!", type, typeof(I).Name));
            }

            return createObjectFromAssembly(TypeAssembly[type]);
        }

        /// <summary>
        /// Creates an object from a given interface and populates it with the appropriate subinteface object.
        /// </summary>
        /// <param name="pAssInfo">The assembly file and class name.</param>
        /// <returns></returns>
        private static I createObjectFromAssembly(AssemblyLoadInfo pAssInfo)
        {
            // Any failure while loading, resolving the type or creating the instance is wrapped so
            // that the message names the class and file.
            try
            {
                // Load .dll
                Assembly _dll = Assembly.LoadFrom(pAssInfo.FileName);

                // Make sure types are loaded okay...
                Type[] TYPES = _dll.GetTypes();

                // GetType with true throws when the class is missing, instead of returning null.
                // The cast throws if the class does not implement I.
                I _result =
                // Get type of utilties type
                // Create that type.
                (I)Activator.CreateInstance(_dll.GetType(pAssInfo.ClassName, true));

                return _result;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Failed to load the {0} plugin from {1}.",
                    pAssInfo.ClassName, pAssInfo.FileName), ex);
            }
        }

        #endregion  Methods

        /// <summary>
        /// Pairs the full class name to instantiate with the path of the assembly file that
        /// contains it.
        /// </summary>
        protected struct AssemblyLoadInfo
        {
            private string _strClassName;
            private string _strFileName;

            /// <summary>
            /// Initializes a new instance of the <see cref="AssemblyLoadInfo" /> struct.
            /// </summary>
            /// <param name="pClassName">The p class name.</param>
            /// <param name="pFileName">The p file name.</param>
            public AssemblyLoadInfo(string pClassName, string pFileName)
            {
                _strClassName = pClassName;
                _strFileName = pFileName;
            }

            /// <summary>
            /// Gets the name of the class.
            /// </summary>
            /// <value>The name of the class.</value>
            public string ClassName { get { return _strClassName; } }

            /// <summary>
            /// Gets the name of the file.
            /// </summary>
            /// <value>The name of the file.</value>
            public string FileName { get { return _strFileName; } }
        }
    }
}
