/*
 * Declares enumerations that name data providers, database kinds, metadata collections and options
 * for copying, schema names and transactions, plus a holder of three static string-to-integer
 * dictionaries; none of it has logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;

using System.Data.Common;

/// <summary>
/// Lives outside the namespace; its three fields have no initializer, so each stays null until some
/// code assigns a dictionary.
/// </summary>
internal class NameLookups
{
    internal static Dictionary<string, int> ProviderIds;
    internal static Dictionary<string, int> DatabaseTypeIds;
    internal static Dictionary<string, int> MetaDataTypeIds;
}
namespace JalbeTra
{
    public enum DataProvider
    {
        SqlClient,
        OracleClient,
        Odbc,
        OleDb,
        Oracle,
        Sybase,
        MySql,
        MyDirect,
        PostgreSql,
        PostgreSqlDirect,
        Firebird,
        Pervasive,
        DB2,
        VistaDB,
        SybaseDataDirect,
        InterSystemsCache,
        Advantage,
    }

    /// <summary>
    /// Backed by short with implicit values counting up from zero, so SchemaAndData is 0 and is the
    /// default of an unset field.
    /// </summary>
    public enum CopyOptions : short
    {
        SchemaAndData,
        SchemaOnly,
        ReplaceRows,
        MergeRows,
        InsertRows,
        UpdateRows,
        AppendPreserveVersionField
    }

    public enum CopyModes
    {
        AllowReadOnlyFiles
    }

    /// <summary>
    /// Unknown comes last, so its value is 15.
    /// </summary>
    public enum DatabaseType 
    {
        Advantage,
        dBASE,
        DB2,
        Firebird,
        InterSystemsCache,
        Access,
        MySql,
        Oracle,
        Pervasive,
        PostgreSql,
        Progress,
        SqlServer,
        Sybase,
        VistaDB,
        VisualFoxPro,
        Unknown
    }

    public enum MetaDataType
    {
        MetaDataCollections,
        Columns,
        Databases,
        DataSourceInformation,
        DataTypes,
        ForeignKeys,
        IndexColumns,
        Indexes,
        PrimaryKeys,
        Procedures,
        ProcedureParameters,
        Restrictions,
        ReservedWords,
        Tables,
        Views,
        ViewColumns,
        UserDefinedTypes,
        Users
    }

    /// <summary>
    /// Preserve is 0 and therefore the default.
    /// </summary>
    public enum SchemaOptions : short
    {
        Preserve,
        Drop,
        IncludeInTableName
    }

    public enum TransactionModes : short
    {
        None,
        Table
    }
}
