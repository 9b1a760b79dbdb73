/*
 * Wraps a DbCommand and adds input parameters that the command itself creates, so they belong to
 * the command's own provider. One overload sets an explicit DbType after the value is assigned.
 * The other leaves the type to the provider.
 */
namespace System.Database
{
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 数据库命令的包装类
    /// </summary>
    public class DBCommandWrapper
    {
        private DbCommand _command;

        public DBCommandWrapper(DbCommand command)
        {
            _command = command;
        }

        /// <summary>
        /// 被包装的命令
        /// </summary>
        public DbCommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// 增加指定类型的输入参数
        /// </summary>
        public void AddInParameter(string name, DbType dbType, object value)
        {
            DbParameter parameter = this.CreateParameter(name, value);
            // DbType is set after Value, so the explicit type replaces any type the provider
            // inferred from the value.
            parameter.DbType = dbType;
            _command.Parameters.Add(parameter);
        }

        /// <summary>
        /// 增加输入参数，类型由值决定
        /// </summary>
        public void AddInParameter(string name, object value)
        {
            _command.Parameters.Add(this.CreateParameter(name, value));
        }

        private DbParameter CreateParameter(string name, object value)
        {
            DbParameter parameter = _command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = value;
            return parameter;
        }
    }
}
