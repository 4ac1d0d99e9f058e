// Stand-in for SQL Server Compact's SqlCeConnection (Windows-only native code, not served).
// It hands on to Microsoft.Data.Sqlite: a .zsdf file here is an SQLite file whose tables follow
// schema.sql. Values are read back as the CLR types of the declared SQL CE column types, so
// uniqueidentifier, datetime and bit columns fill Guid, DateTime and bool properties.
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe;

public sealed class SqlCeConnection : DbConnection
{
    private readonly SqliteConnection _inner;

    /// <summary>
    /// Takes "Data Source=file". The file must exist, as with SQL Server Compact.
    /// </summary>
    public SqlCeConnection(string connectionString)
    {
        var given = new SqliteConnectionStringBuilder(connectionString);
        _inner = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = given.DataSource,
            Mode = SqliteOpenMode.ReadWrite,
            Pooling = false
        }.ToString());
    }

    [AllowNull]
    public override string ConnectionString
    {
        get => _inner.ConnectionString;
        set => _inner.ConnectionString = value;
    }

    public override string Database => _inner.Database;
    public override string DataSource => _inner.DataSource;
    public override string ServerVersion => _inner.ServerVersion;
    public override ConnectionState State => _inner.State;

    public override void ChangeDatabase(string databaseName) => _inner.ChangeDatabase(databaseName);
    public override void Open() => _inner.Open();
    public override void Close() => _inner.Close();

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _inner.BeginTransaction(isolationLevel);

    protected override DbCommand CreateDbCommand() => new SqlCeCommand(_inner.CreateCommand(), this);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _inner.Dispose();
        }

        base.Dispose(disposing);
    }
}

/// <summary>
/// Runs its text on the SQLite connection and wraps the reader in SqlCeDataReader.
/// </summary>
public sealed class SqlCeCommand : DbCommand
{
    private readonly SqliteCommand _inner;
    private DbConnection? _connection;

    internal SqlCeCommand(SqliteCommand inner, DbConnection connection)
    {
        _inner = inner;
        _connection = connection;
    }

    [AllowNull]
    public override string CommandText
    {
        get => _inner.CommandText;
        set => _inner.CommandText = value;
    }

    public override int CommandTimeout
    {
        get => _inner.CommandTimeout;
        set => _inner.CommandTimeout = value;
    }

    public override CommandType CommandType
    {
        get => _inner.CommandType;
        set => _inner.CommandType = value;
    }

    public override bool DesignTimeVisible
    {
        get => _inner.DesignTimeVisible;
        set => _inner.DesignTimeVisible = value;
    }

    public override UpdateRowSource UpdatedRowSource
    {
        get => _inner.UpdatedRowSource;
        set => _inner.UpdatedRowSource = value;
    }

    protected override DbConnection? DbConnection
    {
        get => _connection;
        set => _connection = value;
    }

    protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

    protected override DbTransaction? DbTransaction
    {
        get => _inner.Transaction;
        set => _inner.Transaction = (SqliteTransaction?)value;
    }

    public override void Cancel() => _inner.Cancel();
    public override int ExecuteNonQuery() => _inner.ExecuteNonQuery();
    public override object? ExecuteScalar() => _inner.ExecuteScalar();
    public override void Prepare() => _inner.Prepare();

    protected override DbParameter CreateDbParameter() => _inner.CreateParameter();

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlCeDataReader(_inner.ExecuteReader(behavior));

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _inner.Dispose();
        }

        base.Dispose(disposing);
    }
}
