/*
 * Maps an entity class to a database table through reflection: the table name is the entity's
 * runtime class name, the columns are its public properties, and values are read and written
 * through private instance fields whose names come from Common.GetFormatEntityPrivateField. The
 * constructor pairs a template entity with a list to fill or save, and asks the Entity type for
 * its database type and connection string through static methods invoked by name. The query
 * overloads turn a ListDictionary of property names and values into aligned arrays of condition
 * columns, CLR type names and values. They build a SELECT with WHERE and ORDER BY text from
 * Common, bind one parameter per condition, and append one new entity per result row to the list.
 * Save writes every list item inside one transaction, and ToDataTable copies the list into a
 * DataTable with one column per property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Database;
using System.Database.Extend;
using SelreVik.ORMapHelp;


namespace ORMap
{
    /// X轻量级程序架构之 O/R Mapping 的功能实现
    /// <summary> 
    /// 功能：ORMap
    /// </summary> 
    public class ORMaps<Entity, Entitys> where Entitys : IList
    {
        #region 构造方法

        /// <summary>
        /// Template instance. Only its runtime type matters for the table name, the properties,
        /// field lookup and creating new instances, and Save passes it to DbCore.Save as the first
        /// argument.
        /// </summary>
        private Entity _entity;

        /// <summary>
        /// The caller's list. Queries append to it and Save and ToDataTable read it; it is never
        /// cleared here, so results of several queries accumulate. Example: a list holding 2 items
        /// plus a query returning 3 rows leaves 5 items.
        /// </summary>
        private Entitys _entitys;

        /// <summary>
        /// Set once in the constructor from the Entity type and used whenever this class creates
        /// its own DbCore.
        /// </summary>
        internal DatabaseType CurrentDatabaseType;
        internal string CurrentConnectionString;


        /// <summary>
        /// InitDatabaseParams runs here, so construction already fails if the Entity type lacks the
        /// static methods it invokes by name.
        /// </summary>
        public ORMaps(Entity entity, Entitys entitys)
        {
            _entity = entity;
            _entitys = entitys;
            this.InitDatabaseParams();
        }

        internal DatabaseType GetCurrentDatabaseType()
        {
            Type t = typeof(Entity);
            // With a null target and no arguments, InvokeMember can only reach a static,
            // parameterless GetDatabaseType on Entity. The boxed result is unboxed, so it must
            // really be a DatabaseType.
            object objReturn = t.InvokeMember("GetDatabaseType", BindingFlags.InvokeMethod, null, null, new object[0]);
            return (DatabaseType)objReturn;
        }
        internal string GetCurrentConnectionString()
        {
            Type t = typeof(Entity);
            object objReturn = t.InvokeMember("GetConnectionString", BindingFlags.InvokeMethod, null, null, new object[0]);
            // ToString throws if GetConnectionString returns null.
            return objReturn.ToString();

        }
        internal void InitDatabaseParams()
        {
            CurrentDatabaseType = GetCurrentDatabaseType();
            CurrentConnectionString = GetCurrentConnectionString();
        }

        internal DbType GetDBTypeByFullName(string strTypeFullName)
        {
             Type t = typeof(Entity);
             // The mapping from a CLR full type name such as System.Int32 to a DbType is left to a
             // static GetDBTypeByFullName on Entity. AddInParameter treats DbType.Object from it
             // as "bind without an explicit type".
             object objReturn = t.InvokeMember("GetDBTypeByFullName", BindingFlags.InvokeMethod, null, null, new object[] { strTypeFullName });
            return (DbType)objReturn;
        }

        #endregion


        #region 取出对象 GetEntitys

        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="list">存取对象的实体属性名集合</param>
        /// <returns>取出的对象</returns>
        public Entitys GetEntitys(ListDictionary list)
        {
            // Every condition uses Operation.EQUAL.
            return this.GetEntitys(list, Operation.EQUAL);
        }

        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="list">存取对象的实体属性名集合</param>
        /// <param name="operate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <returns>取出的对象</returns>
        public Entitys GetEntitys(ListDictionary list, Operation operate)
        {
            // One operator per dictionary entry, all the same. The array is positional, so
            // operator i pairs with condition i.
            Operation[] arrOperate = new Operation[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                arrOperate[i] = operate;
            }
            return this.GetEntitys(list, arrOperate);
        }

        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="list">存取对象的实体属性名集合</param>
        /// <param name="arrOperate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <returns>取出的对象</returns>
        public Entitys GetEntitys(ListDictionary list, Operation[] arrOperate)
        {
            // Empty sort arrays, so the ORDER BY text is whatever ConstructOrderBySql builds for
            // no columns.
            return this.GetEntitys(list, arrOperate, new string[0], new SortDirection[0]);
        }


        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="listColAndValue">存取对象的实体属性名集合</param>
        /// <param name="arrOperate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <param name="arrSortColumn">如果执行SELECT此值用于指定排序列</param>
        /// <param name="arrSort">如果执行SELECT此值用于指定排序列的排序顺序</param>
        /// <returns>取出的对象</returns>
        public Entitys GetEntitys(ListDictionary listColAndValue, Operation[] arrOperate, string[] arrSortColumn, SortDirection[] arrSort)
        {
            // The arrays below line up by index: condition name i, its CLR type name i and its
            // value i.
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            // Keeps only keys that exactly match a property name (case-sensitive), in dictionary
            // order. Example: keys {Name, Foo, Id} on an entity with Id and Name properties give
            // {Name, Id}.
            string[] arrColumn = this.GetColumnsName(listColAndValue);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(listColAndValue, arrColumn);

            // This path creates, opens and closes its own connection.
            return GetEntitys(strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn, arrOperate, arrSortColumn, arrSort);
        }

        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="dbCore">数据库操作类实体</param>
        /// <param name="listColAndValue">存取对象的实体属性名集合</param>
        /// <param name="arrOperate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <param name="arrSortColumn">如果执行SELECT此值用于指定排序列</param>
        /// <param name="arrSort">如果执行SELECT此值用于指定排序列的排序顺序</param>
        /// <returns>取出的对象</returns>
        public Entitys GetEntitys(DbCore dbCore, ListDictionary listColAndValue, Operation[] arrOperate, string[] arrSortColumn, SortDirection[] arrSort)
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrColumn = this.GetColumnsName(listColAndValue);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(listColAndValue, arrColumn);

            // Runs on the caller's DbCore, which this path neither opens nor closes. The caller
            // must have it open and can run several queries, or a transaction, on it.
            return GetEntitys(dbCore, strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn, arrOperate, arrSortColumn, arrSort);
        }

        #endregion

        #region 把对象转换为数据表

        /// <summary> 
        /// 把对象转换为数据表
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable ToDataTable()
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrAllColumnTypeFullName = this.GetColumnsTypeFullName(arrAllColumn);

            // The table is named after the entity class.
            DataTable dt = new DataTable(strTableName);
            for (int i = 0; i < arrAllColumn.Length; i++)
            {
                string s = arrAllColumn[i];
                // Type.GetType resolves a bare full name only for types in mscorlib or the calling
                // assembly. Otherwise it returns null, and the column falls back to the DataColumn
                // default type, string.
                Type type = Type.GetType(arrAllColumnTypeFullName[i]);
                DataColumn dc;
                if (type != null)
                {
                    dc = new DataColumn(s, type);
                }
                else
                {
                    dc = new DataColumn(s);
                }
                dt.Columns.Add(dc);
            }
            // Only the schema exists at this point, so the table starts with no pending changes;
            // the rows added below keep RowState Added.
            dt.AcceptChanges();
            for (int i = 0; i < this._entitys.Count; i++)
            {
                DataRow dr = dt.NewRow();
                // Each list item is cast to Entity, so the list must hold only Entity instances.
                Entity entity = (Entity)_entitys[i];
                for (int j = 0; j < arrAllColumn.Length; j++)
                {
                    Type structType = entity.GetType();
                    // Values come from the private instance field named by
                    // GetFormatEntityPrivateField, not from the property getter. A property
                    // without such a field gives a null FieldInfo here, and GetValue then throws.
                    FieldInfo myField = structType.GetField(this.GetFormatEntityPrivateField(arrAllColumn[j]), BindingFlags.NonPublic | BindingFlags.Instance);
                    dr[arrAllColumn[j]] = myField.GetValue(entity);
                }
                dt.Rows.Add(dr);
            }

            return dt;
        }

        #endregion

        #region 把对象存储到数据库

        /// <summary> 
        /// 把对象存储到数据库
        /// </summary>
        /// <returns>操作数据库影响的记录数</returns>
        public int Save()
        {
            // Declared outside the try so the catch can roll back and close.
            DbCore dbCore = null;
            try
            {
                int AffectRows = 0;
                // A new DbCore per call, so the whole list goes through one connection and one
                // transaction.
                dbCore = SelreVik.ORMapHelp.DbHelper.GetNewDbCore(this.CurrentDatabaseType, this.CurrentConnectionString);
                dbCore.Open();
                dbCore.BeginTransaction();
                foreach (Entity _entity in _entitys)
                {
                    // this._entity is the template and the loop variable is the list item.
                    // Affected counts are summed; for example, 3 items each touching 1 row return
                    // 3.
                    AffectRows += dbCore.Save(this._entity, _entity);
                }
                // The commit happens only after every item has saved, so an exception from any
                // item leaves nothing committed.
                dbCore.CommitTransaction();
                dbCore.Close();
                return AffectRows;
            }
            catch (Exception ex)
            {
                if (dbCore != null)
                {
                    // IsTransaction covers the case where Open or BeginTransaction threw before a
                    // transaction existed, so there is nothing to roll back.
                    if (dbCore.IsTransaction)
                    {
                        dbCore.RollbackTransaction();
                    }
                    dbCore.Close();
                }
                // Rethrows after cleanup; callers get the failure and never a partial count.
                throw ex;
            }
        }

        #endregion

        /// <summary> 
        /// 增加输入参数
        /// </summary>
        /// <param name="dbCore">数据库操作类实体</param>
        /// <param name="cmd">DBCommandWrapper对象</param>
        /// <param name="strColumnName">列名</param>
        /// <param name="objValue">参数值</param>
        /// <param name="strColumnCSharpType">参数值类型</param>
        internal void AddInParameter(DbCore dbCore, DBCommandWrapper cmd, string strColumnName, object objValue, string strColumnCSharpType)
        {
            //IN与NOT IN的值列表：每个值一个参数，参数名为列名_序号
            string[] arrValue = objValue as string[];
            // A string[] value is the list for IN or NOT IN. Example: with a name of token+"Id"
            // and values {"5","7"}, it recurses to bind token+"Id_0" and token+"Id_1". Each
            // element is typed from the same property type name.
            if (arrValue != null)
            {
                for (int i = 0; i < arrValue.Length; i++)
                {
                    this.AddInParameter(dbCore, cmd, strColumnName + "_" + i, arrValue[i], strColumnCSharpType);
                }
                // Returning here keeps the array itself from also being bound as one value.
                return;
            }
            DbType dbType = GetDBTypeByFullName(strColumnCSharpType);
            // DbType.Object from the Entity mapping means no specific type is known, so the
            // untyped overload is used.
            if (dbType != DbType.Object)
            {
                cmd.AddInParameter(strColumnName, dbType, objValue);
            }
            else
            {
                cmd.AddInParameter(strColumnName, objValue);
            }
        }

        #region 私有方法

        /// <summary>
        /// 获正获取值的表名，默认是取类名
        /// </summary>
        /// <returns>表名</returns>
        private string GetTableName()
        {
            // The runtime class name of the template is concatenated straight into the SELECT
            // text, so the class and table names must be the same.
            return _entity.GetType().Name;
        }


        /// <summary>
        /// 把列名转为存储列名的字段名
        /// </summary>
        /// <param name="strField">列名</param>
        /// <returns>存储列名的字段名</returns>
        private string GetFormatEntityPrivateField(string strField)
        {
            // Must produce the field names the entity classes actually declare. ToDataTable,
            // GetColumnsAllValue and both row readers depend on it.
            return Common.GetFormatEntityPrivateField(strField);
        }

        /// <summary> 
        /// 获取所有的列名
        /// </summary>
        /// <returns>列名列表</returns>
        private ArrayList GetColumnsNameReturnArrayList()
        {
            // Same names as GetColumnsName, but returned as an ArrayList trimmed to its count.
            ArrayList arrayList = new ArrayList();
            PropertyInfo[] propertyInfos = _entity.GetType().GetProperties();
            for (int i = 0, j = propertyInfos.Length; i < j; i++)
            {
                arrayList.Add(propertyInfos[i].Name);
            }
            arrayList.TrimToSize();
            return arrayList;
        }

        /// <summary> 
        /// 获取所有的列名
        /// </summary>
        /// <returns>列名数组</returns>
        private string[] GetColumnsName()
        {
            // Every property returned by GetProperties (public instance and static) counts as a
            // column. The order is whatever reflection returns, which is not guaranteed to be
            // declaration order.
            PropertyInfo[] propertyInfos = _entity.GetType().GetProperties();
            int Length = propertyInfos.Length;
            string[] strPropertyNames = new string[Length];
            for (int i = 0; i < Length; i++)
            {
                strPropertyNames[i] = propertyInfos[i].Name;
            }
            return strPropertyNames;
        }

        /// <summary> 
        /// 获取哈希表中存在的列名
        /// </summary>
        /// <param name="hash">哈希表名</param>
        /// <returns>列名数组</returns>
        private string[] GetColumnsName(Hashtable hash)
        {
            ArrayList arrayList = new ArrayList();
            string[] arrColumns = GetColumnsName();
            // Hashtable enumeration order is unspecified, so, unlike the ListDictionary overload,
            // the result does not follow insertion order. Keys that don't exactly match a property
            // name are dropped.
            foreach (DictionaryEntry de in hash)
            {
                for (int i = 0; i < arrColumns.Length; i++)
                {
                    if (arrColumns[i] == de.Key.ToString())
                    {
                        arrayList.Add(de.Key);
                        break;
                    }
                }
            }
            arrayList.TrimToSize();

            string[] arrReturn = new string[arrayList.Count];
            arrayList.CopyTo(arrReturn, 0);
            return arrReturn;
        }

        /// <summary> 
        /// 获取ListDictionary中存在的列名(顺序是ListDictionary中列的顺序)
        /// </summary>
        /// <param name="list">哈希表名ListDictionary</param>
        /// <returns>列名数组</returns>
        private string[] GetColumnsName(ListDictionary list)
        {
            ArrayList arrayList = new ArrayList();
            string[] arrColumns = GetColumnsName();
            // Case-sensitive match against the property names. Unmatched keys are dropped without
            // an error, and since dictionary keys are unique a name cannot appear twice.
            foreach (DictionaryEntry de in list)
            {
                for (int i = 0; i < arrColumns.Length; i++)
                {
                    if (arrColumns[i] == de.Key.ToString())
                    {
                        arrayList.Add(de.Key);
                        break;
                    }
                }
            }
            arrayList.TrimToSize();

            string[] arrReturn = new string[arrayList.Count];
            arrayList.CopyTo(arrReturn, 0);
            return arrReturn;
        }

        /// <summary> 
        /// 获取所有列的类型全称（如System.Int32）
        /// </summary>
        /// <returns>类型列表数组</returns>
        private string[] GetColumnsTypeFullName()
        {
            // Full type names in GetProperties order. They line up with GetColumnsName only as
            // long as both calls see the properties in the same order.
            PropertyInfo[] propertyInfos = _entity.GetType().GetProperties();
            int Length = propertyInfos.Length;
            string[] types = new string[Length];
            for (int i = 0; i < Length; i++)
            {
                types[i] = propertyInfos[i].PropertyType.FullName;
            }
            return types;
        }

        /// <summary> 
        /// 获取传进的列名的类型全名列表（只支持当前对象包含的类型，如System.Int32）
        /// </summary>
        /// <returns>类型列表数组</returns>
        private string[] GetColumnsTypeFullName(string[] arrColumn)
        {
            PropertyInfo[] propertyInfos = _entity.GetType().GetProperties();
            int arrColumnLength = arrColumn.Length;
            string[] types = new string[arrColumnLength];
            int propertyInfosCount = propertyInfos.Length;

            for (int i = 0; i < arrColumnLength; i++)
            {
                for (int j = 0; j < propertyInfosCount; j++)
                {
                    // Unlike GetColumnsName, this comparison is case-insensitive. A name with no
                    // matching property leaves null at its index.
                    if (arrColumn[i].ToLower() == propertyInfos[j].Name.ToLower())
                    {
                        types[i] = propertyInfos[j].PropertyType.FullName;
                        break;
                    }
                }
            }
            return types;
        }




        /// <summary>
        /// 获取列的所有值
        /// </summary>
        /// <returns>列值数组</returns>
        private object[] GetColumnsAllValue()
        {
            // Reads the template's own private fields, one per property, in the order
            // GetColumnsName returns. A property without a matching field makes GetValue throw on
            // a null FieldInfo.
            Type typInfo = _entity.GetType();
            PropertyInfo[] propertyInfos = _entity.GetType().GetProperties();
            int Length = propertyInfos.Length;
            string[] strPropertyNames = this.GetColumnsName();
            object[] objValue = new object[Length];
            for (int i = 0; i < Length; i++)
            {
                string fieldName = this.GetFormatEntityPrivateField(strPropertyNames[i]);
                FieldInfo myField = typInfo.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
                objValue[i] = myField.GetValue(_entity);
            }
            return objValue;
        }

        /// <summary> 
        /// 从哈希表中取出传进的列名的值(顺序是与传进的列名一样)
        /// </summary>
        /// <param name="hash">哈希表</param>
        /// <param name="arrColumn">列名</param>
        /// <returns>列值数组</returns>
        private object[] GetColumnsAllValue(Hashtable hash, string[] arrColumn)
        {
            int num = arrColumn.Length;
            object[] arrValue = new object[num];
            for (int i = 0; i < num; i++)
            {
                // The Hashtable indexer gives null for a missing key.
                arrValue[i] = hash[arrColumn[i]];
            }
            return arrValue;
        }
        /// <summary> 
        /// 从ListDictionary中取出传进的列名的值(顺序是与传进的列名一样)
        /// </summary>
        /// <param name="list">列名和相应的值键对列表</param>
        /// <param name="arrColumn">列名</param>
        /// <returns>列值数组</returns>
        private object[] GetColumnsAllValue(ListDictionary list, string[] arrColumn)
        {
            int num = arrColumn.Length;
            object[] arrValue = new object[num];
            for (int i = 0; i < num; i++)
            {
                // An absent key and a key holding null both give null here. The query overloads
                // later bind null as DBNull.Value.
                arrValue[i] = list[arrColumn[i]];
            }
            return arrValue;
        }

        #endregion
        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="strTableName">表</param>
        /// <param name="arrColumn">列名数组</param>
        /// <param name="arrColumnCSharpType">列类型数组（如：System.Int32）</param>
        /// <param name="objColumnValue">列值数组</param>
        /// <param name="arrAllColumn">所有列名数组</param>
        /// <param name="arrOperate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <param name="arrSortColumn">如果执行SELECT此值用于指定排序列</param>
        /// <param name="arrSort">如果执行SELECT此值用于指定排序列的排序顺序</param>
        /// <returns>取出的对象</returns>
        private Entitys GetEntitys(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue, string[] arrAllColumn, Operation[] arrOperate, string[] arrSortColumn, SortDirection[] arrSort)
        {
            // This overload owns its DbCore and opens and closes it itself.
            DbCore dbCore = SelreVik.ORMapHelp.DbHelper.GetNewDbCore(this.CurrentDatabaseType, this.CurrentConnectionString);//创建数据库操作实体

            string strSql = "SELECT * FROM " + strTableName;
            // Keeps the original array, because ConstructWhereCondition takes arrColumn by ref and
            // may replace it, while the types and values stay indexed by the original order.
            string[] arrConditionColumn = arrColumn;
            string strWhere = ORMap.Common.ConstructWhereCondition(ref arrColumn, dbCore, arrOperate, objColumnValue);
            string strOrderBy = ORMap.Common.ConstructOrderBySql(arrSortColumn, arrSort);
            // No WHERE keyword when the condition text is empty. strOrderBy is appended without a
            // separator, so it must start with its own space or be empty.
            strSql = strSql + (strWhere.Length > 0 ? " WHERE " + strWhere : "") + strOrderBy;

            // For the Access, dBase and Excel OLE DB types, ReplaceSqlParameters rewrites
            // token-prefixed names in the SQL to "?". With positional placeholders, the parameters
            // added below must follow the order in which the names appear in the text.
            if (dbCore.GetCurrentDatabaseType() == DatabaseType.MsAccess || dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBAccess2007 ||
                dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBBase || dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBExcel2007)
            { strSql = ORMap.Common.ReplaceSqlParameters(strSql, dbCore.GetCurrentParameterToken, "?"); }

            DBCommandWrapper cmd = dbCore.GetSqlStringCommandWrapper(strSql);

            for (int j = 0; j < arrColumn.Length; j++)
            {
                // Token plus the trimmed column name; it must equal the name used in the WHERE
                // text for that condition.
                string strColumnName = dbCore.GetCurrentParameterToken + arrColumn[j].Trim();
                // Maps a possibly rewritten column back to its slot in the original array. A name
                // that is not found gives -1, and the next line throws.
                int index = Array.IndexOf(arrConditionColumn, arrColumn[j]);
                // null becomes DBNull.Value so the parameter carries SQL NULL; a string[] passes
                // through for AddInParameter to expand.
                object columnValue = objColumnValue[index] == null ? DBNull.Value : objColumnValue[index];
                string strColumnCSharpType = arrColumnCSharpType[index];

                AddInParameter(dbCore, cmd, strColumnName, columnValue, strColumnCSharpType);
            }

            try
            {
                dbCore.Open();
                IDataReader dr = dbCore.ExecuteReader(cmd);
                while (dr.Read())
                {
                    //创建实体
                    Entity _entityReturn = (Entity)Assembly.Load(this._entity.GetType().Assembly.FullName).CreateInstance(this._entity.GetType().FullName);
                    // Every property name is read from the row by name, so the result needs a
                    // column per property; a failed read lands in the catch below.
                    for (int j = 0; j < arrAllColumn.Length; j++)
                    {
                        Type structType = _entity.GetType();
                        // The field is found on the template's type and set on the new instance of
                        // that same type. A property without such a field ends in the catches
                        // below and is skipped.
                        FieldInfo myField = structType.GetField(this.GetFormatEntityPrivateField(arrAllColumn[j]), BindingFlags.NonPublic | BindingFlags.Instance);
                        try
                        {
                            // DBNull columns are skipped, leaving the field at whatever the
                            // constructor set.
                            if (dr[arrAllColumn[j]] != DBNull.Value)
                                myField.SetValue(_entityReturn, dr[arrAllColumn[j]]);
                        }
                        catch (Exception ex)
                        {
                            // A direct SetValue fails when the database value's type differs from
                            // the field's type. The exception message is then searched for a CLR
                            // type name, counting an occurrence only if its last position is in
                            // the second half. Example: a 90-character message gives MessageHalf
                            // 45, so "System.Int32" counts only if it last starts at index 45 or
                            // later. When no name matches, or the conversion throws, the field
                            // stays unset and no error is raised.
                            int MessageHalf = ex.Message.Length / 2;
                            try
                            {
                                // Most branches convert through the value's string form; Byte and
                                // SByte convert the raw value and Byte[] casts it.
                                if (ex.Message.LastIndexOf("System.Int32") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToInt32(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.DateTime") >= MessageHalf)
                                {
                                    // The empty-text check skips values whose string form is
                                    // empty, which would otherwise throw in Convert. The Int32,
                                    // Int16 and unsigned branches have no such check and rely on
                                    // the swallowed exception.
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDateTime(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Int16") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToInt16(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.Int64") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToInt64(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.UInt16") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt16(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.UInt32") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt32(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.UInt64") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt64(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.Byte[]") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        // as byte[] gives null for a value that is not a byte
                                        // array, and SetValue then stores null.
                                        myField.SetValue(_entityReturn, dr[arrAllColumn[j]] as byte[]);
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Single") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToSingle(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Double") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDouble(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Boolean") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToBoolean(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Char") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToChar(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Decimal") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDecimal(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Byte") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        // Converts the raw value rather than its string form,
                                        // unlike the numeric branches above.
                                        myField.SetValue(_entityReturn, Convert.ToByte(dr[arrAllColumn[j]]));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.SByte") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToSByte(dr[arrAllColumn[j]]));
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    // Appended to the caller's list, after any items it already held.
                    _entitys.Add(_entityReturn);
                }
                // Closes the connection this overload opened once all rows are read.
                dbCore.Close();
            }
            catch (Exception)
            {
                if (dbCore != null)
                {
                    dbCore.Close();
                }
                // The connection is closed before rethrowing, and the original stack trace is
                // kept.
                throw;
            }
            // The same list instance passed to the constructor, now holding the new rows.
            return _entitys;
        }


        /// <summary> 
        /// 取出对象
        /// </summary>
        /// <param name="dbCore">数据库操作类</param>
        /// <param name="strTableName">表</param>
        /// <param name="arrColumn">列名数组</param>
        /// <param name="arrColumnCSharpType">列类型数组（如：System.Int32）</param>
        /// <param name="objColumnValue">列值数组</param>
        /// <param name="arrAllColumn">所有列名数组</param>
        /// <param name="arrOperate">如果执行SELECT则此值用于指定WHERE条件中的运算符</param>
        /// <param name="arrSortColumn">如果执行SELECT此值用于指定排序列</param>
        /// <param name="arrSort">如果执行SELECT此值用于指定排序列的排序顺序</param>
        /// <returns>取出的对象</returns>
        private Entitys GetEntitys(DbCore dbCore, string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue, string[] arrAllColumn, Operation[] arrOperate, string[] arrSortColumn, SortDirection[] arrSort)
        {
            // The same SQL and parameter construction as the overload above, but on the caller's
            // DbCore.
            string strSql = "SELECT * FROM " + strTableName;
            // Original column order, kept for the index lookup below when ConstructWhereCondition
            // replaces arrColumn.
            string[] arrConditionColumn = arrColumn;
            string strWhere = ORMap.Common.ConstructWhereCondition(ref arrColumn, dbCore, arrOperate, objColumnValue);
            string strOrderBy = ORMap.Common.ConstructOrderBySql(arrSortColumn, arrSort);
            strSql = strSql + (strWhere.Length > 0 ? " WHERE " + strWhere : "") + strOrderBy;

            // Same rewrite to "?" for the OLE DB types; parameter order must match the placeholder
            // order.
            if (dbCore.GetCurrentDatabaseType() == DatabaseType.MsAccess || dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBAccess2007 ||
                dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBBase || dbCore.GetCurrentDatabaseType() == DatabaseType.OleDBExcel2007)
            { strSql = ORMap.Common.ReplaceSqlParameters(strSql, dbCore.GetCurrentParameterToken, "?"); }

            DBCommandWrapper cmd = dbCore.GetSqlStringCommandWrapper(strSql);

            for (int j = 0; j < arrColumn.Length; j++)
            {
                string strColumnName = dbCore.GetCurrentParameterToken + arrColumn[j].Trim();
                // -1 for a rewritten name missing from the original array makes the next line
                // throw.
                int index = Array.IndexOf(arrConditionColumn, arrColumn[j]);
                object columnValue = objColumnValue[index] == null ? DBNull.Value : objColumnValue[index];
                string strColumnCSharpType = arrColumnCSharpType[index];
                AddInParameter(dbCore, cmd, strColumnName, columnValue, strColumnCSharpType);
            }

            // Declared outside the try so the finally can close it.
            IDataReader dr = null;
            try
            {
                // No Open here, so the caller's connection must already be open.
                dr = dbCore.ExecuteReader(cmd);
                while (dr.Read())
                {
                    //创建实体
                    Entity _entityReturn = (Entity)Assembly.Load(this._entity.GetType().Assembly.FullName).CreateInstance(this._entity.GetType().FullName);

                    for (int j = 0; j < arrAllColumn.Length; j++)
                    {
                        Type structType = _entity.GetType();
                        FieldInfo myField = structType.GetField(this.GetFormatEntityPrivateField(arrAllColumn[j]), BindingFlags.NonPublic | BindingFlags.Instance);
                        try
                        {
                            // DBNull leaves the field at its constructed value; a type mismatch
                            // goes to the message-based conversion below.
                            if (dr[arrAllColumn[j]] != DBNull.Value)
                                myField.SetValue(_entityReturn, dr[arrAllColumn[j]]);
                        }
                        catch (Exception ex)
                        {
                            // Same second-half search of the exception message as the other
                            // overload; unmatched names and failed conversions leave the field
                            // unset.
                            int MessageHalf = ex.Message.Length / 2;
                            try
                            {
                                if (ex.Message.LastIndexOf("System.Int32") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToInt32(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.DateTime") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDateTime(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Int16") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToInt16(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.Int64") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToInt64(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.UInt16") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt16(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.UInt32") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt32(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.UInt64") >= MessageHalf)
                                {
                                    myField.SetValue(_entityReturn, Convert.ToUInt64(dr[arrAllColumn[j]].ToString()));
                                }
                                else if (ex.Message.LastIndexOf("System.Byte[]") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, dr[arrAllColumn[j]] as byte[]);
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Single") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToSingle(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Double") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDouble(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Boolean") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToBoolean(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Char") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToChar(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Decimal") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToDecimal(dr[arrAllColumn[j]].ToString()));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.Byte") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToByte(dr[arrAllColumn[j]]));
                                    }
                                }
                                else if (ex.Message.LastIndexOf("System.SByte") >= MessageHalf)
                                {
                                    if (dr[arrAllColumn[j]] != null && dr[arrAllColumn[j]].ToString() != "")
                                    {
                                        myField.SetValue(_entityReturn, Convert.ToSByte(dr[arrAllColumn[j]]));
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    // Appended to the caller's list; earlier contents stay.
                    _entitys.Add(_entityReturn);
                }
            }
            finally
            {
                //调用者的连接还要执行其他命令，关闭读取器
                if (dr != null)
                {
                    // Only the reader is closed; the connection stays open for the caller.
                    dr.Close();
                }
            }
            // The constructor's list, with one new entity per row appended.
            return _entitys;
        }
    }
}
