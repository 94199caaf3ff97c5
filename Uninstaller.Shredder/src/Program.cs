using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;

namespace Uninstaller.Shredder
{
    /// <summary>
    /// Small app that handles the shredding of Archives and Images on
    /// client uninstall, based on the Client database, since those
    /// image/archive files are stored in independent locations des-
    /// pite DesktopAuthor being supposedly self-containing.
    /// </summary>
    class Shredder
    {
        static void Main(string[] args)
        {
            // Expects exactly "/destroy", the app name and the database file name; any other count
            // or first argument only prints the usage message.
            if( args.Length == 3 )
            {
                if (args[0] == "/destroy")
                {
                    // Archives are removed before the images and the Data folder, and each step
                    // catches its own errors, so a failure in one step never stops the later ones.
                    destroyArchives(args[1]);
                    destroyImages(args[1], args[2]);
                    emptyDefaultDataDir(args[1]);
                    return;
                }
            }

            Console.WriteLine("Incorrect usage!");
        }

        /// <summary>
        /// Deletes the Archives directory on the computer
        /// running the application.
        /// </summary>
        /// <param name="pAppName">app name, the app will look for its Archives folder at this location</param>
        private static void destroyArchives(string pAppName)
        {
            string archivesPath = string.Empty;
            try
            {
                archivesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + "\\" + pAppName + "\\" + "Archives";

                // Recursive delete removes the folder with all its contents; a missing folder
                // throws and lands in the warning below.
                Directory.Delete(archivesPath, true);

                Console.WriteLine(" + Successfully Shredded Archives Directory " + archivesPath);
            }
            catch (Exception exc)
            {
                Console.WriteLine("==================  WARNING ==================");
                Console.WriteLine(" - Failed to delete archives directory " + archivesPath);
                Console.WriteLine(" - " + exc.Message);
                // A failed archives delete gets a louder warning than the other steps, since the
                // message says restarting the application with the Archives folder still present
                // destroys server data as well.
                Console.WriteLine(" - Do NOT restart the application before manually removing the Archives folder(LocalAppData/" + pAppName + "/Archives), " 
                    + "or the server data will be destroyed as well!");
                Console.WriteLine("==============================================");
            }
        }

        /// <summary>
        /// Deletes the default Data directory on the user's machine.
        /// This may delete more than intended, or may leave images
        /// behind. No connection has been established between the
        /// Data directory and the application, except for with some
        /// newly created DashBoards referencing this folder, but we
        /// cannot guarantee that those DashBoards will have been de-
        /// leted or that other folders would not reference this tem-
        /// plate.
        /// </summary>
        /// <param name="pAppName">app name, the app will look for its Data folder at this location</param>
        private static void emptyDefaultDataDir(string pAppName)
        {
            string dirPath = string.Empty;
            try
            {
                dirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + "\\" + pAppName + "\\" + "Data";

                // Deleting and recreating leaves an empty Data folder in place, so anything that
                // still points at this path finds a directory.
                Directory.Delete(dirPath, true);

                Console.WriteLine(" + Successfully Shredded Images in Data Directory " + dirPath);

                // Recreate it
                Directory.CreateDirectory(dirPath);
            }
            catch (Exception exc)
            {
                Console.WriteLine(" - Failed to delete default Data directory " + dirPath);
                Console.WriteLine(" - " + exc.Message);
                // ignore it and continue
            }
        }

        /// <summary>
        /// Deletes all image files based on the locations recorded in the specified
        /// database. 
        /// </summary>
        /// <param name="pAppName">app name, with the database in the local app data folder of this app</param>
        /// <param name="pDatabaseName">file name of the database</param>
        private static void destroyImages(string pAppName, string pDatabaseName)
        {
            // ImageFiles returns an empty list on any database error, so this loop then deletes
            // nothing and reports no failure beyond the fetch message.
            foreach (string imageFile in ImageFiles(pAppName, pDatabaseName))
            {
                try
                {
                    // File.Delete does not throw for a path that no longer exists, so a stale
                    // DataPath still prints a success line.
                    File.Delete(imageFile);
                    Console.WriteLine(" + Successfully Shredded image file " + imageFile);
                }
                catch (Exception exc)
                {
                    Console.WriteLine(" - Failed to Shred image file " + imageFile);
                    Console.WriteLine(" - " + exc.Message);
                    // ignore any errors here and just keep going
                }
            }          
        }
        
        /// <summary>
        /// Returns the connection string for this database.
        /// </summary>
        /// <param name="pAppName">app name, with the database in the local app data folder</param>
        /// <param name="pDatabaseName">file name of the database</param>
        /// <returns>a string that can be used to connect to a database</returns>
        private static string ConnectionString(string pAppName, string pDatabaseName)
        {
            // The path is LocalAppData\appName\databaseName, e.g. "C:\Users\x\AppData\Local" +
            // "\App\client.db".
            string databasePath = string.Format("{0}\\" + pAppName + "\\" + pDatabaseName,
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

            // A missing database yields an empty connection string, so Open fails in ImageFiles
            // and the caller gets an empty list instead of an exception.
            if( !File.Exists(databasePath) )
            {
                return string.Empty;
            }

            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            // Persist journal mode keeps the journal file after each transaction instead of
            // deleting it.
            builder.JournalMode = SQLiteJournalModeEnum.Persist;
            builder.DataSource = databasePath;
            
            return builder.ConnectionString;
        }

        /// <summary>
        /// Returns a list of all image files specified in this database. Returns an empty
        /// list if an error occurred when filling the list.
        /// </summary>
        /// <param name="pAppName">app name, with the database in the local app data folder</param>
        /// <param name="pDatabaseName">file name of the database</param>
        /// <returns>a list of image file paths</returns>
        private static List<string> ImageFiles(string pAppName, string pDatabaseName)
        {
            DataTable results = new DataTable();

            try
            {
                SQLiteConnection db = new SQLiteConnection(ConnectionString(pAppName, pDatabaseName));
                db.Open();
                SQLiteCommand cmd = new SQLiteCommand(db);
                // Only distinct, non-null, non-empty DataPath values are read, so each image file
                // is tried once and blank rows never reach File.Delete.
                cmd.CommandText = "Select distinct DataPath from LocalReplica where DataPath NOT NULL AND NOT DataPath='';";
                SQLiteDataReader myReader = cmd.ExecuteReader();
                results.Load(myReader);
                myReader.Close();
                cmd.Dispose();
                cmd = null;

                List<string> retVal = new List<string>();
                foreach (DataRow row in results.Rows)
                {
                    // ToString is safe here because the query already excludes NULL DataPath
                    // values.
                    retVal.Add(row["DataPath"].ToString());
                }

                return retVal;
            }
            catch (Exception exc)
            {
                Console.WriteLine(" - Failed to Fetch image file locations.");
                Console.WriteLine(" - " + exc.Message);
                return new List<string>();
            }
        }
    }
}
