using System;
using System.Data.SQLite;

namespace DB.Data.Connection
{
    public static class SQLiteConnectionExtension
    {
        public static void ChangePassword(this SQLiteConnection pConnection, string pNewPassword)
        {
            var lCmd = pConnection.CreateCommand();
            lCmd.CommandText = "SELECT quote($newPassword);";
            lCmd.Parameters.AddWithValue("$newPassword", pNewPassword);
            // Replaces the encryption key of the open database with the new password.
            lCmd.CommandText = "PRAGMA rekey = "+ (String)lCmd.ExecuteScalar();
            lCmd.Parameters.Clear();
            lCmd.ExecuteNonQuery();
        }
    }
}
