namespace DB.Data.Connection
{
    /// <summary>
    /// Connection info of a SQLite database (SqliteInfo); BraberiaContext picks the SQLite provider
    /// for it.
    /// </summary>
    public interface ISqlLiteInfo : IDbInfo
    {
    }
}
