/*
 * Builds SQL text from column arrays: WHERE clauses joined by AND with a named parameter per
 * compared column, ORDER BY lists, and operator and sort keywords. Each WHERE builder takes its
 * placeholder prefix from dbCore.GetCurrentParameterToken and names the parameter after the
 * trimmed column, so callers must bind values under those same names. The ref overloads also
 * shrink the column array to only the columns that received a placeholder. ReplaceSqlParameters
 * can later rewrite those named placeholders to another token.
 */
namespace ORMap {
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Database.Extend;
    using System.Database.Extend.Class;
    using System.Database;

    internal class Common {
        internal static string ConstructWhereCondition(string[] arrColumn, DbCore dbCore) {
            string strWhere = string.Empty;
            for (int i = 0; i < arrColumn.Length; i++) {
                strWhere += arrColumn[i] + "=" + dbCore.GetCurrentParameterToken + arrColumn[i].Trim() + " AND ";
            }

            // The loop always leaves a trailing " AND " of five characters. Cutting four removes
            // "AND " but keeps the space before it.
            if (strWhere.Length > 4) {
                return strWhere.Substring(0, strWhere.Length - 4);
            } else {
                return "";
            }
        }

        private static string ConstructWhereCondition(ref string[] arrColumn, DbCore dbCore, Operation oper) {
            string strWhere = string.Empty;
            string _strOper = ParserOperation(oper);
            List<string> _listColumn = new List<string>();

            for (int i = 0; i < arrColumn.Length; i++) {
                // IN and NOT IN get a single placeholder in parentheses. IS NULL and IS NOT NULL
                // need no value, so those columns get no placeholder and are not added to the
                // list.
                if (oper == Operation.IN || oper == Operation.NOT_IN) {
                    _listColumn.Add(arrColumn[i]);
                    strWhere += arrColumn[i] + _strOper + " ( " + dbCore.GetCurrentParameterToken + arrColumn[i].Trim() + " ) AND ";
                    continue;
                } else if (oper == Operation.IS_NULL || oper == Operation.IS_NOT_NULL) {
                    strWhere += arrColumn[i] + _strOper + " AND ";
                    continue;
                } else {
                    _listColumn.Add(arrColumn[i]);
                    strWhere += arrColumn[i] + _strOper + dbCore.GetCurrentParameterToken + arrColumn[i].Trim() + " AND ";
                }
            }
            // The caller's array is replaced only when some IS NULL or IS NOT NULL column was
            // dropped. The new array keeps the remaining columns in their original order, so its
            // length matches the parameters the caller must bind.
            if (arrColumn.Length != _listColumn.Count) {
                arrColumn = new string[_listColumn.Count];
                _listColumn.CopyTo(arrColumn);
            }
            if (strWhere.Length > 4) {
                return strWhere.Substring(0, strWhere.Length - 4);
            } else {
                return "";
            }
        }

        /// <summary>
        /// 构造Where条件，column的name值和对应的value值
        /// </summary>
        /// <param name="arrColumn">Where条件中的字段</param>
        /// <param name="dbCore">数据接口</param>
        /// <param name="arrOperate">字段对应的比较符号</param>
        /// <param name="colValues">字段对应的值；IN与NOT IN的值按逗号拆分（去掉两端的空格与单引号）为string[]写回，每个值一个参数（字段名_序号）</param>
        /// <returns>返回where条件的SQL语句</returns>
        internal static string ConstructWhereCondition(ref string[] arrColumn, DbCore dbCore, Operation[] arrOperate, object[] colValues) {
            string strWhere = string.Empty;
            List<string> _listColumn = new List<string>();

            for (int i = 0; i < arrColumn.Length; i++) {
                // arrOperate and colValues are indexed by the same i as arrColumn, so both must be
                // at least as long as arrColumn.
                string _strOper = ParserOperation(arrOperate[i]);
                if (arrOperate[i] == Operation.IN || arrOperate[i] == Operation.NOT_IN) {
                    string[] arrValue = colValues[i].ToString().Split(',');
                    string strParameters = string.Empty;
                    for (int j = 0; j < arrValue.Length; j++) {
                        // For the value "'a', 'b'", this yields ["a","b"] and the placeholders
                        // "@col_0, @col_1, ".
                        arrValue[j] = arrValue[j].Trim().Trim('\'');
                        strParameters += dbCore.GetCurrentParameterToken + arrColumn[i].Trim() + "_" + j + ", ";
                    }
                    // The caller's colValues entry changes from the original list text to the
                    // split string array, one element per _j parameter.
                    colValues[i] = arrValue;
                    _listColumn.Add(arrColumn[i]);
                    // TrimEnd strips the final ", ", which gives "col IN ( @col_0, @col_1 ) AND ".
                    strWhere += arrColumn[i] + _strOper + " ( " + strParameters.TrimEnd(',', ' ') + " ) AND ";
                    continue;
                } else if (arrOperate[i] == Operation.IS_NULL || arrOperate[i] == Operation.IS_NOT_NULL) {
                    strWhere += arrColumn[i] + _strOper + " AND ";
                    continue;
                } else {
                    _listColumn.Add(arrColumn[i]);
                    strWhere += arrColumn[i] + _strOper + dbCore.GetCurrentParameterToken + arrColumn[i].Trim() + " AND ";
                }
            }
            if (arrColumn.Length != _listColumn.Count) {
                arrColumn = new string[_listColumn.Count];
                _listColumn.CopyTo(arrColumn);
            }
            if (strWhere.Length > 4) {
                return strWhere.Substring(0, strWhere.Length - 4);
            } else {
                return "";
            }
        }

        internal static string ConstructOrderBySql(string[] arrSortColumn, SortDirection[] arrSort) {
            string strOrderBy = string.Empty;
            // The sort text is built only when there is at least one column and the two arrays
            // have equal length. Otherwise the result is an empty string.
            if (arrSortColumn.Length > 0 && arrSortColumn.Length == arrSort.Length) {
                strOrderBy = " ORDER BY ";
                for (int i = 0; i < arrSortColumn.Length; i++) {
                    strOrderBy += arrSortColumn[i] + " " + ParserSortDirection(arrSort[i]) + " ,";
                }
                // Trim removes only the comma left after the last column. For ["a","b"] with
                // [ASC,DESC], the result is " ORDER BY a  ASC  ,b  DESC  ".
                strOrderBy = strOrderBy.Trim(',');
            }
            return strOrderBy;
        }

        /// <summary>
        /// 转换操作符
        /// </summary>
        internal static string ParserOperation(Operation oper) {
            // Symbol operators are returned without padding, while keyword operators carry
            // surrounding spaces so they can be concatenated directly after a column name. Any
            // unlisted value falls back to "=".
            string _strOper = "=";
            switch (oper) {
                case Operation.EQUAL:
                    _strOper = "=";
                    break;
                case Operation.NOT_EQUAL:
                    _strOper = "<>";
                    break;
                case Operation.GREATER_THAN:
                    _strOper = ">";
                    break;
                case Operation.GREATER_EQUAL:
                    _strOper = ">=";
                    break;
                case Operation.LOWER_THAN:
                    _strOper = "<";
                    break;
                case Operation.LOWER_EQUAL:
                    _strOper = "<=";
                    break;
                case Operation.LIKE:
                    _strOper = " LIKE ";
                    break;
                case Operation.NOT_LIKE:
                    _strOper = " NOT LIKE ";
                    break;
                case Operation.IS_NULL:
                    _strOper = " IS NULL ";
                    break;
                case Operation.IS_NOT_NULL:
                    _strOper = " IS NOT NULL ";
                    break;
                case Operation.IN:
                    _strOper = " IN ";
                    break;
                case Operation.NOT_IN:
                    _strOper = " NOT IN ";
                    break;
                default:
                    _strOper = "=";
                    break;
            }
            return _strOper;
        }

        internal static string ParserSortDirection(SortDirection sort) {
            string _strSort = string.Empty;
            switch (sort) {
                case SortDirection.ASC:
                    _strSort = " ASC ";
                    break;
                case SortDirection.DESC:
                    _strSort = " DESC ";
                    break;
                // Unrecognized directions sort ascending.
                default:
                    _strSort = " ASC ";
                    break;
            }
            return _strSort;
        }

        /// <summary>
        /// 替换Sql参数
        /// </summary>
        /// <param name="strSql">原始Sql</param>
        /// <param name="strToken">原始参数符号</param>
        /// <param name="strReplaceToken">替换参数符号</param>
        /// <returns>替换后的Sql</returns>
        internal static string ReplaceSqlParameters(string strSql, string strToken, string strReplaceToken) {
            // Each pass handles the first remaining occurrence of strToken, and the loop ends once
            // no occurrence is left.
            while (strSql.IndexOf(strToken) != -1) {
                int Loc = strSql.IndexOf(strToken);
                int MinLoc = int.MaxValue;
                // A parameter name ends at the nearest space, comma or closing parenthesis after
                // it, or at the end of the string when none follows.
                int SpaceLoc = strSql.IndexOf(" ", Loc);
                int CommaLoc = strSql.IndexOf(",", Loc);
                int ExprssLoc = strSql.IndexOf(")", Loc);

                if (SpaceLoc != -1) MinLoc = Math.Min(MinLoc, SpaceLoc);
                if (CommaLoc != -1) MinLoc = Math.Min(MinLoc, CommaLoc);
                if (ExprssLoc != -1) MinLoc = Math.Min(MinLoc, ExprssLoc);
                if (MinLoc == int.MaxValue) MinLoc = strSql.Length;

                // Trace for "a=@id AND b=@name" with "@" replaced by "?": the first pass takes
                // "@id" and gives "a=? AND b=@name". The second pass takes "@name", which runs to
                // the end of the string, and gives "a=? AND b=?".
                string strParameter = strSql.Substring(Loc, MinLoc - Loc);
                string strStrt = strSql.Substring(0, MinLoc);
                string strEnd = strSql.Substring(MinLoc);

                // The replacement applies only to the text up to the end of the current parameter,
                // so the SQL after it is left untouched in this pass.
                strStrt = strStrt.Replace(strParameter, strReplaceToken);
                strSql = strStrt + strEnd;
            }
            return strSql;
        }

        /// <summary>
        /// 格式化Entity类中的成员变量
        /// </summary>
        /// <param name="strField">格式化前Entity成员变量的名称</param>
        /// <returns>格式化后Entity成员变量的名称</returns>
        internal static string GetFormatEntityPrivateField(string strField) {
            // For example, "UserName " becomes "_username".
            return "_" + strField.ToLower().Trim();
        }

        /// <summary>
        /// 测试处理
        /// </summary>
        internal static void Prepared() {
            // The call order is region, then xx, then yyy. yyy calls zzz, which runs xxx and then
            // region again.
            region(); xx(); yyy();
        }

        private static void region() { }
        private static void yyy() {
            zzz();
        }

        private static void zzz() {
            xxx(); region();
        }
        private static void xx() { }
        private static void xxx() {
            // Calls ClassMethod1 on the instance returned by SingletonProvider for Class1.
            SingletonProvider<Class1>.Instance.ClassMethod1();
        }
    }
}
