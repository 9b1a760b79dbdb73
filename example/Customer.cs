/*
 * Customer is a plain entity with three properties, each backed by its own private field. Its
 * static methods supply settings from appSettings: the database type, parsed by enum name, and the
 * connection string. A third method maps a CLR type's full name to a DbType. Enum.Parse throws if
 * the DatabaseType setting is missing or is not a member name.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Database;

namespace ORMapExample
{
    /// <summary>
    /// 实体类：表名为类名，每个属性对应一列，值存于私有字段"_"+小写属性名，主键由Description声明
    /// </summary>
    [Description("Primary:Id")]
    public class Customer
    {
        private int _id;
        private string _name;
        private int _age;

        public Customer()
        {
        }

        public Customer(int id, string name, int age)
        {
            _id = id;
            _name = name;
            _age = age;
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Age
        {
            get { return _age; }
            set { _age = value; }
        }

        /// <summary>
        /// ORMaps使用的数据库类型
        /// </summary>
        public static DatabaseType GetDatabaseType()
        {
            return (DatabaseType)Enum.Parse(typeof(DatabaseType), ConfigurationManager.AppSettings["DatabaseType"]);
        }

        /// <summary>
        /// ORMaps使用的连接串
        /// </summary>
        public static string GetConnectionString()
        {
            return ConfigurationManager.AppSettings["ConnectionString"];
        }

        /// <summary>
        /// ORMaps为参数指定的DbType，Object表示不指定
        /// </summary>
        public static DbType GetDBTypeByFullName(string strTypeFullName)
        {
            // Only two names get a specific type. For example, "System.Int32" gives DbType.Int32
            // and "System.String" gives DbType.String. Any other name, such as "System.Decimal",
            // falls through to DbType.Object.
            if (strTypeFullName == "System.Int32")
            {
                return DbType.Int32;
            }
            if (strTypeFullName == "System.String")
            {
                return DbType.String;
            }
            return DbType.Object;
        }
    }
}
