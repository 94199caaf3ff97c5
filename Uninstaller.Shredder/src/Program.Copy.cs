/*
 * Deletes an application's local data when run with "/destroy", the app folder name and the
 * database file name. Main runs three steps in order: it removes the Archives folder under
 * LocalAppData, deletes each file whose path is stored in the DataPath column of the SQLite
 * database's LocalReplica table, then deletes and recreates the Data folder. Each step catches its
 * own exceptions and prints a message, so one failure does not stop the later steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Uninstaller.Shredder
{
	internal class Program
	{
		static void Main(string[] args)
		{
			// Exactly three arguments are required, e.g. "/destroy MyApp local.db" gives app name
			// "MyApp" and database "local.db"; anything else only prints the usage message.
			if (args.Length == 3 && args[0] == "/destroy")
			{
				destroyArchives(args[1]);
				destroyImages(args[1], args[2]);
				emptyDefaultDataDir(args[1]);
				return;
			}

			Console.WriteLine("Incorrect usage!");
		}

		private static void destroyArchives(string pAppName)
		{
			string archivesDir = string.Empty;
			try
			{
				archivesDir = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData) + "\\" + pAppName+ "\\Archives";
				// Recursive delete removes all contents; a missing folder throws and lands in the
				// warning below.
				Directory.Delete(archivesDir, true);
				Console.WriteLine(" + Successfully Shredded Archives Directory " + archivesDir);
			}
			catch (Exception e)
			{
                Console.WriteLine("==================  WARNING ==================");
				Console.WriteLine(" - Failed to delete archives directory " + archivesDir);
				Console.WriteLine(" - " + e.Message);
                Console.WriteLine(" - Do NOT restart the application before manually removing the Archives folder(LocalAppData/"+pAppName+"/Archives), or the server data will be destroyed as well!");
				Console.WriteLine("==============================================");
			}
		}

		private static void emptyDefaultDataDir(string pAppName)
		{
			string dataDir = String.Empty;
			try
			{
				dataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" +pAppName+ "\\Data";
				Directory.Delete(dataDir, true);
                Console.WriteLine(" + Successfully Shredded Images in Data Directory " + dataDir);
				// Recreated empty so the Data folder still exists after its contents are removed.
				Directory.CreateDirectory(dataDir);
			}
			catch (Exception e)
			{
				Console.WriteLine(" - Failed to delete default Data directory " + dataDir);
				Console.WriteLine(" - " + e.Message);
			}
		}

		private static void destroyImages(string pAppName, string pDatabaseName)
		{
			// Files are deleted one at a time so a failing file does not skip the rest.
			foreach (string imageFile in ImageFiles(pAppName, pDatabaseName))
			{
				try
				{
					File.Delete(imageFile);
					Console.WriteLine(" + Successfully Shredded image file " + imageFile);
				}
				catch (Exception e)
				{
					Console.WriteLine(" - Failed to Shred image file " + imageFile);
					Console.WriteLine(" - " + e.Message);
				}
			}
		}

		private static string ConnectionString(string pAppName, string pDatabaseName)
		{
			// Resolves to LocalAppData\<app>\<database>, e.g. ...\MyApp\local.db.
			string path = string.Format("{0}\\" + pAppName+ "\\" + pDatabaseName, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			if (!File.Exists(path))
			{
				// A missing database yields an empty connection string instead of a path to a
				// nonexistent file.
				return string.Empty;
			}
			return new SQLiteConnectionStringBuilder
			{
				JournalMode = SQLiteJournalModeEnum.Persist,
				DataSource = path
			}.ConnectionString;
		}

		private static List<string> ImageFiles(string pAppName, string pDatabaseName)
		{
			DataTable dataTable = new DataTable();
			try
			{
				SQLiteConnection sQLiteConnection = new SQLiteConnection(ConnectionString(pAppName, pDatabaseName));
				sQLiteConnection.Open();
				SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection)
				{
					CommandText = "Select distinct DataPath from LocalReplica where DataPath NOT NULL AND NOT DataPath='';"
				};
				SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
				dataTable.Load(sQLiteDataReader);
				sQLiteDataReader.Close();
				sQLiteCommand.Dispose();
				List<string> list = new List<string>();
				foreach (DataRow row in dataTable.Rows)
				{
					list.Add(row["DataPath"].ToString());
				}
				return list;
			}
			catch (Exception e)
			{
				Console.WriteLine(" - Failed to Fetch image file locations.");
                Console.WriteLine(" - " + e.Message);
				// Any failure gives an empty list, so destroyImages deletes nothing.
				return new List<string>();
			}
		}
	}
}
