/*
 * Registers a provider factory, then drops and recreates the Customer table through DbCore. It
 * then runs the mapping classes against that table in order: insert two rows, load one by key,
 * update it, and list rows filtered and sorted by Age. Finally it converts the list to a
 * DataTable, saves a changed and extended list, reads the maximum Id and deletes a row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Database;
using MySqlConnector;
using ORMap;

namespace ORMapExample
{
    public class Program
    {
        public static void Main()
        {
            // MariaDB stands in for SQL Server here: its factory is registered under the name DbCore asks for MSSql
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", MySqlConnectorFactory.Instance);

            // DbCore looks the factory up under "System.Data.SqlClient" only when the configured
            // DatabaseType is MSSql. So the registration above must run first and must match the
            // configuration.
            DbCore dbCore = new DbCore(Customer.GetDatabaseType(), Customer.GetConnectionString());
            // No Open call is needed. ExecuteNonQuery opens the closed connection itself and
            // closes it again afterwards.
            dbCore.ExecuteNonQuery(dbCore.GetSqlStringCommandWrapper("DROP TABLE IF EXISTS Customer"));
            dbCore.ExecuteNonQuery(dbCore.GetSqlStringCommandWrapper("CREATE TABLE Customer (Id INT PRIMARY KEY, Name VARCHAR(20), Age INT)"));

            new ORMaping<Customer>(new Customer(1, "ann", 30)).Insert();
            new ORMaping<Customer>(new Customer(2, "bob", 40)).Insert();

            Customer ann = new Customer();
            new ORMaping<Customer>(new Customer(1, null, 0), ann).GetEntity();
            Console.WriteLine("loaded by key: " + ann.Name + ", " + ann.Age);
            Console.WriteLine("updated: " + new ORMaping<Customer>(new Customer(1, "ann", 31)).Update(ann));

            // The condition is keyed by property name. Here it pairs the value 30 with the
            // GREATER_THAN operation passed below.
            ListDictionary condition = new ListDictionary();
            condition.Add("Age", 30);
            List<Customer> list = new ORMaps<Customer, List<Customer>>(new Customer(), new List<Customer>()).GetEntitys(condition, new Operation[] { Operation.GREATER_THAN }, new string[] { "Age" }, new SortDirection[] { SortDirection.DESC });
            foreach (Customer customer in list)
            {
                Console.WriteLine("listed: " + customer.Name + ", " + customer.Age);
            }

            DataTable dt = new ORMaps<Customer, List<Customer>>(new Customer(), list).ToDataTable();
            Console.WriteLine("as a DataTable: " + dt.TableName + ", " + dt.Rows.Count + " rows");

            list[0].Age = 41;
            list.Add(new Customer(3, "cy", 50));
            Console.WriteLine("saved: " + new ORMaps<Customer, List<Customer>>(new Customer(), list).Save());
            Console.WriteLine("max id: " + new ORMaping<Customer>(new Customer()).GetInt32MaxID());
            Console.WriteLine("deleted: " + new ORMaping<Customer>(new Customer(3, null, 0)).Delete());
        }
    }
}
