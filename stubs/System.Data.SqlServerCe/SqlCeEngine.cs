// Stand-in for SQL Server Compact's SqlCeEngine (Windows-only native code, not served).
// A .zsdf file here is an SQLite file; see SqlCeConnection and schema.sql.
namespace System.Data.SqlServerCe;

/// <summary>
/// Holds the connection string of one database file. The program only creates and disposes it.
/// </summary>
public sealed class SqlCeEngine : IDisposable
{
    public SqlCeEngine(string connectionString)
    {
        LocalConnectionString = connectionString;
    }

    public string LocalConnectionString { get; set; }

    public void Dispose()
    {
    }
}
