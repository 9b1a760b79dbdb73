/*
 * Creates a DbCore for a database type and connection string, calling ORMap.Common.Prepared first
 * each time.
 */
using System.Database;

namespace SelreVik.ORMapHelp
{
   internal class DbHelper
    {
        internal static DbCore GetNewDbCore(DatabaseType CurrentDatabaseType, string CurrentConnectionString)
        {
            ORMap.Common.Prepared();
            return new DbCore(CurrentDatabaseType, CurrentConnectionString);
        }
    }
}
