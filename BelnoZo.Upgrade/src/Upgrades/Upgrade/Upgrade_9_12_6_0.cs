/*
 * Removes duplicate rows from the roaming database's Permission table, leaving the local database
 * untouched. RoamingUpgrade loads every row through Select and groups rows with the same
 * AccountID, WorkspaceID and Path using PermissionComparer. For each group of more than one row,
 * it builds a DELETE for the ID of the group's key row. The base class's RunQueries then runs
 * these statements against the roaming database, and its result becomes the upgrade result.
 */
using BelnoZo.Upgrade.Upgrades.Upgrade;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace BelnoZo.Upgrade.Upgrades.Upgrade
{
    class Upgrade_9_12_6_0 : VersionUpgrade
    {
        public Upgrade_9_12_6_0(VersionInfo info) : base(info)
        {
        }

        /// <summary>
        /// Nothing changes in the local database, so success is reported.
        /// </summary>
        protected override bool LocalUpgrade()
        {
            return true;
        }

        protected override bool RoamingUpgrade()
        {
            List<string> queries = new List<string>();
            // GroupBy keeps the first row read for each duplicated combination as the group key,
            // so that row's ID is the one deleted, one per group.
            Select()
            .GroupBy(s => s, new PermissionComparer())
            .Where(g => g.Count() > 1)
            .Select(y => y.Key)
            .ToList()
            .ForEach(p =>
            {
                // Single quotes are doubled so the ID stays inside the SQL string literal, for
                // example a'b becomes a''b.
                queries.Add("DELETE FROM Permission WHERE ID = '" + p.ID.Replace("'", "''") + "';");
            });

            return RunQueries(queries, DatabaseType.Roaming);

        }

        /// <summary>
        /// Reads every Permission row from the roaming database into memory, converting all four
        /// columns to strings.
        /// </summary>
        private List<Permission> Select()
        {
            List<Permission> permissions = new List<Permission>();
            using (SQLiteConnection con = new SQLiteConnection(VersionInfo.GetConnectionString(DatabaseType.Roaming)))
            {
                con.Open();

                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Permission";
                    cmd.CommandType = System.Data.CommandType.Text;

                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        permissions.Add(new Permission(
                            Convert.ToString(rdr["ID"]),
                            Convert.ToString(rdr["AccountID"]),
                            Convert.ToString(rdr["WorkspaceID"]),
                            Convert.ToString(rdr["Path"])
                            ));
                    }
                }
            }
            return permissions;
        }

        private class Permission : IEquatable<Permission>
        {
            public string ID;
            public string AccountID;
            public string WorkspaceID;
            public string Path;

            public Permission(string id, string accountid, string workspaceid, string path)
            {
                ID = id;
                AccountID = accountid;
                WorkspaceID = workspaceid;
                Path = path;
            }

            public bool Equals(Permission perm)
            {
                return AccountID.Equals(perm.AccountID) && WorkspaceID.Equals(perm.WorkspaceID) && Path.Equals(perm.Path);
            }
        }

        private class PermissionComparer : IEqualityComparer<Permission>
        {
            public bool Equals(Permission x, Permission y)
            {
                return x.AccountID.Equals(y.AccountID) && x.WorkspaceID.Equals(y.WorkspaceID) && x.Path.Equals(y.Path);
            }

            /// <summary>
            /// Hashes the same three fields that Equals compares, so equal rows get equal hashes:
            /// ((17*23 + account)*23 + workspace)*23 + path.
            /// </summary>
            public int GetHashCode(Permission obj)
            {
                int hash = 17;
                hash = hash * 23 + obj.AccountID.GetHashCode();
                hash = hash * 23 + obj.WorkspaceID.GetHashCode();
                hash = hash * 23 + obj.Path.GetHashCode();
                return hash;
            }
        }
    }
}
