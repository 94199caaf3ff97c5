using DaldeNor;
using System.Collections.Generic;

namespace Utils
{
    /// <summary>
    /// Utilities singleton abstract plugin factory.
    /// </summary>
    public class UtilitiesPluginFactory<T> : PluginFactory<T, UtilitiesPluginFactory<T>>
    {
        /// <summary>
        /// The private constructor is reached only through Singleton's reflection, which asks for
        /// non-public constructors.
        /// </summary>
        private UtilitiesPluginFactory()
        {
        }

        /// <summary>
        /// Defines all available assembly names.
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, AssemblyLoadInfo> populateTypeAssembly()
        {
            // Extract the type name.
            string typeName = typeof(T).Name.Substring(1);

            // Prepare the Windows wrapper.
            string windowWrapperName = "Utilities.Windows." + typeName;
            // The typeName comes from dropping the interface's first character, so IFoo becomes
            // "Utilities.Windows.Foo". The DLL is looked up next to this assembly.
            var windowsWrapperFileInfo = new AssemblyLoadInfo(windowWrapperName, System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                System.IO.Path.DirectorySeparatorChar + "Utilities.Windows.dll");

            // Prepare the macOS wrapper.
            string macOSWrapperName = "Utilities.MacOS." + typeName;
            var macOSWrapperFileInfo = new AssemblyLoadInfo(macOSWrapperName, System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                System.IO.Path.DirectorySeparatorChar + "Utilities.MacOS.dll");

            // Only Windows and MacOS are registered. On Linux or Unknown, detectAndCreateObject
            // throws NotSupportedException.
            return new Dictionary<string, AssemblyLoadInfo>
            {
                { OSPlatform.Windows.ToString(),  windowsWrapperFileInfo },
                { OSPlatform.MacOS.ToString(),  macOSWrapperFileInfo }
            };
        }

        /// <summary>
        /// Returns the current platform name, which selects the wrapper to load.
        /// </summary>
        /// <returns></returns>
        protected override string detectObjectType()
        {
            // The returned string must equal a key built from OSPlatform.ToString() in
            // populateTypeAssembly.
            return CurrentEnvironment.Platform.ToString();
        }

        public static T create()
        {
            return Singleton<UtilitiesPluginFactory<T>>.Instance.detectAndCreateObject();
        }
    }
}
