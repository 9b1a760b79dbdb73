/*
 * Wraps one DbConnection, created from the provider factory registered under the name its
 * DatabaseType maps to, plus an optional transaction. ExecuteNonQuery and ExecuteScalar open the
 * connection if needed and close it only if they opened it. A caller can therefore Open first to
 * run several commands on one connection. ExecuteReader neither opens nor closes, so the caller
 * must Open before it and Close after reading. Every command receives the current transaction.
 */
namespace System.Database
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 数据库操作类：按数据库类型取得提供程序，管理连接与事务，执行命令
    /// </summary>
    public class DbCore
    {
        private DatabaseType _databaseType;
        private DbConnection _connection;
        private DbTransaction _transaction;

        /// <summary>
        /// 由应用程序注册的提供程序工厂创建连接
        /// </summary>
        public DbCore(DatabaseType databaseType, string connectionString)
        {
            _databaseType = databaseType;
            // DbProviderFactories.GetFactory throws ArgumentException when no factory is
            // registered under the name, so the application must register one first.
            _connection = DbProviderFactories.GetFactory(GetProviderInvariantName(databaseType)).CreateConnection();
            _connection.ConnectionString = connectionString;
        }

        /// <summary>
        /// 数据库类型对应的提供程序名称
        /// </summary>
        private static string GetProviderInvariantName(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.MSSql:
                    return "System.Data.SqlClient";
                case DatabaseType.Oracle:
                    return "System.Data.OracleClient";
                case DatabaseType.Db2:
                    return "IBM.Data.DB2";
                default:
                    return "System.Data.OleDb";
            }
        }

        /// <summary>
        /// 当前是否有未结束的事务
        /// </summary>
        public bool IsTransaction
        {
            get { return _transaction != null; }
        }

        /// <summary>
        /// 参数化查询的参数符号
        /// </summary>
        public string GetCurrentParameterToken
        {
            // Oracle parameters are prefixed with ":" and all other types with "@". ORMapHelper
            // builds placeholders and parameter names from this.
            get { return _databaseType == DatabaseType.Oracle ? ":" : "@"; }
        }

        public DatabaseType GetCurrentDatabaseType()
        {
            return _databaseType;
        }

        public void Open()
        {
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
        }

        public void Close()
        {
            // The transaction reference is dropped on close, so IsTransaction reads false
            // afterwards.
            _transaction = null;
            _connection.Close();
        }

        public void BeginTransaction()
        {
            // ADO.NET requires the connection to be open before a transaction can begin.
            _transaction = _connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Commit and rollback dereference _transaction directly. Without an earlier
            // BeginTransaction they throw NullReferenceException.
            _transaction.Commit();
            _transaction = null;
        }

        public void RollbackTransaction()
        {
            _transaction.Rollback();
            _transaction = null;
        }

        public DBCommandWrapper GetSqlStringCommandWrapper(string strSql)
        {
            DbCommand command = _connection.CreateCommand();
            command.CommandText = strSql;
            return new DBCommandWrapper(command);
        }

        public IDataReader ExecuteReader(DBCommandWrapper cmd)
        {
            // The command is given the current transaction, which is null when there is none. The
            // connection must already be open.
            cmd.Command.Transaction = _transaction;
            return cmd.Command.ExecuteReader();
        }

        /// <summary>
        /// 执行语句，返回影响的记录数；连接未打开时打开，执行后关闭
        /// </summary>
        public int ExecuteNonQuery(DBCommandWrapper cmd)
        {
            return Convert.ToInt32(this.Execute(cmd, false));
        }

        /// <summary>
        /// 执行查询，返回第一行第一列的值；连接未打开时打开，执行后关闭
        /// </summary>
        public object ExecuteScalar(DBCommandWrapper cmd)
        {
            return this.Execute(cmd, true);
        }

        private object Execute(DBCommandWrapper cmd, bool isScalar)
        {
            // This records whether the connection was closed on entry. If so, the finally block
            // closes it even when the command throws. A connection the caller opened stays open.
            bool isClosed = _connection.State != ConnectionState.Open;
            try
            {
                this.Open();
                cmd.Command.Transaction = _transaction;
                if (isScalar)
                {
                    return cmd.Command.ExecuteScalar();
                }
                return cmd.Command.ExecuteNonQuery();
            }
            finally
            {
                if (isClosed)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 在本连接与事务中保存实体：主键对应的记录存在时更新与template不同的字段，否则插入这些字段
        /// </summary>
        /// <returns>影响的记录数</returns>
        public int Save<Entity>(Entity template, Entity entity)
        {
            return new ORMap.ORMaping<Entity>(entity).Save(this, template);
        }
    }
}
