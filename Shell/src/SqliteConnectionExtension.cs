using Microsoft.Data.Sqlite;

namespace Shell
{
    public static class SqliteConnectionExtension
    {
        public static bool ChangePassword(this SqliteConnection pConnection, string pNewPassword)
        {
            SqliteCommand cmd = pConnection.CreateCommand();
            cmd.CommandText = $"SELECT quote($newPassword);";
            cmd.Parameters.AddWithValue("$newPassword", pNewPassword);
            cmd.CommandText = $"PRAGMA rekey = {(string)cmd.ExecuteScalar()}";
            cmd.Parameters.Clear();


            cmd.ExecuteNonQuery();
            return true;
        }
    }
}
