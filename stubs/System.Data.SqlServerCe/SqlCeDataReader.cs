// Part of the SQL Server Compact stand-in: reads SQLite rows as the CLR types of the declared
// SQL CE column types (schema.sql), as SQL Server Compact itself returns them.
using System.Collections;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe;

/// <summary>
/// Wraps an SQLite reader and picks each column's CLR type from its declared type name, lower-cased
/// and cut at the first bracket, so "nvarchar(100)" counts as nvarchar. GetFieldType, GetValue,
/// GetValues and both indexers use that type, and any other type keeps SQLite's own. The typed
/// getters, metadata, Read, NextResult and Dispose pass straight to the SQLite reader without
/// conversion.
/// </summary>
public sealed class SqlCeDataReader : DbDataReader
{
    private readonly SqliteDataReader _inner;

    internal SqlCeDataReader(SqliteDataReader inner)
    {
        _inner = inner;
    }

    /// <summary>
    /// The CLR type of a declared column type; null for expressions and other types, which keep
    /// SQLite's own type.
    /// </summary>
    private Type? DeclaredType(int ordinal)
    {
        string name = _inner.GetDataTypeName(ordinal).ToLowerInvariant();
        int bracket = name.IndexOf('(');
        return (bracket < 0 ? name : name[..bracket]).Trim() switch
        {
            "uniqueidentifier" => typeof(Guid),
            "datetime" => typeof(DateTime),
            "bit" => typeof(bool),
            "int" => typeof(int),
            "float" => typeof(double),
            "nvarchar" or "ntext" => typeof(string),
            "image" or "varbinary" => typeof(byte[]),
            _ => null
        };
    }

    public override Type GetFieldType(int ordinal) => DeclaredType(ordinal) ?? _inner.GetFieldType(ordinal);

    public override object GetValue(int ordinal)
    {
        if (_inner.IsDBNull(ordinal))
        {
            return DBNull.Value;
        }

        Type? type = DeclaredType(ordinal);
        if (type == typeof(Guid)) return _inner.GetGuid(ordinal);
        if (type == typeof(DateTime)) return _inner.GetDateTime(ordinal);
        if (type == typeof(bool)) return _inner.GetBoolean(ordinal);
        if (type == typeof(int)) return _inner.GetInt32(ordinal);
        if (type == typeof(double)) return _inner.GetDouble(ordinal);
        if (type == typeof(string)) return _inner.GetString(ordinal);
        return _inner.GetValue(ordinal);
    }

    public override int GetValues(object[] values)
    {
        int count = Math.Min(values.Length, FieldCount);
        for (int i = 0; i < count; i++)
        {
            values[i] = GetValue(i);
        }

        return count;
    }

    public override object this[int ordinal] => GetValue(ordinal);
    public override object this[string name] => GetValue(GetOrdinal(name));

    public override int Depth => _inner.Depth;
    public override int FieldCount => _inner.FieldCount;
    public override bool HasRows => _inner.HasRows;
    public override bool IsClosed => _inner.IsClosed;
    public override int RecordsAffected => _inner.RecordsAffected;

    public override bool GetBoolean(int ordinal) => _inner.GetBoolean(ordinal);
    public override byte GetByte(int ordinal) => _inner.GetByte(ordinal);
    public override long GetBytes(int ordinal, long dataOffset, byte[]? buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    public override char GetChar(int ordinal) => _inner.GetChar(ordinal);
    public override long GetChars(int ordinal, long dataOffset, char[]? buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
    public override DateTime GetDateTime(int ordinal) => _inner.GetDateTime(ordinal);
    public override decimal GetDecimal(int ordinal) => _inner.GetDecimal(ordinal);
    public override double GetDouble(int ordinal) => _inner.GetDouble(ordinal);
    public override float GetFloat(int ordinal) => _inner.GetFloat(ordinal);
    public override Guid GetGuid(int ordinal) => _inner.GetGuid(ordinal);
    public override short GetInt16(int ordinal) => _inner.GetInt16(ordinal);
    public override int GetInt32(int ordinal) => _inner.GetInt32(ordinal);
    public override long GetInt64(int ordinal) => _inner.GetInt64(ordinal);
    public override string GetName(int ordinal) => _inner.GetName(ordinal);
    public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
    public override string GetString(int ordinal) => _inner.GetString(ordinal);
    public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
    public override bool NextResult() => _inner.NextResult();
    public override bool Read() => _inner.Read();
    public override DataTable? GetSchemaTable() => _inner.GetSchemaTable();
    public override IEnumerator GetEnumerator() => _inner.GetEnumerator();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _inner.Dispose();
        }

        base.Dispose(disposing);
    }
}
