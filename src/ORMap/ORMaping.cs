/*
 * Maps an entity type onto a database table of the same name by reflection: each public property
 * is a column, and values are read or written through a private field named with a leading
 * underscore and the lowercased property name. Public methods build parallel arrays of column
 * names, CLR type full names and values, matched by index, and hand them to ORMapHelper for
 * selects, inserts, updates, deletes, existence checks and max-ID queries. Conditions come from
 * the primary key declared in a DescriptionAttribute on the class, from Hashtable or
 * ListDictionary keys that match property names, or from fields whose values differ between two
 * entities. The mapper holds a working entity and an optional second entity. GetEntity fills the
 * second entity with the first row it reads, and the "ByAny" methods use it as a comparison
 * baseline.
 */
using System;
using System.Data;
using System.Database;

namespace ORMap
{
    /// <summary>
    /// Entity is used only through reflection. Every public property is treated as a column, and
    /// each needs a non-public instance field with the name GetFormatEntityPrivateField derives.
    /// GetField returns null for a missing field, and the GetValue or SetValue call that follows
    /// then throws.
    /// </summary>
    public class ORMaping<Entity>
    {
        /// <summary>
        /// Working entity. It supplies primary-key values and the values written by Insert and
        /// Update, and it is the left side of most field comparisons.
        /// </summary>
        private Entity _entity;
        /// <summary>
        /// Second entity. GetEntity fills it with the row it reads, creating it if it is still
        /// null, and both GetEntityFieldByAny overloads compare against its fields.
        /// </summary>
        private Entity _entity1;
        /// <summary>
        /// With this constructor the second entity stays null, so GetEntity creates one on its
        /// first hit. GetEntityByAny and SaveByAny read the second entity's fields, so they expect
        /// the two-argument form.
        /// </summary>
        public ORMaping(Entity entity)
        {
            _entity = entity;
        }

        /// <summary>
        /// The second argument is the object GetEntity fills and returns, so the caller's instance
        /// is modified in place rather than copied.
        /// </summary>
        public ORMaping(Entity entity, Entity entity1)
        {
            _entity = entity;
            _entity1 = entity1;
        }

        /// <summary>
        /// Only hashtable keys that exactly match a property name become conditions; other keys are
        /// dropped. The name, type and value arrays are built in the same key order, so they line
        /// up by index before ORMapHelper.GetDataTable runs the query.
        /// </summary>
        public DataTable GetDataTable(System.Collections.Hashtable hashCondition)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(hashCondition);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(hashCondition, arrColumn);
            return ORMapHelper.GetDataTable(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Same pipeline as the Hashtable overload. ListDictionary enumerates in insertion order,
        /// so the condition columns keep the order in which the caller added them.
        /// </summary>
        public DataTable GetDataTable(System.Collections.Specialized.ListDictionary listCondition)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(listCondition);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(listCondition, arrColumn);
            return ORMapHelper.GetDataTable(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// The conditions are the columns whose backing fields differ between the working entity
        /// and the second entity, with values taken from the working entity. For example, if only
        /// Name differs, the query filters on Name alone. All columns are passed so that GetEntity
        /// copies each one back from the row.
        /// </summary>
        public Entity GetEntityByAny()
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrColumn = this.GetEntityFieldByAny(arrAllColumn);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityFieldValue(arrColumn);
            return this.GetEntity(strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn);
        }

        /// <summary>
        /// Looks up a row by the primary-key columns named in the class's DescriptionAttribute,
        /// using the working entity's key values. Returns default(Entity) when no row matches.
        /// </summary>
        public Entity GetEntity()
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrColumn = this.GetEntityPrimaryField();
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityPrimaryFieldValue();
            return this.GetEntity(strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn);
        }

        /// <summary>
        /// Filters on the hashtable keys that name properties. Returns the second entity filled
        /// from the first matching row, or default(Entity) if there is none.
        /// </summary>
        public Entity GetEntity(System.Collections.Hashtable hash)
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrColumn = this.GetColumnsName(hash);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(hash, arrColumn);
            return this.GetEntity(strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn);
        }

        /// <summary>
        /// ListDictionary form of the dictionary lookup; the conditions follow the list's insertion
        /// order.
        /// </summary>
        public Entity GetEntity(System.Collections.Specialized.ListDictionary list)
        {
            string strTableName = this.GetTableName();
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrColumn = this.GetColumnsName(list);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(list, arrColumn);
            return this.GetEntity(strTableName, arrColumn, arrColumnCSharpType, objColumnValue, arrAllColumn);
        }

        /// <summary>
        /// Writes every property of the working entity. All three arrays follow GetProperties
        /// order, so index i refers to the same column in each.
        /// </summary>
        public int Insert()
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName();
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName();
            object[] objColumnValue = this.GetColumnsAllValue();
            return ORMapHelper.Insert(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Inserts only the hashtable keys that match property names, with values from the
        /// hashtable; the working entity's fields are not read here.
        /// </summary>
        public int Insert(System.Collections.Hashtable hash)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(hash);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(hash, arrColumn);
            return ORMapHelper.Insert(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Same as the Hashtable insert, taking columns and values from the list in insertion
        /// order.
        /// </summary>
        public int Insert(System.Collections.Specialized.ListDictionary list)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(list);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(list, arrColumn);
            return ORMapHelper.Insert(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Inserts only the columns whose values differ between the working entity and the given
        /// entity, with values taken from the working entity. Passing an empty exclusion list means
        /// every property is compared. For example, passing a fresh default entity inserts only the
        /// fields whose text differs from the defaults.
        /// </summary>
        public int Insert(Entity entity)
        {
            string strTableName = this.GetTableName();
            System.Collections.ArrayList arrayList = GetDifferentColumnsExceptSpecify(new string[] { }, entity);
            string[] arrColumn = new string[arrayList.Count];
            // The ArrayList holds objects, so the names are copied into a string[] for the typed
            // helpers.
            for (int i = 0; i < arrayList.Count; i++)
            {
                arrColumn[i] = arrayList[i].ToString();
            }
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityFieldValue(arrColumn);
            return ORMapHelper.Insert(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// The WHERE columns are the primary key, with the working entity's key values; the SET
        /// columns are those that differ from the given entity. For example, working Id=5, Name=B
        /// against given Id=5, Name=A updates only Name, in the row with Id 5.
        /// </summary>
        public int Update(Entity entity)
        {
            string strTableName = this.GetTableName();
            string[] arrConditionColumn = this.GetEntityPrimaryField();
            string[] arrConditionColumnType = this.GetColumnsTypeFullName(arrConditionColumn);
            object[] arrConditionColumnValue = this.GetEntityPrimaryFieldValue();
            // A key field that differs from the given entity also appears among the SET columns,
            // with the working entity's value.
            System.Collections.ArrayList arrayList = GetDifferentColumns(entity);
            string[] arrColumn = new string[arrayList.Count];
            for (int i = 0; i < arrayList.Count; i++)
            {
                arrColumn[i] = arrayList[i].ToString();
            }
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityFieldValue(arrColumn);
            // ORMapHelper.Update receives the condition triple (names, types, values) first and
            // the SET triple second.
            return ORMapHelper.Update(strTableName, arrConditionColumn, arrConditionColumnType, arrConditionColumnValue, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// The condition and SET columns are each filtered to keys that match property names, and
        /// their values are looked up by those names; nothing is read from the working entity.
        /// </summary>
        public int Update(System.Collections.Hashtable hashCondition, System.Collections.Hashtable hashFieldValue)
        {
            string strTableName = this.GetTableName();
            string[] arrConditionColumn = this.GetColumnsName(hashCondition);
            string[] arrConditionColumnType = this.GetColumnsTypeFullName(arrConditionColumn);
            object[] arrConditionColumnValue = this.GetColumnsValues(arrConditionColumn, hashCondition);
            string[] arrColumn = this.GetColumnsName(hashFieldValue);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsValues(arrColumn, hashFieldValue);
            return ORMapHelper.Update(strTableName, arrConditionColumn, arrConditionColumnType, arrConditionColumnValue, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// ListDictionary form of the dictionary-driven update, keeping each list's insertion
        /// order.
        /// </summary>
        public int Update(System.Collections.Specialized.ListDictionary listCondition, System.Collections.Specialized.ListDictionary listFieldValue)
        {
            string strTableName = this.GetTableName();
            string[] arrConditionColumn = this.GetColumnsName(listCondition);
            string[] arrConditionColumnType = this.GetColumnsTypeFullName(arrConditionColumn);
            object[] arrConditionColumnValue = this.GetColumnsValues(arrConditionColumn, listCondition);
            string[] arrColumn = this.GetColumnsName(listFieldValue);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsValues(arrColumn, listFieldValue);
            return ORMapHelper.Update(strTableName, arrConditionColumn, arrConditionColumnType, arrConditionColumnValue, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Deletes by primary key, using the working entity's key field values in the order the
        /// keys are declared.
        /// </summary>
        public int Delete()
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetEntityPrimaryField();
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityPrimaryFieldValue();
            return ORMapHelper.Delete(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Deletes rows matching the hashtable keys that name properties. Keys that match no
        /// property are ignored without notice, so a table holding only such keys yields an empty
        /// condition list.
        /// </summary>
        public int Delete(System.Collections.Hashtable hash)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(hash);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(hash, arrColumn);
            return ORMapHelper.Delete(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// List form of the dictionary delete.
        /// </summary>
        public int Delete(System.Collections.Specialized.ListDictionary list)
        {
            string strTableName = this.GetTableName();
            string[] arrColumn = this.GetColumnsName(list);
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetColumnsAllValue(list, arrColumn);
            return ORMapHelper.Delete(strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Chooses update or insert on the columns where entityCondition differs from the second
        /// entity. It inserts when entityOld is null or when any of those columns differs between
        /// the working entity and entityOld. Otherwise it calls Update(entity), which targets the
        /// row by primary key.
        /// </summary>
        public int SaveByAny(Entity entity, Entity entityCondition, Entity entityOld)
        {
            string[] arrAllColumn = this.GetColumnsName();
            string[] arrCondition = this.GetEntityFieldByAny(arrAllColumn, entityCondition);
            object[] arrConditionValue = this.GetEntityFieldValue(entityCondition, arrCondition);
            bool isExist = true;
            if (entityOld != null)
            {
                // Working-entity values and entityOld values are read for the same condition
                // columns, so index i compares like with like.
                object[] entityConditionValues = this.GetEntityFieldValue(arrCondition);
                object[] entityOldValues = this.GetEntityFieldValue(entityOld, arrCondition);
                for (int i = 0; i < entityConditionValues.Length; i++)
                {
                    // Two values match when both are null or their ToString texts are equal. For
                    // example, 5 and "5" count as equal, while null and "" do not.
                    if ((entityConditionValues[i] != null && entityOldValues[i] == null) || (entityConditionValues[i] == null && entityOldValues[i] != null) || (entityConditionValues[i] != null && entityOldValues[i] != null && entityConditionValues[i].ToString() != entityOldValues[i].ToString()))
                    {
                        isExist = false;
                        break;
                    }
                }
            }
            else
            { isExist = false; }

            // Both branches overwrite this with the Insert or Update result.
            int returnValue = -1;
            if (isExist)
            {
                returnValue = this.Update(entity);
            }
            else
            {
                returnValue = this.Insert(entity);
            }
            return returnValue;
        }

        /// <summary>
        /// Same decision as SaveByAny, but the compared columns are the primary key. If entityOld
        /// is given and each key field of the working entity matches entityOld's, Update(entity)
        /// writes the changed columns; otherwise Insert(entity) runs. For example, working Id=7
        /// with entityOld Id=7 updates, while entityOld Id=8 or null inserts.
        /// </summary>
        public int Save(Entity entity, Entity entityOld)
        {
            string[] arrCondition = this.GetEntityPrimaryField();
            object[] arrConditionValue = this.GetEntityFieldValue(arrCondition);
            bool isExist = true;
            if (entityOld != null)
            {
                // arrCondition holds the primary-key names, and both value arrays follow that
                // order.
                object[] entityConditionValues = this.GetEntityFieldValue(arrCondition);
                object[] entityOldValues = this.GetEntityFieldValue(entityOld, arrCondition);
                for (int i = 0; i < entityConditionValues.Length; i++)
                {
                    // Same null-aware ToString comparison as in SaveByAny, applied to each
                    // primary-key field.
                    if ((entityConditionValues[i] != null && entityOldValues[i] == null) || (entityConditionValues[i] == null && entityOldValues[i] != null) || (entityConditionValues[i] != null && entityOldValues[i] != null && entityConditionValues[i].ToString() != entityOldValues[i].ToString()))
                    {
                        isExist = false;
                        break;
                    }
                }
            }
            else
            { isExist = false; }

            int returnValue = -1;
            if (isExist)
            {
                returnValue = this.Update(entity);
            }
            else
            {
                returnValue = this.Insert(entity);
            }
            return returnValue;
        }

        /// <summary>
        /// Asks the database whether a row matches the condition keys instead of comparing
        /// entities. When one exists it updates using both tables; otherwise it inserts only the
        /// field-value keys, so condition values missing from hashFieldValue are not written.
        /// </summary>
        public int Save(System.Collections.Hashtable hashCondition, System.Collections.Hashtable hashFieldValue)
        {
            bool isExist = true;
            string strtableName = GetTableName();
            string[] arrCondition = this.GetColumnsName(hashCondition);
            string[] arrConditionType = this.GetColumnsTypeFullName(arrCondition);
            object[] arrConditionValue = this.GetColumnsValues(arrCondition, hashCondition);
            // ORMapHelper.IsExist receives names, types and values aligned by the order of the
            // condition keys.
            isExist = ORMapHelper.IsExist(strtableName, arrCondition, arrConditionType, arrConditionValue);

            int returnValue = -1;
            if (isExist)
            {
                returnValue = this.Update(hashCondition, hashFieldValue);
            }
            else
            {
                // Insert(hash) again keeps only the keys that name properties.
                returnValue = this.Insert(hashFieldValue);
            }
            return returnValue;
        }

        /// <summary>
        /// ListDictionary form of the condition-driven save, with columns in each list's insertion
        /// order.
        /// </summary>
        public int Save(System.Collections.Specialized.ListDictionary listCondition, System.Collections.Specialized.ListDictionary listFieldValue)
        {
            bool isExist = true;
            string strtableName = GetTableName();
            string[] arrCondition = this.GetColumnsName(listCondition);
            string[] arrConditionType = this.GetColumnsTypeFullName(arrCondition);
            object[] arrConditionValue = this.GetColumnsValues(arrCondition, listCondition);
            isExist = ORMapHelper.IsExist(strtableName, arrCondition, arrConditionType, arrConditionValue);

            int returnValue = -1;
            if (isExist)
            {
                returnValue = this.Update(listCondition, listFieldValue);
            }
            else
            {
                returnValue = this.Insert(listFieldValue);
            }
            return returnValue;
        }

        /// <summary>
        /// 在给定的数据库连接与事务中保存实体：主键对应的记录存在时更新与entity不同的字段，否则插入这些字段
        /// </summary>
        internal int Save(DbCore dbCore, Entity entity)
        {
            // The existence check and the write both go through the supplied DbCore rather than a
            // new one. The written columns are those where the working entity differs from entity.
            string strTableName = this.GetTableName();
            string[] arrCondition = this.GetEntityPrimaryField();
            string[] arrConditionType = this.GetColumnsTypeFullName(arrCondition);
            object[] arrConditionValue = this.GetEntityPrimaryFieldValue();
            // ToArray(typeof(string)) turns the ArrayList of names into a string[] in one step,
            // with the same result as the copy loops in Insert and Update.
            string[] arrColumn = (string[])this.GetDifferentColumns(entity).ToArray(typeof(string));
            string[] arrColumnCSharpType = this.GetColumnsTypeFullName(arrColumn);
            object[] objColumnValue = this.GetEntityFieldValue(arrColumn);
            if (ORMapHelper.IsExist(dbCore, strTableName, arrCondition, arrConditionType, arrConditionValue))
            {
                return ORMapHelper.Update(dbCore, strTableName, arrCondition, arrConditionType, arrConditionValue, arrColumn, arrColumnCSharpType, objColumnValue);
            }
            return ORMapHelper.Insert(dbCore, strTableName, arrColumn, arrColumnCSharpType, objColumnValue);
        }

        /// <summary>
        /// Uses only the first element of GetEntityPrimaryField's result, so any further key
        /// columns are ignored.
        /// </summary>
        public int GetInt32MaxID()
        {
            try
            {
                string strTableName = this.GetTableName();
                string[] arrColumn = this.GetEntityPrimaryField();
                return ORMapHelper.GetInt32MaxID(strTableName, arrColumn[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Int64 GetInt64MaxID()
        {
            try
            {
                string strTableName = this.GetTableName();
                string[] arrColumn = this.GetEntityPrimaryField();
                return ORMapHelper.GetInt64MaxID(strTableName, arrColumn[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the column name as given, without checking it against the entity's properties.
        /// </summary>
        public int GetInt32MaxID(string strField)
        {
            try
            {
                string strTableName = this.GetTableName();
                return ORMapHelper.GetInt32MaxID(strTableName, strField);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Int64 form of the max query on a named column.
        /// </summary>
        public Int64 GetInt64MaxID(string strField)
        {
            try
            {
                string strTableName = this.GetTableName();
                return ORMapHelper.GetInt64MaxID(strTableName, strField);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取对象对应的实体名
        /// </summary>
        private string GetTableName()
        {
            // Uses the simple type name without its namespace, so the entity class name is the
            // table name sent to the database.
            return typeof(Entity).Name ;
        }

        /// <summary>
        /// 获得实体私有变量命名格式
        /// </summary>
        /// <param name="strField"></param>
        /// <returns></returns>
        private string GetFormatEntityPrivateField(string strField)
        {
           // Maps a property name to its backing field name: "_" plus the lowercased, trimmed
           // name, so UserName becomes _username. Every reflection read and write in this class
           // depends on entities following this naming.
           return "_" + strField.ToLower().Trim() ;
        }

       /// <summary>
        /// 获取对象对应的字段列表
        /// </summary>
        private string[,] GetColumnsInfos()
        {
            // Returns a grid of 3 rows by n columns, one column per public property. Row 0 holds
            // the name, row 1 the short type name such as Int32, and row 2 the full name such as
            // System.Int32.
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length ;
            string[,] arrColumn = new string[3, count];
            for (int i = 0; i < count; i++)
            {
                arrColumn[0, i] = arrInfo[i].Name;
                arrColumn[1, i] = arrInfo[i].PropertyType.Name;
                arrColumn[2, i] = arrInfo[i].PropertyType.FullName;
            }

            return arrColumn;
        }

        /// <summary>
        /// 获取实体类所有的字段
        /// </summary>
        private string[] GetColumnsName()
        {
            // Names follow GetProperties order, the same order GetColumnsTypeFullName() and
            // GetColumnsAllValue() use, which keeps Insert's arrays aligned.
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length;
            string[] arrColumn = new string[count];
            for (int i = 0; i < count; i++)
            {
                arrColumn[i] = arrInfo[i].Name;
            }

            return arrColumn;
        }

        /// <summary>
        /// 获取实体类给定的字段
        /// </summary>
        private string[] GetColumnsName(System.Collections.Hashtable hash)
        {
            // The result follows the hashtable's enumeration order, not the property order. The
            // same array is later used to look values up by name, so names and values stay paired.
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            //根据给定的哈希表，返回实体类中包含的字段名数组
            string[] EntityColumnName = GetColumnsName();
            foreach (System.Collections.DictionaryEntry entity in hash)
            {
                for (int i = 0; i < EntityColumnName.Length; i++)
                {
                    // This comparison is case-sensitive, unlike the one in GetColumnsTypeFullName,
                    // so a key "name" does not match the property Name and is dropped.
                    if (EntityColumnName[i] == entity.Key.ToString())
                    {
                        arrayList.Add(entity.Key);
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
        /// 获取实体类给定的字段
        /// </summary>
        private string[] GetColumnsName(System.Collections.Specialized.ListDictionary list)
        {
            // Same filter as the Hashtable overload, but ListDictionary enumerates in insertion
            // order, so the caller controls the column order.
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            //根据给定的列表，返回实体类中包含的字段名数组
            string[] EntityColumnName = GetColumnsName();
            foreach (System.Collections.DictionaryEntry entity in list)
            {
                for (int i = 0; i < EntityColumnName.Length; i++)
                {
                    if (EntityColumnName[i] == entity.Key.ToString())
                    {
                        arrayList.Add(entity.Key);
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
        /// 根据一定的字段顺序，返回对应的键值
        /// </summary>
        /// <param name="arrColumn">字段顺序</param>
        /// <param name="hash"></param>
        private object[] GetColumnsValues(string[] arrColumn, System.Collections.Hashtable hash)
        {
            // A name missing from the table gives null at its position, because the Hashtable
            // indexer returns null for an absent key.
            object[] objReturn=new object[arrColumn.Length];

            for (int i = 0; i < arrColumn.Length; i++)
            {
                string key = arrColumn[i];
                objReturn[i] = hash[key];
            }

            return objReturn ;
        }

      /// <summary>
        /// 根据一定的字段顺序，返回对应的键值
        /// </summary>
        /// <param name="arrColumn">字段顺序</param>
        /// <param name="list"></param>
        private object[] GetColumnsValues(string[] arrColumn, System.Collections.Specialized.ListDictionary list)
        {
            // The ListDictionary indexer likewise returns null for an absent key, leaving null at
            // that position.
            object[] objReturn=new object[arrColumn.Length];

            for (int i = 0; i < arrColumn.Length; i++)
            {
                string key = arrColumn[i];
                objReturn[i] = list[key];
            }

            return objReturn ;
        }

        /// <summary>
        /// 获取对象未指定的字段
        /// </summary>
        private string[] GetNotSpecifyColumnsName(string[] arrColumn)
        {
            // The result size is the property count minus the number of given names, so each given
            // name is expected to be a distinct property name. For example, 5 properties and
            // {"Id"} give a 4-slot array holding the other names in property order.
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length - arrColumn.Length;
            string[] arrColumns = new string[count];
            int temp = 0;

            for (int i = 0; i < arrInfo.Length; i++)
            {
                bool exist = false;
                for (int j = 0; j < arrColumn.Length; j++)
                {
                    if (arrInfo[i].Name == arrColumn[j])
                    {
                        exist = true;
                        break;
                    }
                }

                if (!exist)
                {
                    arrColumns[temp++] = arrInfo[i].Name;
                }
            }

            return arrColumns;
        }

        /// <summary>
        /// Collects the names of properties not listed in arrColumn whose backing fields differ
        /// between the working entity and entity. Values are compared by null state and ToString
        /// text, and Insert passes an empty list so that every property is compared.
        /// </summary>
        private System.Collections.ArrayList GetDifferentColumnsExceptSpecify(string[] arrColumn, Entity entity)
        {
            System.Collections.ArrayList arrList = new System.Collections.ArrayList();

            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            for (int i = 0; i < arrInfo.Length; i++)
            {
                bool exist = false;
                for (int j = 0; j < arrColumn.Length; j++)
                {
                    if (arrInfo[i].Name == arrColumn[j])
                    {
                        exist = true;
                        break;
                    }
                }

                if (exist == false)
                {
                    Type type = typeof(Entity);
                    string fieldNameFormat = this.GetFormatEntityPrivateField(arrInfo[i].Name);
                    // If a property has no such field, fieldInfo is null and the GetValue call
                    // below throws.
                    System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                    object fieldValue = fieldInfo.GetValue(_entity);
                    object fieldValue2 = fieldInfo.GetValue(entity);

                    // Two values differ when exactly one side is null or their ToString texts
                    // differ; two nulls count as equal.
                    if ((fieldValue != null && fieldValue2 == null) || (fieldValue == null && fieldValue2 != null) || (fieldValue != null && fieldValue2 != null && fieldValue.ToString() != fieldValue2.ToString()))
                    {
                        arrList.Add(arrInfo[i].Name);
                    }
                }
            }

            return arrList;
        }

        /// <summary>
        /// Same comparison as GetDifferentColumnsExceptSpecify with nothing excluded, returning
        /// property names in GetProperties order. Update(Entity) and the DbCore save use it for
        /// their SET columns.
        /// </summary>
        private System.Collections.ArrayList GetDifferentColumns(Entity entity)
        {
            System.Collections.ArrayList arrList = new System.Collections.ArrayList();

            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            for (int i = 0; i < arrInfo.Length; i++)
            {
                Type type = typeof(Entity);
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrInfo[i].Name);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                object fieldValue = fieldInfo.GetValue(_entity);
                object fieldValue2 = fieldInfo.GetValue(entity);

                if ((fieldValue != null && fieldValue2 == null) || (fieldValue == null && fieldValue2 != null) || (fieldValue != null && fieldValue2 != null && fieldValue.ToString() != fieldValue2.ToString()))
                {
                    arrList.Add(arrInfo[i].Name);
                }
            }

            return arrList;
        }

        /// <summary>
        /// 获取实体类所有的字段数据类型
        /// </summary>
        private string[] GetColumnsType()
        {
            // Short type names, such as Int32 rather than System.Int32.
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length;
            string[] arrColumn = new string[count];
            for (int i = 0; i < count; i++)
            {
                arrColumn[i] = arrInfo[i].PropertyType.Name;
            }

            return arrColumn;
        }

        /// <summary>
        /// 获取实体类所有的字段数据类型
        /// </summary>
        private string[] GetColumnsTypeFullName()
        {
            // Full type names for every property, aligned by index with GetColumnsName().
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length;
            string[] arrColumn = new string[count];
            for (int i = 0; i < count; i++)
            {
                arrColumn[i] = arrInfo[i].PropertyType.FullName;
            }

            return arrColumn;
        }

        /// <summary>
        /// 获取指定字段的字段数据类型
        /// </summary>
        private string[] GetColumnsTypeFullName(string[] arrColumn)
        {
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            // The output is sized and ordered by arrColumn, not by the properties.
            int count = arrColumn.Length;
            string[] arrColumnCType = new string[count];
            int infoCount = arrInfo.Length;

            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < infoCount; j++)
                {
                    // Matching ignores case here, so "userid" finds the property UserId; a name
                    // that matches no property leaves null in its slot.
                    if (arrColumn[i].ToLower() == arrInfo[j].Name.ToLower())
                    {
                        arrColumnCType[i] = arrInfo[j].PropertyType.FullName;
                        break;
                    }
                }
            }

            return arrColumnCType;
        }

        /// <summary>
        /// 获取所有字段的值
        /// </summary>
        private object[] GetColumnsAllValue()
        {
            // Reads each property's backing field from the working entity. arrColumn and arrInfo
            // come from separate GetProperties calls and are read with the same index.
            Type type = typeof(Entity);
            System.Reflection.PropertyInfo[] arrInfo = typeof(Entity).GetProperties();

            int count = arrInfo.Length;
            string[] arrColumn = this.GetColumnsName();
            object[] objColumn = new object[count];
            for (int i = 0; i < count; i++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrColumn[i]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                objColumn[i] = fieldInfo.GetValue(_entity);
            }

            return objColumn;
        }

        /// <summary>
        /// 根据一定的字段顺序，返回对应的键值
        /// </summary>
        /// <param name="arrColumn">字段顺序</param>
        /// <param name="hash"></param>
        private object[] GetColumnsAllValue(System.Collections.Hashtable hash, string[] arrColumn)
        {
            // Values are looked up by the names GetColumnsName produced, so position i always
            // pairs with arrColumn[i].
            int count = arrColumn.Length;
            object[] objReturn = new object[count];
            for (int i = 0; i < count; i++)
            {
                objReturn[i] = hash[arrColumn[i]];
            }
            return objReturn;
        }

        /// <summary>
        /// 根据一定的字段顺序，返回对应的键值
        /// </summary>
        /// <param name="arrColumn">字段顺序</param>
        /// <param name="list"></param>
        private object[] GetColumnsAllValue(System.Collections.Specialized.ListDictionary list, string[] arrColumn)
        {
            // List counterpart; values come back in arrColumn order.
            int count = arrColumn.Length;
            object[] objReturn = new object[count];
            for (int i = 0; i < count; i++)
            {
                objReturn[i] = list[arrColumn[i]];
            }
            return objReturn;
        }

        /// <summary>
        /// 获取单个实体类指定字段信息
        /// </summary>
        private object[] GetEntityFieldValue(string[] arrColumn)
        {
            // Reads values from the working entity only; callers that need another entity use the
            // two-argument overload.
            Type type = typeof(Entity);

            int count = arrColumn.Length;
            object[] objColumn = new object[count];
            for (int i = 0; i < count; i++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrColumn[i]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                objColumn[i] = fieldInfo.GetValue(_entity);
            }

            return objColumn;
        }

        /// <summary>
        /// 获取任意实体类指定字段信息
        /// </summary>
        private object[] GetEntityFieldValue(Entity entity, string[] arrColumn)
        {
            // Same field lookup as the one-argument overload, but reads from the given entity,
            // such as entityOld in Save.
            Type type = typeof(Entity);

            int count = arrColumn.Length;
            object[] objColumn = new object[count];
            for (int i = 0; i < count; i++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrColumn[i]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                objColumn[i] = fieldInfo.GetValue(entity);
            }

            return objColumn;
        }

        /// <summary>
        /// 根据自定义字段条件获取实体类指定字段信息
        /// </summary>
        private Entity GetEntity(string strTableName, string[] arrColumn, string[] arrColumnCSharpType, object[] objColumnValue, string[] arrAllColumn)
        {
            // Gets its own DbCore from ORMapHelper, so this read does not use a connection passed
            // to the internal Save.
            DbCore dbRight = ORMapHelper.GetNewDbCore();
            // Selects every column from the table named after the type. The WHERE text comes from
            // Common.ConstructWhereCondition, and it is left off when that text is empty.
            string strSQLSelect = "SELECT * FROM " + strTableName;
            string strWhere = Common.ConstructWhereCondition(arrColumn, dbRight);
            string strSQL = strSQLSelect + (strWhere.Length > 0 ? " WHERE " + strWhere : "");

            //部分数据库类型的参数化查询字符需进行相应的处理
            if (dbRight.GetCurrentDatabaseType() == DatabaseType.Access || dbRight.GetCurrentDatabaseType() == DatabaseType.Db2 || dbRight.GetCurrentDatabaseType() == DatabaseType.MSSql || dbRight.GetCurrentDatabaseType() == DatabaseType.Oracle)
            {
                // For these four database types, the SQL is passed through
                // Common.ReplaceSqlParameters with the current parameter token and "?"; for other
                // types the text stays as built.
                strSQL = Common.ReplaceSqlParameters(strSQL, dbRight.GetCurrentParameterToken, "?");
            }

            DBCommandWrapper dbCw = dbRight.GetSqlStringCommandWrapper(strSQL);
            // Parameters are added in condition-column order and named with the current token plus
            // the trimmed column name, following the same column sequence the WHERE text was built
            // from.
            for (int i = 0; i < arrColumn.Length; i++)
            {
                string paraName = dbRight.GetCurrentParameterToken + arrColumn[i].Trim();
                // Null condition values are sent as DBNull.Value.
                object value = objColumnValue[i] == null ? System.DBNull.Value : objColumnValue[i];
                string cSharpType = arrColumnCSharpType[i];
                ORMapHelper.AddInParameter(dbRight, dbCw, paraName, value, cSharpType);
            }

            try
            {
                // The connection opens only after the command and its parameters are ready. The
                // no-row branch, the normal end and the catch all close it.
                dbRight.Open();
                System.Data.IDataReader dr = dbRight.ExecuteReader(dbCw);
                // Only the first row is read; any further matching rows are ignored.
                if (dr.Read())
                {
                    //单参数构造时没有接收结果的实体，新建一个
                    if (_entity1 == null)
                    {
                        // CreateInstance needs a public parameterless constructor on Entity. The
                        // new object is stored in the field, so later calls on this mapper reuse
                        // and overwrite it.
                        _entity1 = (Entity)Activator.CreateInstance(typeof(Entity));
                    }
                    //循环遍历赋值
                    for (int i = 0; i < arrAllColumn.Length; i++)
                    {
                        Type type = typeof(Entity);

                        // Each name in arrAllColumn is read from the row by that name and written
                        // into the matching backing field.
                        System.Reflection.FieldInfo fieldInfo = type.GetField(this.GetFormatEntityPrivateField(arrAllColumn[i]), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                        try
                        {
                            // A DBNull leaves the field untouched, so it keeps whatever value the
                            // target entity already held, such as a value from an earlier read
                            // into the same object.
                            if (dr[arrAllColumn[i]] != System.DBNull.Value)
                            {
                                // SetValue fails when the reader's value type cannot go into the
                                // field, such as a database Int64 into an int field. The catch
                                // below then converts the value through its text.
                                fieldInfo.SetValue(_entity1, dr[arrAllColumn[i]]);
                            }
                        }
                        catch (Exception myEx)
                        {
                            try
                            {
                                // The target type is recognised from the exception text: a type
                                // name counts only if its last occurrence lies in the second half
                                // of the message. For example, a 120-character message gives
                                // myExLen 60, so "System.Int32" at index 90 selects the Int32
                                // branch, while a match only at index 30 does not.
                                int myExLen = myEx.Message.Length / 2;
                                //根据数据类型类型进行特殊赋值
                                if (myEx.Message.LastIndexOf("System.Int32") >= myExLen)
                                {
                                    // The Int32, Int16, UInt16, UInt32 and UInt64 branches convert
                                    // without an empty-text check. Empty text makes Convert throw,
                                    // and the inner catch then leaves the field as it was.
                                    fieldInfo.SetValue(_entity1, Convert.ToInt32(dr[arrAllColumn[i]].ToString()));
                                }
                                else if (myEx.Message.LastIndexOf("System.DateTime") >= myExLen)
                                {
                                    //dr[arrAllColumn[i]].ToString()是有可能是为null的。
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        // DateTime is parsed from its ToString text, so the result
                                        // depends on the current culture's date format.
                                        fieldInfo.SetValue(_entity1, Convert.ToDateTime(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Int16") >= myExLen)
                                {
                                    fieldInfo.SetValue(_entity1, Convert.ToInt16(dr[arrAllColumn[i]].ToString()));
                                }
                                else if (myEx.Message.LastIndexOf("System.Int64") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, Convert.ToInt64(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.UInt16") >= myExLen)
                                {
                                    fieldInfo.SetValue(_entity1, Convert.ToUInt16(dr[arrAllColumn[i]].ToString()));
                                }
                                else if (myEx.Message.LastIndexOf("System.UInt32") >= myExLen)
                                {
                                    fieldInfo.SetValue(_entity1, Convert.ToUInt32(dr[arrAllColumn[i]].ToString()));
                                }
                                else if (myEx.Message.LastIndexOf("System.UInt64") >= myExLen)
                                {
                                    fieldInfo.SetValue(_entity1, Convert.ToUInt64(dr[arrAllColumn[i]].ToString()));
                                }
                                else if (myEx.Message.LastIndexOf("System.Byte[]") >= myExLen)
                                {
                                    // Byte[] is tested before Byte because "System.Byte" also
                                    // occurs inside "System.Byte[]". The value is cast with as, so
                                    // a value that is not a byte array sets null.
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, (dr[arrAllColumn[i]] as byte[]));

                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Single") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, Convert.ToSingle(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Double") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, Convert.ToDouble(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Boolean") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        // Convert.ToBoolean on text accepts only True or False,
                                        // ignoring case; text such as "1" throws, and the field is
                                        // left unchanged.
                                        fieldInfo.SetValue(_entity1, Convert.ToBoolean(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Char") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        // Convert.ToChar on a string needs exactly one character;
                                        // longer text throws, and the exception is swallowed.
                                        fieldInfo.SetValue(_entity1, Convert.ToChar(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Decimal") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, Convert.ToDecimal(dr[arrAllColumn[i]].ToString()));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.Byte") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        // The Byte and SByte branches convert the raw value rather
                                        // than its text.
                                        fieldInfo.SetValue(_entity1, Convert.ToByte(dr[arrAllColumn[i]]));
                                    }
                                }
                                else if (myEx.Message.LastIndexOf("System.SByte") >= myExLen)
                                {
                                    if (dr[arrAllColumn[i]] != null && !string.IsNullOrEmpty(dr[arrAllColumn[i]].ToString()))
                                    {
                                        fieldInfo.SetValue(_entity1, Convert.ToSByte(dr[arrAllColumn[i]]));
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    // No matching row: returns default(Entity), which is null for a class entity,
                    // and the second entity keeps its earlier contents.
                    dbRight.Close();
                    return default(Entity);
                }
                dbRight.Close();
            }
            catch (Exception myEx)
            {
                //数据链接关闭
                if (dbRight != null)
                {
                    // Closes the connection before the exception is rethrown to the caller.
                    dbRight.Close();
                }
                throw myEx;
            }

            // Returns the mapper's own second entity, the same object on every successful call,
            // not a copy.
            return _entity1;
        }

        /// <summary>
        /// 获取实体类主健字段
        /// </summary>
        private string[] GetEntityPrimaryField()
        {
            //获取主键声明
            string strReturn = "";

            // Finds the key list in a DescriptionAttribute on the entity class by comparing TypeId
            // text with that attribute's full type name; an attribute's TypeId defaults to its
            // Type.
            Attribute[] attributes = Attribute.GetCustomAttributes(typeof(Entity));

            int i = -1;
            for (int j = 0; j < attributes.Length; j++)
            {
                if (attributes[j].TypeId.ToString() == "System.ComponentModel.DescriptionAttribute")
                {
                    i = j;
                    break;
                }
            }
            if (i != -1)
            {
                // Removes spaces, drops the first eight characters and trims commas at both ends
                // before splitting. For example, eight leading characters followed by "Id, Code,"
                // yield {"Id","Code"}. A description shorter than eight characters after space
                // removal makes Remove throw.
                strReturn = ((System.ComponentModel.DescriptionAttribute)attributes[i]).Description.Replace(" ", "").Remove(0, 8).Trim(',');
            }

            // Without the attribute, splitting the empty string gives a one-element array holding
            // "", not an empty array.
            return strReturn.Split(',');
        }

        /// <summary>
        /// 获取对象的主健类型
        /// </summary>
        private string[] GetEntityPrimaryFieldTypeFullName()
        {
            // Key type names in key order, matched by the case-insensitive lookup.
            string[] arrColumn = GetEntityPrimaryField();
            return GetColumnsTypeFullName(arrColumn);
        }

        /// <summary>
        /// 获取实体类主健的值
        /// </summary>
        private object[] GetEntityPrimaryFieldValue()
        {
            // Key values come from the working entity's backing fields, in the order the keys are
            // listed in the description.
            Type type = typeof(Entity);

            string[] arrColumn = GetEntityPrimaryField();
            int count = arrColumn.Length;
            object[] objColumn = new object[count];

            for (int i = 0; i < count; i++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrColumn[i]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                objColumn[i] = fieldInfo.GetValue(_entity);
            }

            return objColumn;
        }

        /// <summary>
        /// 判断实体类某个属性是否是主健的属性
        /// </summary>
        /// <param name="strEntityProperty">实体类属性</param>
        /// <returns></returns>
        private bool IsPrimaryKey(string strEntityProperty)
        {
            Type type = typeof(Entity);
            // GetProperty needs an exact public property name; for any other name it returns null,
            // and the call on it throws. Only attributes declared on the property itself are read.
            object[] attributes = type.GetProperty(strEntityProperty).GetCustomAttributes(false);

            int index=-1;
            for (int j = 0; j < attributes.Length; j++)
            {
                // An attribute's ToString here gives its full type name, so this finds a
                // DataObjectFieldAttribute; without one, the property is not treated as a key.
                if (attributes[j].ToString() == "System.ComponentModel.DataObjectFieldAttribute")
                {
                    index = j;
                    break;
                }
            }
            bool isPrimary = false ;
            if (index != -1)
            {
                isPrimary = ((System.ComponentModel.DataObjectFieldAttribute)attributes[index]).PrimaryKey;
            }

            return isPrimary;
        }

        /// <summary>
        /// 获取默认实体类与第二个实体类取值不同的字段
        /// </summary>
        private string[] GetEntityFieldByAny(string[] arrAllColumn)
        {
            // Builds a comma-joined list of the columns whose backing field differs between the
            // working and second entities, then splits it. For example, differences in Name and
            // Age give "Name,Age," and then {"Name","Age"}. If nothing differs, the result is
            // {""}.
            string strReturn = "";
            Type type = typeof(Entity);
            for (int i = arrAllColumn.Length, j = 0; j < i; j++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrAllColumn[j]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                object value = fieldInfo.GetValue(_entity); //值
                object value_Entity = fieldInfo.GetValue(_entity1);  //值1   
                if ((value != null && value_Entity == null) || (value == null && value_Entity != null) || (value != null && value_Entity != null && value.ToString() != value_Entity.ToString()))
                {
                    strReturn = strReturn + arrAllColumn[j] + ",";
                }
            }

            return strReturn.Trim(',').Split(',');
        }

        /// <summary>
        /// 获取传入实体类与第二个实体类取值不同的字段
        /// </summary>
        private string[] GetEntityFieldByAny(string[] arrAllColumn, Entity entity)
        {
            // Same as the other overload, but the left side is the given entity, so SaveByAny
            // finds the columns where entityCondition departs from the second entity.
            string strReturn = "";
            Type type = typeof(Entity);
            for (int i = arrAllColumn.Length, j = 0; j < i; j++)
            {
                string fieldNameFormat = this.GetFormatEntityPrivateField(arrAllColumn[j]);
                System.Reflection.FieldInfo fieldInfo = type.GetField(fieldNameFormat, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                object value = fieldInfo.GetValue(entity); //值
                object value_Entity = fieldInfo.GetValue(_entity1);  //值1   
                if ((value != null && value_Entity == null) || (value == null && value_Entity != null) || (value != null && value_Entity != null && value.ToString() != value_Entity.ToString()))
                {
                    strReturn = strReturn + arrAllColumn[j] + ",";
                }
            }

            return strReturn.Trim(',').Split(',');
        }
    }
}
