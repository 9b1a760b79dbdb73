/*
 * The Member entity that the ORMap library reads (a Description attribute naming the primary key,
 * and static methods for the database type, the connection string and the DbType mapping),
 * together with a helper that rebuilds and reads the Member table directly through MySqlConnector.
 * The static constructor registers MySqlConnector under the SqlClient and OleDb invariant names,
 * so provider lookups by either name produce MySqlConnector objects. Parallel test runs are
 * disabled because every test shares one table and the static CurrentDatabaseType.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Database;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ORMap.Tests
{
    /// <summary>
    /// 测试用实体：表Member，主键Id
    /// </summary>
    [Description("Primary:Id")]
    public class Member
    {
        /// <summary>
        /// GetDatabaseType()返回的类型，测试OleDB类型时改为MsAccess
        /// </summary>
        public static DatabaseType CurrentDatabaseType = DatabaseType.MSSql;

        private int _id;
        private string _name;
        private int _age;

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
        /// The field is read on each call, so changing CurrentDatabaseType affects every map
        /// created afterwards.
        /// </summary>
        public static DatabaseType GetDatabaseType()
        {
            return CurrentDatabaseType;
        }

        public static string GetConnectionString()
        {
            // The same App.config value is used by ORMap and by TestDatabase.Open, so both work on
            // the same database.
            return ConfigurationManager.AppSettings["ConnectionString"];
        }

        /// <summary>
        /// Only Int32 and String are mapped, the two property types Member has; any other name
        /// gives DbType.Object.
        /// </summary>
        public static DbType GetDBTypeByFullName(string strTypeFullName)
        {
            switch (strTypeFullName)
            {
                case "System.Int32":
                    return DbType.Int32;
                case "System.String":
                    return DbType.String;
                default:
                    return DbType.Object;
            }
        }
    }

    /// <summary>
    /// 测试数据库：MariaDB代替SQL Server，由stubs/start-mssql-standin.sh启动
    /// </summary>
    internal static class TestDatabase
    {
        /// <summary>
        /// Runs before TestDatabase is first used. Each test class's constructor calls Reset before
        /// any ORMap code runs, so both names are registered in time.
        /// </summary>
        static TestDatabase()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", MySqlConnectorFactory.Instance);
            DbProviderFactories.RegisterFactory("System.Data.OleDb", MySqlConnectorFactory.Instance);
        }

        /// <summary>
        /// 重建表Member，rows为INSERT的VALUES部分，如"(1,'ann',30)"
        /// </summary>
        internal static void Reset(string rows)
        {
            // Dropping and recreating the table resets schema and data together. rows is
            // concatenated into the SQL as given, and an empty rows skips the INSERT, since
            // "VALUES " with nothing after it is not valid.
            Execute("DROP TABLE IF EXISTS Member");
            Execute("CREATE TABLE Member (Id INT PRIMARY KEY, Name VARCHAR(10), Age INT)");
            if (rows.Length > 0)
            {
                Execute("INSERT INTO Member VALUES " + rows);
            }
        }

        /// <summary>
        /// 表Member的全部记录，按Id排序，如"1 ann 30|2 bob 40"
        /// </summary>
        internal static string Rows()
        {
            string strRows = string.Empty;
            using (MySqlConnection connection = Open())
            {
                MySqlCommand command = new MySqlCommand("SELECT Id, Name, Age FROM Member ORDER BY Id", connection);
                using (MySqlDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // A NULL column reads as DBNull, which concatenates as an empty string,
                        // giving forms like "4  60".
                        strRows += (strRows.Length > 0 ? "|" : "") + dr[0] + " " + dr[1] + " " + dr[2];
                    }
                }
            }
            return strRows;
        }

        internal static Member NewMember(int id, string name, int age)
        {
            Member member = new Member();
            member.Id = id;
            member.Name = name;
            member.Age = age;
            return member;
        }

        /// <summary>
        /// 由键值对创建Hashtable
        /// </summary>
        internal static Hashtable Hash(params object[] pairs)
        {
            Hashtable hash = new Hashtable();
            // Reads the arguments two at a time, so an even count is expected. Hashtable.Add
            // throws on a duplicate key, and the Hashtable's enumeration order is not that of the
            // arguments.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                hash.Add(pairs[i], pairs[i + 1]);
            }
            return hash;
        }

        /// <summary>
        /// 由键值对创建ListDictionary，顺序不变
        /// </summary>
        internal static ListDictionary List(params object[] pairs)
        {
            // Unlike Hash, this keeps insertion order, which the tests need when Operation arrays
            // are matched to conditions by position.
            ListDictionary list = new ListDictionary();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                list.Add(pairs[i], pairs[i + 1]);
            }
            return list;
        }

        private static MySqlConnection Open()
        {
            // Each helper call opens its own connection, separate from any connection ORMap holds.
            MySqlConnection connection = new MySqlConnection(Member.GetConnectionString());
            connection.Open();
            return connection;
        }

        private static void Execute(string strSql)
        {
            // The using block disposes the connection after the single statement, so no connection
            // stays open between calls.
            using (MySqlConnection connection = Open())
            {
                new MySqlCommand(strSql, connection).ExecuteNonQuery();
            }
        }
    }
}
