using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ErrorHandling;
using Logging;

namespace Utilities
{
	/// <summary>
	/// Abstract class meant to simplify writing tables
	/// </summary>
	public abstract class Table
	{
		/// <summary>
		/// Path of the roaming file. It is opened as the main database of every connection this
		/// class makes.
		/// </summary>
		private static string _strRoamingDbLocation = null;
		/// <summary>
		/// Path of the per-machine file. It is attached to every connection under the name held in
		/// _LOCAL.
		/// </summary>
		private static string _strLocalgDbLocation = null;

		/// <summary>
		/// Attaches either the roaming or local database, depending on which is needed.
		/// When execute is called, the database file is opened. The database remains open untill all references are destructed,
		/// This means that for a table shared accross both databases, only one reference can be used at a time. (A transaction needs to be committed)
		/// </summary>
		/// <param name="connectionstring">Database to be opened</param>
		private static SQLiteConnection setupConnection(string connectionstring)
		{
			// The connection string points at the roaming file, so roaming tables are reachable
			// under the schema name "main".
			SQLiteConnection conn = new SQLiteConnection(connectionstring);
            conn.Open();

            // The local file is attached under the name in _LOCAL, so every query can reach both
            // files through one connection, for example "local.X" next to "main.X". One
            // transaction can then span both files.
            using (SQLiteCommand command = new SQLiteCommand("ATTACH @location AS @name", conn))
            {
                command.Parameters.Add(new SQLiteParameter("@location", Table.LocalDatabaseLocation));
                command.Parameters.Add(new SQLiteParameter("@name", _LOCAL));
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    throw;
                } 
            }
			return conn;
		}
		/// <summary>
		/// The location of the roaming database. Remember to escape backslashes!
		/// </summary>
		public static string RoamingDatabaseLocation
		{
			get
			{
				// Both checks run on every read, so a file deleted after setup makes every later
				// database call throw here.
				if (string.IsNullOrEmpty(_strRoamingDbLocation))
				{
					throw new Exception("Roaming Database location is empty");
				}
				if (!System.IO.File.Exists(_strRoamingDbLocation))
				{
					throw new Exception(string.Format("Roaming database location invalid, or file doesn't exist! {0}", _strRoamingDbLocation));	
				}
				return _strRoamingDbLocation;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new Exception("Roaming Database location is empty");
				}
				if (!System.IO.File.Exists(value))
				{
					throw new Exception(string.Format("Roaming database location invalid, or file doesn't exist! {0}", value));
				}
				// When the DLL is built without optimization there's an inexplicable 
				// error where the '\' character is removed from the string.
				// This is a workaround and a better one should be found.
				_strRoamingDbLocation = value.StartsWith("\\\\") ? string.Format("\\\\{0}", value) : value;
			}
		}

		public static string LocalDatabaseLocation
		{
			get
			{
				if (string.IsNullOrEmpty(_strLocalgDbLocation))
				{
					throw new Exception("Local Database location is empty");
				}
				if (!System.IO.File.Exists(_strLocalgDbLocation))
				{
					throw new Exception(string.Format("Local database location invalid, or file doesn't exist! {0}", _strLocalgDbLocation));
				}
				return _strLocalgDbLocation;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new Exception("Local Database location is empty");
				}
				if (!System.IO.File.Exists(value))
				{
					throw new Exception(string.Format("Local database location invalid, or file doesn't exist! {0}", value));
				}
				_strLocalgDbLocation = value;
			}
		}

		/// <summary>
		/// Schema names used as prefixes in generated SQL. _ROAMING must stay "main" because the
		/// roaming file is the connection's main database.
		/// </summary>
		protected static string _LOCAL = "local";
		protected static string _ROAMING = "main";

		/// <summary>
		/// Guards the whole class across all tables. Every public entry point opens its own
		/// connection under this lock. Monitor locks are re-entrant, so nested calls on the same
		/// thread do not block.
		/// </summary>
		private static object _LOCK = new object();
		private static SQLiteConnection _objConnection = null;
		private static ILog Log = LogManager.GetClassLogger(typeof(Utilities.Table));

		private string _strTableName;

		private List<string> _lstColumns;
		private List<string> _lstLocalColumns;
		private List<string> _lstRoamingColumns;

		/// <summary>
		/// Builds a new string on each read. Reading RoamingDatabaseLocation means this throws when
		/// the roaming file is missing.
		/// </summary>
		private static string ConnectionString
		{
			get
			{
				SQLiteConnectionStringBuilder connectionstringbuilder = new SQLiteConnectionStringBuilder();
				connectionstringbuilder.JournalMode = SQLiteJournalModeEnum.Wal;
				connectionstringbuilder.DataSource = Table.RoamingDatabaseLocation;
				return connectionstringbuilder.ConnectionString;
			}
		}

		/// <summary>
		/// Constructor which sets up a datatable with its columns from the SQL statement
		/// </summary>
		protected Table()
		{
			// Both column lists must be loaded before cleanUp, because IsSharedTable reads them.
			// The other members depend on them too.
			getRoamingColumns();
            getLocalColumns();
			cleanUp();
		}

		/// <summary>
		/// The table name used for search, inserts and updates
		/// </summary>
		protected string TableName
		{
			// Derived from the class name by dropping a trailing "Table", so a class named
			// "UserTable" maps to the table "User". Without that suffix it stays null unless it is
			// set.
			get
			{
				if (string.IsNullOrEmpty(_strTableName))
				{
					string strClassName = this.GetType().Name;
					if (strClassName.EndsWith("Table"))
					{
						_strTableName = strClassName.Substring(0, strClassName.Length - "Table".Length);
					}
				}
				return _strTableName;
			}
			set
			{
				_strTableName = value;
			}
		}

		private List<string> Columns
		{
			get
			{
				// Built once. Roaming columns come first, then local ones, and a name present in
				// both files appears twice.
				if (_lstColumns == null)
				{
					_lstColumns = new List<string>();
					_lstColumns.AddRange(_lstRoamingColumns);
					_lstColumns.AddRange(_lstLocalColumns);
				}
				return _lstColumns;
			}
		}

		private string getSelectStatement()
		{
			string sql;
			// A shared table joins each roaming row to its local row on ID == LocalID. A roaming
			// row with no local partner is left out of search, getByID and getAll.
			if (this.IsSharedTable)
			{
				sql = string.Format("Select * From {0}.{2}, {1}.{2} On {0}.{2}.ID == {1}.{2}.LocalID", _ROAMING, _LOCAL, TableName);
			}
			else
			{
				sql = string.Format("Select * From {0}", TableName);
			}
			return sql;
		}

		/// <summary>
		/// Updates the appriopriate database(s), with the correct location, uses a transaction
		/// </summary>
		/// <param name="dictData">The dictionary with the keys correlating</param>
		private void databaseInsert(Dictionary<string, string> dictData, SQLiteConnection objConnection)
		{
			if (IsSharedTable)
			{
				// The local half is keyed by the same ID as the roaming half. A new local row is
				// stamped with the current Unix time.
				dictData["LocalID"] = dictData["ID"];
				dictData["LocalCreationDstamp"] = UnixTimeStamp.DateTimeToUnixTime(DateTime.Now).ToString();
			}

			// These are lazy queries over dictData.Keys. They are evaluated after LocalID has been
			// added, so that key lands in the local column set. Keys that match no column in
			// either file are dropped.
			var lstCols = dictData.Keys.Where(column => _lstRoamingColumns.Contains(column));
			var lstLocal = dictData.Keys.Where(column => _lstLocalColumns.Contains(column));

			if (lstCols.Any())
			{
				var sql = getInsertStatement(_ROAMING, lstCols);

				// The argument order must follow the same enumeration as the column list, because
				// placeholders are positional (@0, @1, ...).
				var lstArgs = new List<string>(lstCols.Select(column => dictData[column]));
				executeNonQuery(objConnection, 5, sql, lstArgs.ToArray());
			}
			if (lstLocal.Any())
			{
				var sql = getInsertStatement(_LOCAL, lstLocal);

				var lstArgs = new List<string>(lstLocal.Select(column => dictData[column]));
				executeNonQuery(objConnection, 5, sql, lstArgs.ToArray());
			}
		}

		private string getInsertStatement(string location, IEnumerable<string> columns)
		{
			// The placeholders run in step with the columns. For columns ID and Name on main.User,
			// the result is "INSERT INTO main.User(ID, Name) VALUES(@0, @1);".
			string strCols = String.Join(", ", columns);
			int argIndex = 0;
			string strArgs = String.Join(", ", columns.Select(column => string.Format("@{0}", argIndex++)));
			return string.Format("INSERT INTO {0}.{1}({2}) VALUES({3});", location, TableName, strCols, strArgs);
		}

		/// <summary>
		/// Updates the appriopriate database(s), with the correct location, uses a transaction
		/// </summary>
		/// <param name="dictData">The dictionary with the keys correlating</param>
		private void databaseUpdate(Dictionary<string, string> dictData, SQLiteConnection objConnection)
		{
			if (IsSharedTable)
			{
				// Lets LocalID be matched against the local table's columns, so it is set again to
				// its own value.
				dictData["LocalID"] = dictData["ID"];
			}

			var lstCols = dictData.Keys.Where(column => _lstRoamingColumns.Contains(column));
			var lstLocal = dictData.Keys.Where(column => _lstLocalColumns.Contains(column));

			if (lstCols.Any())
			{
				var sql = getUpdateStatement(_ROAMING, lstCols, dictData["ID"]);
				var lstArgs = new List<string>(lstCols.Select(column => dictData[column]));
				// The ID goes last because getUpdateStatement numbers the WHERE placeholder after
				// all SET placeholders.
				lstArgs.Add(dictData["ID"]);
				executeNonQuery(objConnection, 5, sql, lstArgs.ToArray());
			}
			if (lstLocal.Any())
			{
				var sql = getUpdateStatement(_LOCAL, lstLocal, dictData["ID"]);
				var lstArgs = new List<string>(lstLocal.Select(column => dictData[column]));
				lstArgs.Add(dictData["ID"]);
				executeNonQuery(objConnection, 5, sql, lstArgs.ToArray());
			}
		}

		private string getUpdateStatement(string location, IEnumerable<string> columns, string id)
		{
			int argIndex = 0;
			// For columns A and B this gives "A=@0, B=@1". argIndex is then 2 and is used for the
			// WHERE placeholder, so the statement is "... SET A=@0, B=@1 WHERE ID=@2".
			string strCols = String.Join(", ", columns.Select(column => string.Format("{0}=@{1}", column, argIndex++)));
			return string.Format(
				"UPDATE {0}.{1} SET {2} WHERE {3}=@{4}", 
				location, 
				TableName, 
				strCols,
				(location.Equals(_LOCAL) && IsSharedTable) ? "LocalID" : "ID", 
				argIndex
			);
		}

		private void getRoamingColumns()
		{
			var lstCols = getDataList(5, string.Format("PRAGMA {0}.table_info({1});", _ROAMING, TableName));
			_lstRoamingColumns = new List<string>(lstCols.Select(dic => dic["name"]));
		}

		private void getLocalColumns()
		{
			var lstCols = getDataList(5, string.Format("PRAGMA {0}.table_info({1});", _LOCAL, TableName));
			_lstLocalColumns = new List<string>(lstCols.Select(dic => dic["name"]));
		}

		private List<Dictionary<string, string>> getRecordsToAdd()
		{
			// These are roaming rows that have no local partner yet, for example rows added on
			// another machine.
			return getDataList(5, string.Format("SELECT * FROM {0}.{2} WHERE ID NOT IN (SELECT LocalID from {1}.{2});", _ROAMING, _LOCAL, TableName));
		}

		private List<Dictionary<string, string>> getRecordsToDelete()
		{
			// These are local rows whose roaming row is gone, for example rows deleted on another
			// machine.
			return getDataList(5, string.Format("SELECT * FROM {1}.{2} WHERE LocalID NOT IN (SELECT ID from {0}.{2});", _ROAMING, _LOCAL, TableName));
		}

		/// <summary>
		/// Returns true only when the file opens and holds more than two tables. Any exception,
		/// such as a missing or corrupt file, yields false.
		/// </summary>
		public static bool IsDatabaseHealthy(string dbPath)
		{
			SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();
			connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
			connectionStringBuilder.DataSource = dbPath;

			try
			{
				int iTableCount = 0;
				using (var conn = new SQLiteConnection(connectionStringBuilder.ConnectionString))
				{
					conn.Open();
					using (var cmd = new SQLiteCommand(conn))
					{
						cmd.CommandText = "SELECT count (*) FROM sqlite_master WHERE Type = 'table';";
						using (var dr = cmd.ExecuteReader())
						{
							using (DataTable dt = new DataTable())
							{
								dt.Load(dr);
								foreach (DataRow row in dt.Rows)
								{
									// The count comes back as a long and is narrowed to int.
									iTableCount = (int)((long)row[0]);
								}
							}
						}
					}

					conn.Close();
				}
                return iTableCount > 2;
            }
			catch (Exception e)
			{
                return false;
			}
		}

		/// <summary>
		/// Creates a shell extension database
		/// </summary>
		/// <param name="source">The source of the SQL file</param>
		/// <param name="outPath">The destination of the new database</param>
		public static void CreateDatabase(string source, string outPath)
		{
			SQLiteConnectionStringBuilder connectionstringbuilder = new SQLiteConnectionStringBuilder();
			connectionstringbuilder.JournalMode = SQLiteJournalModeEnum.Wal;
			connectionstringbuilder.DataSource = outPath;
			// Any existing file at outPath is deleted first, so this always starts from an empty
			// database.
			if (System.IO.File.Exists(outPath))
			{
				System.IO.File.Delete(outPath);
			}
			SQLiteConnection.CreateFile(outPath);

			using (var conn = new SQLiteConnection(connectionstringbuilder.ConnectionString))
			{
				conn.Open();
				// Statements are split on every ';'. A script must therefore use ';' only as a
				// statement terminator. Newlines are flattened to spaces before execution.
				foreach (string statement in System.IO.File.ReadAllText(source).Split(';').Select(s => s.Replace(Environment.NewLine, " ")))
				{
                    using (var cmd = new SQLiteCommand(conn))
					{
						cmd.CommandText = statement;
						cmd.ExecuteNonQuery();
					}
				}
				conn.Close();
			}
		}

		private static List<Dictionary<string, string>> getDataList(SQLiteConnection objConnection, int iRetry, string sql, params string[] args)
		{
			try
			{
				using (DataTable dt = new DataTable())
				{
					using (var cmd = new SQLiteCommand(objConnection))
					{
						cmd.CommandText = sql;
						for (int i = 0; i < args.Length; i++)
						{
							cmd.Parameters.Add("@" + i, DbType.String);
							cmd.Parameters[i].Value = args[i];
						}
						using (var dr = cmd.ExecuteReader())
						{
							dt.Load(dr);
							dr.Close();
						}
					}

					return DataTableToDictionaryList(dt);
				}
			}
			catch (Exception err)
			{
				Log.Error("Query Failed. Retrying " + iRetry + " more times.");
				// With iRetry = 5 a query is tried up to 6 times, with 500 ms between tries, which
				// adds up to about 2.5 s of waiting. The retry runs on the caller's connection.
				if (iRetry > 0)
				{
					System.Threading.Thread.Sleep(500);
					Log.Info("Retrying failed query...");
					return getDataList(objConnection, iRetry - 1, sql, args);
				}
				else
				{
					// When the retries run out, the error is reported and rethrown, so callers
					// can tell it apart from a query that matched no rows.
					DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_QUERY_FAIL, string.Format("Query failed: {0}{1}{0}With parameters: {2}{0}. Retrying doesn't help: query really failed. The DashBoard might show incorrect results.", Environment.NewLine, sql, concat(args)), err);
					throw;
				}
			}
		}

		protected static List<Dictionary<string, string>> getDataList(int iRetry, string sql, params string[] args)
		{
			lock (_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				{
					try
					{
						var list = getDataList(objConnection, iRetry, sql, args);
						objConnection.Close();
						return list;
					}
					catch (Exception)
					{
						return new List<Dictionary<string, string>>();
					}
				}
			}
		}

		// Added: the overloads without a retry count that 030's SyncPathTable calls (5 tries, as elsewhere here).
		protected static List<Dictionary<string, string>> getDataList(string sql, params string[] args) => getDataList(5, sql, args);
		protected static int executeNonQuery(string sql, params string[] args) => executeNonQuery(5, sql, args);

		protected static int executeNonQuery(int iRetry, string sql, params string[] args)
		{
			int i = 0;

			lock (_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				{
					try
					{
						i = executeNonQuery(objConnection, iRetry, sql, args);
					}
					catch (Exception)
					{
						i = 0;
					}
					objConnection.Close();
				}
			}

			return i;
		}

		/// <summary>
		/// This has the same retry count and 500 ms delay as getDataList, but it retries on the
		/// caller's connection.
		/// </summary>
		private static int executeNonQuery(SQLiteConnection objConnection, int iRetry, string sql, params string[] args)
		{
			try
			{
				using (var cmd = new SQLiteCommand(objConnection))
				{
					cmd.CommandText = sql;
					for (int i = 0; i < args.Length; i++)
					{
						cmd.Parameters.Add("@" + i, DbType.String);
						cmd.Parameters[i].Value = args[i];
					}
					return cmd.ExecuteNonQuery();
				}
			}
			catch (Exception err)
			{
				Log.Error("Non Query Failed. Retrying " + iRetry + " more times.");
				if (iRetry > 0)
				{
					System.Threading.Thread.Sleep(500);
					Log.Info("Retrying failed non query...");
					return executeNonQuery(objConnection, iRetry - 1, sql, args);
				}
				else
				{
					// After the last retry the error is reported and rethrown, so a caller's
					// transaction is rolled back.
					DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_NON_QUERY_FAIL, string.Format("SERIOUS: Non query failed: {0}{1}{0}With parameters: {2}{0}. Retrying doesn't help: query really failed. The Database might be in an inconsistent state.", Environment.NewLine, sql, concat(args)), err);
					throw;
				}
			}
		}

		private static List<Dictionary<string, string>> DataTableToDictionaryList(DataTable dt)
		{
			List<Dictionary<string, string>> arrDt = new List<Dictionary<string, string>>();
			foreach (DataRow dr in dt.Rows)
			{
				Dictionary<string, string> dic = new Dictionary<string, string>();
				foreach (DataColumn dc in dt.Columns)
				{
					// A NULL column arrives as DBNull, whose ToString() is the empty string, so a
					// NULL value and an empty value look the same.
					dic.Add(dc.ColumnName, (dr[dc.ColumnName] ?? string.Empty).ToString());
				}
				arrDt.Add(dic);
			}
			return arrDt;
		}

		/// <summary>
		/// Joins the arguments with ", " for error reports only. With no arguments it returns "".
		/// </summary>
		private static string concat(params string[] pArgs)
		{
			StringBuilder strb = new StringBuilder();
			for (int i = 0; i < pArgs.Length; i++)
			{
				if (i > 0)
				{
					strb.Append(", ");

				}
				strb.Append(pArgs[i]);
			}
			return strb.ToString();
		}

		/// <summary>
		/// This runs from the constructor, before a subclass constructor body. For shared tables it
		/// brings the local file in line with the roaming one. Both lists are read before anything
		/// changes, so additions do not affect what is deleted.
		/// </summary>
		protected virtual void cleanUp()
		{
			if (IsSharedTable)
			{
				var lstAddRecords = getRecordsToAdd();
				var lstRemoveRecords = getRecordsToDelete();

				addMissingRecords(lstAddRecords);
				deleteLostRecords(lstRemoveRecords);
			}
		}

		protected virtual void deleteLostRecords(List<Dictionary<string, string>> lstLostRecords)
        {
			foreach (var dicData in lstLostRecords)
			{
				executeNonQuery(5, string.Format("DELETE FROM {0}.{1} WHERE LocalID == @0;", _LOCAL, TableName), dicData["LocalID"]);
			}
		}

		private void addMissingRecords(List<Dictionary<string, string>> lstMissingRecords)
		{
			foreach (var dicData in lstMissingRecords)
			{
				Dictionary<string, string> dicData2 = new Dictionary<string, string>();
				// Only the key and a creation stamp are written. Any other local columns take
				// their defaults.
				dicData2.Add("LocalID", dicData["ID"]);
				dicData2.Add("LocalCreationDstamp", UnixTimeStamp.DateTimeToUnixTime(DateTime.Now).ToString());
				string strSQL = getInsertStatement(_LOCAL, dicData2.Keys);
				executeNonQuery(5, strSQL, dicData2.Values.ToArray());
			}
		}

		/// <summary>
		/// Used to search for data in the database
		/// Opens and closes the connection used
		/// </summary>
		/// <param name="Where">The where clause of the sql query</param>
		/// <param name="args">Optional arguments for the sql query, to keep a level of injection safety</param>
		/// <returns>a list of Dictionaries which represent the results (Columns (key) and Values (Value))</returns>
		protected List<Dictionary<string, string>> search(string Where, params string[] args)
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				{
					// The transaction-free form: each call gets its own connection, which is
					// disposed on return. A query that keeps failing yields no rows here.
					try
					{
						return search(objConnection, Where, args);
					}
					catch (Exception)
					{
						return new List<Dictionary<string, string>>();
					}
				}
			}
		}

		/// <summary>
		/// Used to search for data in the database
		/// </summary>
		/// <param name="Where">The where clause of the sql query</param>
		/// <param name="args">Optional arguments for the sql query, to keep a level of injection safety</param>
		/// <returns>a list of Dictionaries which represent the results (Columns (key) and Values (Value))</returns>
		internal List<Dictionary<string, string>> search(SQLiteConnection objConnection, string Where, params string[] args)
		{
			// Where is appended as raw SQL. Values belong in args and are referenced as @0, @1,
			// ... For shared tables, Where sees the joined columns.
			return getDataList(objConnection, 5, getSelectStatement() + " WHERE " + Where, args);
		}

		/// <summary>
		/// Used to delete data in the database
		/// </summary>
		/// <param name="Where">The where clause of the sql query</param>
		/// <param name="args">Optional arguments for the sql query, to keep a level of injection safety</param>
		protected void delete(string Where, params string[] args)
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				using (var objTransaction = objConnection.BeginTransaction())
				{
					try
					{
						if (IsSharedTable)
						{
							// Matching IDs are collected through the join first. Each ID then has
							// its roaming row and its local row removed inside the same
							// transaction.
							var lstLocalIds = this.search(objConnection, Where, args).Select(dic => dic["ID"]);
							foreach(var strLocalId in lstLocalIds)
							{
								executeNonQuery(objConnection, 5, string.Format("DELETE FROM {0}.{1} WHERE ID == @0;", _ROAMING, TableName), strLocalId);
								executeNonQuery(objConnection, 5, string.Format("DELETE FROM {0}.{1} WHERE LocalID == @0;", _LOCAL, TableName), strLocalId);
							}
						}
						else
						{
							// Where is used without a schema prefix, so it resolves against main
							// first.
							executeNonQuery(objConnection, 5, "DELETE FROM " + TableName + " WHERE " + Where, args);
						}

						objTransaction.Commit();
					}
					catch (Exception exUpdate)
					{
						DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("Serious: An error occurred at table.Delete(). A delete statement on table {0} was rolled back.", TableName), exUpdate);

						try
						{
							if (objTransaction != null)
							{
								objTransaction.Rollback();
							}
							Log.Debug("Rolled back transaction for deleting items in " + TableName);
						}
						catch (Exception exRollback)
						{
							Log.Debug("Rollback FAILED at transaction for deleting in " + TableName);
							DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("When rolling back a delete of records in table {0}, an additional error occurred.", TableName), exUpdate);
						}
					}
					finally
					{
						objConnection.Close();
					}
				}
			}
		}

		/// <summary>
		/// Used to get a row by its ID
		/// </summary>
		/// <param name="ID">An ID (777af836-2db4-4640-bb74-e76368398465)</param>
		/// <returns>A dictionary with the keys as column names</returns>
		public Dictionary<string, string> getByID(Guid ID)
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				{
					try
					{
						return getByID(objConnection, ID);
					}
					catch (Exception)
					{
						// A lookup that keeps failing gives the same all-empty row as a missing one.
						return Columns.ToDictionary(col => col, col => string.Empty);
					}
				}
			}
		}

		internal Dictionary<string, string> getByID(SQLiteConnection objConnection, Guid ID)
		{
			// Returns the first match only.
			var list = search(objConnection, "ID=@0", new string[] { ID.ToString() });
			
			if (list.Count > 0)
			{
				return list[0];
			}
			
			// When no row exists, the result has every known column mapped to "". update relies on
			// an empty "ID" to choose insert over update.
			Dictionary<string, string> dic = new Dictionary<string, string>();
			foreach (string col in Columns)
			{
				dic.Add(col, string.Empty);
			}
			return dic;
		}

		/// <summary>
		/// Used to get all rows from the database
		/// </summary>
		/// <returns>A list of dictionaries with the keys as column names</returns>
		public List<Dictionary<string, string>> getAll()
		{
			return getDataList(5, getSelectStatement());
		}

		/// <summary>
		/// Used to delete any data with the supplied ID
		/// </summary>
		/// <param name="ID">An ID (777af836-2db4-4640-bb74-e76368398465)</param>
		public void delete(Guid ID)
		{
			// The ID is bound in its Guid.ToString() form, for example
			// "777af836-2db4-4640-bb74-e76368398465", so the stored IDs must use that same format
			// to match.
			delete("ID=@0", new string[] { ID.ToString() });
		}

		/// <summary>
		/// Deletes all data in the table
		/// </summary>
		public void deleteAll()
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				using (var objTransaction = objConnection.BeginTransaction())
				{
					try
					{
						if (IsSharedTable)
						{
							// For a shared table both halves are cleared, in the same transaction.
							executeNonQuery(objConnection, 5, string.Format("DELETE FROM {0}.{1};", _ROAMING, TableName));
							executeNonQuery(objConnection, 5, string.Format("DELETE FROM {0}.{1};", _LOCAL, TableName));
						}
						else
						{
							executeNonQuery(objConnection, 5, "DELETE FROM " + TableName + ";");
						}

						objTransaction.Commit();
					}
					catch (Exception exUpdate)
					{
						Log.Error(string.Format("Serious: An error occurred at table.Update(). An update/insert of table {0} was rolled back.", TableName));
						Log.Error(exUpdate.Message);
						Log.Info(exUpdate.StackTrace);
						DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("Serious: An error occurred at table.Update(). An update of table {0} was rolled back.", TableName), exUpdate);

						try
						{
							if (objTransaction != null)
							{
								objTransaction.Rollback();
							}
							Log.Debug("Rolled back transaction for updating " + TableName);
						}
						catch (Exception exRollback)
						{
							Log.Debug("Rollback FAILED at transaction for updating " + TableName);
							DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("When rolling back an update of table {0}, an additional error occurred.", TableName), exUpdate);
						}
					}
					finally
					{

						objConnection.Close();
					}
				}
			}
		}

		/// <summary>
		/// Updates all Dictionaries in the supplied List (parameter)
		/// </summary>
		/// <param name="arrData">A List of dictionaries with the keys as column names</param>
		public void update(List<Dictionary<string, string>> arrData)
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				using (var objTransaction = objConnection.BeginTransaction())
				{
					try
					{
						Log.Debug("=============================================== Begin transaction for updating " + arrData.Count + " items in " + TableName + " ===============================================");
						foreach (Dictionary<string, string> dicData in arrData)
						{
							// Each item is looked up on the transaction's own connection, so rows
							// inserted earlier in this batch are already seen as existing. A
							// missing or malformed "ID" throws, and the whole batch is rolled
							// back.
							if (string.IsNullOrEmpty(getByID(objConnection, new Guid(dicData["ID"].ToString()))["ID"].ToString()))
							{
								this.databaseInsert(dicData, objConnection);
							}
							else
							{
								this.databaseUpdate(dicData, objConnection);
							}
						}
						objTransaction.Commit();
						Log.Debug("=============================================== Committed transaction for updating " + TableName + " ===============================================");
					}
					catch (Exception exUpdate)
					{
						DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("Serious: An error occurred at table.Update(). An update of table {0} was rolled back.", TableName), exUpdate);

						try
						{
							if (objTransaction != null)
							{
								objTransaction.Rollback();
							}
							Log.Debug("=============================================== Rolled back transaction for updating " + TableName + " ===============================================");
						}
						catch (Exception exRollback)
						{
							Log.Debug("=============================================== Rollback FAILED at transaction for updating " + TableName + " ===============================================");
							DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("When rolling back an update of table {0}, an additional error occurred.", TableName), exUpdate);
						}
					}
					finally
					{

						objConnection.Close();
					}
				}
			}
		}

		/// <summary>
		/// Updates the dictionary in the dictionary
		/// </summary>
		/// <param name="dictData">A dictionary, with its keys as column names</param>
		public void update(Dictionary<string, string> dictData)
		{
			lock(_LOCK)
			{
				using (var objConnection = setupConnection(Table.ConnectionString))
				using (var objTransaction = objConnection.BeginTransaction())
				{
					try
					{
						Log.Debug("=============================================== Begin transaction for updating an item in " + TableName + " ===============================================");
						// A missing "ID" key or a value that is not a Guid throws here, which
						// rolls the transaction back.
						var dic = getByID(objConnection, new Guid(dictData["ID"].ToString()));
						if (!string.IsNullOrEmpty(dic["ID"].ToString()))
						{							
							this.databaseUpdate(dictData, objConnection);
						}
						else
						{
							this.databaseInsert(dictData, objConnection);
						}
						objTransaction.Commit();
						Log.Debug("=============================================== Committed transaction for updating " + TableName + " ===============================================");
					}
					catch (Exception exUpdate)
					{
						DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("Serious: An error occurred at table.Update(). An update of table {0} was rolled back.", TableName), exUpdate);

						try
						{
							if (objTransaction != null)
							{
								objTransaction.Rollback();
							}
							Log.Debug("=============================================== Rolled back transaction for updating " + TableName + " ===============================================");
						}
						catch (Exception exRollback)
						{
							Log.Debug("=============================================== Rollback FAILED at transaction for updating " + TableName + " ===============================================");
							DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.SQLITE_TRANSACTION_FAIL, string.Format("When rolling back an update of table {0}, an additional error occurred.", TableName), exUpdate);
						}
					}
					finally
					{

						objConnection.Close();
					}
				}
			}
		}

		private static void VACUUM(SQLiteConnection objConnection)
		{
			using (var cmd = new SQLiteCommand(objConnection))
			{
				cmd.CommandText = "VACUUM";
				cmd.ExecuteNonQuery();
			}
		}

		public static void VACUUM()
		{
			lock(_LOCK)
			{
				// Each file gets its own connection without the attach, because VACUUM only
				// compacts the connection's main database.
				Func<string, SQLiteConnection> getConnection = (DBType) => new SQLiteConnection(new SQLiteConnectionStringBuilder()
				{
					JournalMode = SQLiteJournalModeEnum.Wal,
					DataSource = DBType == "Roaming" ? Table.RoamingDatabaseLocation : Table.LocalDatabaseLocation
				}.ConnectionString);

				// These size lines are written before compaction. The matching lines below give
				// the size afterwards, in KB, rounded down.
				Log.Info("Compressing local database, current size: " + (new System.IO.FileInfo(LocalDatabaseLocation).Length / 1024) + "KB");
				Log.Info("Compressing roaming database, current size: " + (new System.IO.FileInfo(RoamingDatabaseLocation).Length / 1024) + "KB");

				using (var connection = getConnection("Roaming"))
				{
					connection.Open();
					VACUUM(connection);
					connection.Close();
				}

				using (var connection = getConnection("Local"))
				{
					connection.Open();
					VACUUM(connection);
					connection.Close();
				}

				Log.Info("Compressing local database, current size: " + (new System.IO.FileInfo(LocalDatabaseLocation).Length / 1024) + "KB");
				Log.Info("Compressing roaming database, current size: " + (new System.IO.FileInfo(RoamingDatabaseLocation).Length / 1024) + "KB");
			}

		}

		public static System.Version SQLiteVersion
		{
			get
			{
				string sver = "0.0.0.0";
				lock (_LOCK)
				{				
					using (var objConnection = setupConnection(Table.ConnectionString))
					{
						sver = objConnection.ServerVersion;
						objConnection.Close();
					}
				}

				return new System.Version(sver);
			}
		}

		protected bool IsSharedTable
		{
			get
			{
				// A table counts as shared only when it has columns in both files. A table present
				// in just one file is treated as unshared and addressed without a schema prefix.
				return _lstRoamingColumns.Count > 0 && _lstLocalColumns.Count > 0;
			}
		}
	}
}
