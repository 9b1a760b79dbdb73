/*
 * Builds SELECT, INSERT, UPDATE, DELETE, COUNT and MAX statements from a table name and parallel
 * arrays of column names, C# type names and values. It binds each value as an input parameter
 * named from the database's parameter token and the trimmed column name. Overloads without a
 * DbCore create a new one from appSettings for that one call. Overloads that take a DbCore let a
 * caller run several statements on one open connection or transaction. Parameters are always added
 * in the order their placeholders appear in the SQL. This matters because some database types
 * replace named placeholders with positional "?".
 */
using System;
using System.Configuration;
using System.Data;
using System.Database;

namespace ORMap
{
    /// <summary>
    /// ORMaping的数据库操作：每个操作新建数据库连接，执行后关闭
    /// </summary>
    internal class ORMapHelper
    {
        /// <summary>
        /// 按配置文件appSettings中的DatabaseType与ConnectionString创建数据接口
        /// </summary>
        internal static DbCore GetNewDbCore()
        {
            // Enum.Parse throws if the setting is absent or names no DatabaseType member.
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), ConfigurationManager.AppSettings["DatabaseType"]);
            return SelreVik.ORMapHelp.DbHelper.GetNewDbCore(databaseType, ConfigurationManager.AppSettings["ConnectionString"]);
        }

        internal static DataTable GetDataTable(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            DbCore dbCore = GetNewDbCore();
            // The WHERE clause comes only from the given columns. When the built condition is
            // empty, no WHERE is appended.
            DBCommandWrapper cmd = GetCommandWrapper(dbCore, "SELECT * FROM " + strTableName + GetWhereSql(arrColumn, dbCore));
            AddInParameters(dbCore, cmd, "", arrColumn, arrColumnCSharpType, objColumnValue);
            try
            {
                // ExecuteReader does not open the connection itself, so it is opened here. The
                // finally block closes it after Load has read every row into the table.
                dbCore.Open();
                DataTable dt = new DataTable(strTableName);
                dt.Load(dbCore.ExecuteReader(cmd));
                return dt;
            }
            finally
            {
                dbCore.Close();
            }
        }

        internal static int Insert(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            return Insert(GetNewDbCore(), strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        internal static int Insert(DbCore dbCore, string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            string strToken = dbCore.GetCurrentParameterToken;
            // For example, with token "@" and columns {"Id", "Name"} the statement becomes "INSERT
            // INTO Customer (Id, Name) VALUES (@Id, @Name)".
            string strSql = "INSERT INTO " + strTableName + " (" + string.Join(", ", arrColumn) + ") VALUES (" + strToken + string.Join(", " + strToken, arrColumn) + ")";
            DBCommandWrapper cmd = GetCommandWrapper(dbCore, strSql);
            AddInParameters(dbCore, cmd, "", arrColumn, arrColumnCSharpType, objColumnValue);
            return dbCore.ExecuteNonQuery(cmd);
        }

        internal static int Update(string strTableName, string[] arrConditionColumn, string[] arrConditionColumnType, object[] arrConditionColumnValue, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            return Update(GetNewDbCore(), strTableName, arrConditionColumn, arrConditionColumnType, arrConditionColumnValue, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// 更新记录：SET的参数名加前缀Set_，同一字段既被更新又在条件中时两个值各自保留
        /// </summary>
        internal static int Update(DbCore dbCore, string strTableName, string[] arrConditionColumn, string[] arrConditionColumnType, object[] arrConditionColumnValue, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            string strSet = string.Empty;
            for (int i = 0; i < arrColumn.Length; i++)
            {
                // For example, columns {"Name", "Age"} give "Name=@Set_Name, Age=@Set_Age, ". The
                // TrimEnd below then strips the trailing comma and space.
                strSet += arrColumn[i] + "=" + dbCore.GetCurrentParameterToken + "Set_" + arrColumn[i].Trim() + ", ";
            }
            string strSql = "UPDATE " + strTableName + " SET " + strSet.TrimEnd(',', ' ') + GetWhereSql(arrConditionColumn, dbCore);
            DBCommandWrapper cmd = GetCommandWrapper(dbCore, strSql);
            // SET parameters are added before condition parameters because the SET placeholders
            // come first in the SQL. With positional "?" placeholders, reversing the order would
            // bind values to the wrong columns.
            AddInParameters(dbCore, cmd, "Set_", arrColumn, arrColumnCSharpType, objColumnValue);
            AddInParameters(dbCore, cmd, "", arrConditionColumn, arrConditionColumnType, arrConditionColumnValue);
            return dbCore.ExecuteNonQuery(cmd);
        }

        internal static int Delete(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            DbCore dbCore = GetNewDbCore();
            // Unlike Insert, Update and IsExist, Delete has no overload taking a caller's DbCore.
            // It always runs on a fresh connection.
            DBCommandWrapper cmd = GetCommandWrapper(dbCore, "DELETE FROM " + strTableName + GetWhereSql(arrColumn, dbCore));
            AddInParameters(dbCore, cmd, "", arrColumn, arrColumnCSharpType, objColumnValue);
            return dbCore.ExecuteNonQuery(cmd);
        }

        internal static bool IsExist(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            return IsExist(GetNewDbCore(), strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        internal static bool IsExist(DbCore dbCore, string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            DBCommandWrapper cmd = GetCommandWrapper(dbCore, "SELECT COUNT(*) FROM " + strTableName + GetWhereSql(arrColumn, dbCore));
            AddInParameters(dbCore, cmd, "", arrColumn, arrColumnCSharpType, objColumnValue);
            // The row exists when the count of rows matching all the given columns is above zero.
            return Convert.ToInt32(dbCore.ExecuteScalar(cmd)) > 0;
        }

        internal static int GetInt32MaxID(string strTableName, string strField)
        {
            // Convert.ToInt32 throws OverflowException if the maximum is outside the Int32 range.
            return Convert.ToInt32(GetInt64MaxID(strTableName, strField));
        }

        /// <summary>
        /// 字段的最大值，表中没有记录时为0
        /// </summary>
        internal static Int64 GetInt64MaxID(string strTableName, string strField)
        {
            DbCore dbCore = GetNewDbCore();
            object objMax = dbCore.ExecuteScalar(dbCore.GetSqlStringCommandWrapper("SELECT MAX(" + strField + ") FROM " + strTableName));
            return objMax == DBNull.Value ? 0 : Convert.ToInt64(objMax);
        }

        /// <summary>
        /// 增加输入参数：C#类型名与DbType的名称相同时指定该类型，否则不指定
        /// </summary>
        internal static void AddInParameter(DbCore dbCore, DBCommandWrapper cmd, string strColumnName, object objValue, string strColumnCSharpType)
        {
            // This takes the text after the last dot. For example, "System.Int32" gives "Int32", a
            // DbType member, so the parameter is typed Int32. "System.Char" gives "Char", which is
            // not a DbType member, so the parameter stays untyped. A name with no dot is used
            // whole, and the match is case-sensitive.
            string strTypeName = strColumnCSharpType.Substring(strColumnCSharpType.LastIndexOf('.') + 1);
            if (Enum.IsDefined(typeof(DbType), strTypeName))
            {
                cmd.AddInParameter(strColumnName, (DbType)Enum.Parse(typeof(DbType), strTypeName), objValue);
            }
            else
            {
                cmd.AddInParameter(strColumnName, objValue);
            }
        }

        private static string GetWhereSql(string[] arrColumn, DbCore dbCore)
        {
            string strWhere = Common.ConstructWhereCondition(arrColumn, dbCore);
            // An empty condition yields an empty string, so the statement then covers every row.
            return strWhere.Length > 0 ? " WHERE " + strWhere : "";
        }

        /// <summary>
        /// 创建命令，参数符号的处理与ORMaping.GetEntity相同：按顺序以?代替
        /// </summary>
        private static DBCommandWrapper GetCommandWrapper(DbCore dbCore, string strSql)
        {
            DatabaseType databaseType = dbCore.GetCurrentDatabaseType();
            // Only these four types swap named placeholders for "?". MsAccess and the OleDB types
            // keep the token-prefixed names.
            if (databaseType == DatabaseType.Access || databaseType == DatabaseType.Db2 || databaseType == DatabaseType.MSSql || databaseType == DatabaseType.Oracle)
            {
                strSql = Common.ReplaceSqlParameters(strSql, dbCore.GetCurrentParameterToken, "?");
            }
            return dbCore.GetSqlStringCommandWrapper(strSql);
        }

        private static void AddInParameters(DbCore dbCore, DBCommandWrapper cmd, string strPrefix, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue)
        {
            for (int i = 0; i < arrColumn.Length; i++)
            {
                // A null parameter Value is not sent as SQL NULL by ADO.NET providers, so null is
                // replaced by DBNull.Value.
                object value = objColumnValue[i] == null ? DBNull.Value : objColumnValue[i];
                // The name is token, prefix and trimmed column, for example "@Set_Age", matching
                // the placeholders built in Update. The type and value arrays are indexed
                // alongside arrColumn, so they must be at least as long.
                AddInParameter(dbCore, cmd, dbCore.GetCurrentParameterToken + strPrefix + arrColumn[i].Trim(), value, arrColumnCSharpType[i]);
            }
        }
    }
}
