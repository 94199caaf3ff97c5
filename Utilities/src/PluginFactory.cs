using System;
using System.Collections.Generic;
using System.Reflection;

namespace Utilities
{
    public abstract class PluginFactory< I, F > : DaldeNor.Singleton< F >
        where F : class
    {
        protected struct AssemblyLoadInfo
        {
            private string _strClassName;
            private string _strFileName;

            public AssemblyLoadInfo( string pClassName, string pFileName )
            {
                _strClassName = pClassName;
                _strFileName = pFileName;
            }

            public string ClassName { get { return _strClassName; } }
            public string FileName { get { return _strFileName; } }
        }

        /// <summary>
        /// Static, so one table is shared by every factory of the same PluginFactory&lt;I, F&gt;
        /// type; it stays null until TypeAssembly first calls populateTypeAssembly.
        /// </summary>
        private static Dictionary< string, AssemblyLoadInfo > _dicAss;

        protected abstract Dictionary<string,AssemblyLoadInfo> populateTypeAssembly();

        private Dictionary<string,AssemblyLoadInfo> TypeAssembly
        {
            get
            {
                if( _dicAss == null )
                    _dicAss = populateTypeAssembly();                

                return _dicAss;
            }
        }

        protected abstract string detectObjectType();

        protected I detectAndCreateObject()
        {
            string strObjectType = detectObjectType();
            // A key missing from the table fails here with NotSupportedException, before any
            // assembly is loaded.
            if( TypeAssembly.ContainsKey( strObjectType ) == false )
                throw new NotSupportedException( string.Format("The {0} ObjectType is not supported for {1}!", strObjectType, typeof(I).Name ) );            

            return createObjectFromAssembly( TypeAssembly[ strObjectType ] );
        }

        private static I createObjectFromAssembly( AssemblyLoadInfo pAssInfo )
        {
            try 
            { 
                Assembly objAssembly = Assembly.LoadFrom( pAssInfo.FileName );
                Type[] aTypes = objAssembly.GetTypes();

                Type T = objAssembly.GetType( pAssInfo.ClassName, true /* THROW ON ERROR! */ );
                return (I) Activator.CreateInstance( T );
            }
            catch( Exception ex )
            {
                throw new Exception(String.Format("Failed to load the {0} plugin from {1}.", pAssInfo.ClassName, pAssInfo.FileName), ex );
            }
        }
    }
}
