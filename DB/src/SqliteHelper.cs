/*
 * Creates a SQLite database file on demand and fills it from a .sql script next to the
 * application. CreateSQLiteDataBase decides whether to build, and CreateDB makes the empty file.
 * CreateTables then runs the script and sets the encryption key.
 */
using DB.Data;
using DB.Data.Connection;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DB
{
    public class SqliteHelper
    {
        public static void CreateSQLiteDataBase(IDbInfo pDatabaseInfo, string pDatabaseName)
        {
            // Builds only when a path is given and no file exists there, or when the existing file
            // is empty; a non-empty file is left untouched.
            if (!string.IsNullOrEmpty(pDatabaseInfo.Database) && !File.Exists(pDatabaseInfo.Database))
            {
                CreateDB(pDatabaseInfo, pDatabaseName);
            }
            else if (File.Exists(pDatabaseInfo.Database))
            {
                FileInfo lFileInfo = new FileInfo(pDatabaseInfo.Database);
                try
                {
                    // A zero-length file holds no schema, so it is replaced; any error while
                    // checking or deleting is ignored.
                    if (lFileInfo.Length == 0)
                    {
                        File.Delete(pDatabaseInfo.Database);
                        CreateDB(pDatabaseInfo, pDatabaseName);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static void CreateDB(IDbInfo pDatabaseInfo, string pDatabaseName)
        {
            SQLiteConnection.CreateFile(pDatabaseInfo.Database);
            CreateTables(pDatabaseInfo, pDatabaseName);
        }

        private static void CreateTables(IDbInfo pDatabaseInfo, string pDatabaseName)
        {
            using (var lSqlConnection = new SQLiteConnection
            {
                ConnectionString = new SQLiteConnectionStringBuilder
                {
                    DataSource = pDatabaseInfo.Database,
                    Password = !string.IsNullOrEmpty(pDatabaseInfo.Password) ? pDatabaseInfo.Password : null
                }.ConnectionString
            })
            {
                try 
                {
                    lSqlConnection.Open();

                    Assembly lEntryAssembly = Assembly.GetEntryAssembly();

                    // GetEntryAssembly can return null, e.g. when called from unmanaged code, so
                    // the library's own assembly is used instead.
                    if(lEntryAssembly == null)
                    {
                        lEntryAssembly = Assembly.GetAssembly(typeof(BraberiaContext));
                    }
                    
                    String AssemblyLocation = Path.Combine(
                        Directory.GetParent(lEntryAssembly.Location).FullName, pDatabaseName + ".sql");



                    if (System.Environment.OSVersion.Platform.ToString().ToLower() == "unix")
                    {
                        // On Unix the script is looked for one level up, in Resources. An entry
                        // assembly at /app/bin/App.dll with name main gives
                        // /app/Resources/main.sql.
                        AssemblyLocation =  Path.Combine(Directory.GetParent(lEntryAssembly.Location).Parent.FullName, "Resources" , pDatabaseName + ".sql");
                    }
                        


                    if (File.Exists(AssemblyLocation))
                    {
                        // Each line runs as its own command, so every statement must fit on one
                        // line; without a script file no tables are created.
                        foreach (var lCmd in File.ReadAllLines(AssemblyLocation).Select(cmdText => new SQLiteCommand(cmdText, lSqlConnection)))
                        { 
                            lCmd.ExecuteNonQuery();
                            lCmd.Dispose();
                        }
                    }

                    // Sets the key only off Unix and only for a non-empty password, after the
                    // tables exist.
                    if (Environment.OSVersion.Platform != PlatformID.Unix && !string.IsNullOrEmpty(pDatabaseInfo.Password))
                    {
                        SQLiteConnectionExtension.ChangePassword(lSqlConnection, pDatabaseInfo.Password);
                    }
                }
                finally
                {
                    // Closes the connection even when a script line throws.
                    lSqlConnection.Close();
                }
            }
        }
    }
}
