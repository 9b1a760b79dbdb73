/*
 * Database kinds. DbCore maps MSSql, Oracle and Db2 to providers, and every other kind to OleDb.
 */
namespace System.Database
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DatabaseType
    {
        MSSql,
        Oracle,
        Access,
        Db2,
        MsAccess,
        OleDBAccess2007,
        OleDBBase,
        OleDBExcel2007
    }
}
