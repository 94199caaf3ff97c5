/*
 * Fills in the Version column of local replica rows of one type, but only for Windows databases
 * older than 5.2.4.0. Rows are loaded into a DataTable and the reader is closed before any update
 * starts. A parameterized UPDATE then runs for each row on the same connection. Any exception is
 * reported and makes the result false, and the finally block closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Upgrade {
public class EncFSUpgrade {
	public static bool update(string pDbLocation, Version pDatabaseVersion) {
		SQLiteConnection lConnection = null;
		try {
			// EncFS version
			if(pDatabaseVersion < new Version("5.2.4.0") && CurrentEnvironment.Platform == OSPlatform.Windows) {
				lConnection = new SQLiteConnection(String.Format("Data Source={0}",pDbLocation));
				lConnection.Open();
				var lSelectCmd = new SQLiteCommand(lConnection);
				lSelectCmd.CommandText = "Select * From LocalReplica Where Type='EncFS';";
				var lReader = lSelectCmd.ExecuteReader();
				var lTable = new DataTable();
				lTable.Load(lReader);
				lReader.Close();
				lSelectCmd.Dispose();

				var lStatementList = new List<KeyValuePair<string, string>>();
				foreach(DataRow lRow in lTable.Rows) {
					string lVersion;
					// A blank DataPath skips that row, so it gets no version.
					if(string.IsNullOrEmpty(lRow["DataPath"].ToString().Trim()))
						continue;
					// A folder holding the .encfs6.xml file gets 1.x. Otherwise a Windows Vista/7
					// machine gets 1.x and every other machine gets 2.0.
					if(Directory.Exists(lRow["DataPath"].ToString()) && File.Exists(lRow["DataPath"] + "/.encfs6.xml")) { //check if encfs61 version or not
						lVersion = "1.x";
					} else if(CurrentEnvironment.CurrentOperatingSystem == Utilities.OperatingSystem.WindowsVista_7) { // the windows version had no l2p code before windows 8
						lVersion = "1.x";
					} else {
						lVersion = "2.0";
					}
					lStatementList.Add(new KeyValuePair<string, string>(lRow["ID"].ToString(), lVersion));
				}
				// The updates run without a transaction, so a failure midway leaves the earlier
				// rows already changed.
				foreach(var lStatement in lStatementList) {
					var lCommand = new SQLiteCommand(lConnection);
					lCommand.CommandText = "Update LocalReplica SET Version = @Version WHERE ID=@Id;";
					lCommand.Parameters.Add(new SQLiteParameter("@Version", lStatement.Value));
					lCommand.Parameters.Add(new SQLiteParameter("@Id", lStatement.Key));
					lCommand.ExecuteNonQuery();
				}

				lConnection.Close();
			}
			return true;
		} catch(Exception ex) {
			ErrorReporter.report(LogCode.SQLUpgradeError, "Client EncFS upgrade (partly) failed.", ex);
			return false;
		} finally {
			if(lConnection != null)
				lConnection.Close();
		}
	}
}
}
