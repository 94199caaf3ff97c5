using System.Collections.Concurrent;
using System.IO;
using DB.Data.Connection;
using Microsoft.EntityFrameworkCore;

namespace DB.Client.Context
{
    /// <summary>
    /// roaming.db and local.db come with no schema (no migrations, no .sql): on the first use of a
    /// database file in this process its folder and its tables are created from the model
    /// (EnsureCreated does nothing once the file holds tables).
    /// </summary>
    internal static class ClientDatabase
    {
        private static readonly ConcurrentDictionary<string, bool> ensured = new ConcurrentDictionary<string, bool>();

        public static void EnsureCreated(DbContext context, SqliteInfo info)
        {
            if (ensured.ContainsKey(info.Database)) return;
            lock (ensured)
            {
                if (ensured.ContainsKey(info.Database)) return;
                var folder = Path.GetDirectoryName(Path.GetFullPath(info.Database));
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                context.Database.EnsureCreated();
                ensured[info.Database] = true;
            }
        }
    }
}
