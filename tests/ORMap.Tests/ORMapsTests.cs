/*
 * Tests ORMaps<Member, List<Member>>, which fills a caller's list from conditional, sorted queries
 * and saves a list back to the Member table. Each test starts from four rows, row 4 having a NULL
 * Name so the null operators have something to select. Maps pairs the list with a fresh Member,
 * and Ids flattens the list into an Id string so that both content and order can be compared. The
 * tests cover every Operation value, multi-column sorting, a caller-owned DbCore, failing queries,
 * DataTable conversion, all-or-nothing saving and the MsAccess database type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Database;
using Xunit;

namespace ORMap.Tests
{
    /// <summary>
    /// ORMaps的各项操作，数据库类型与连接串取自实体类Member的静态方法
    /// </summary>
    public class ORMapsTests
    {
        /// <summary>
        /// Runs before every test, because xUnit creates a new instance for each one.
        /// </summary>
        public ORMapsTests()
        {
            TestDatabase.Reset("(1,'ann',30),(2,'bob',40),(3,'cy',50),(4,NULL,60)");
        }

        private static ORMaps<Member, List<Member>> Maps(List<Member> list)
        {
            return new ORMaps<Member, List<Member>>(new Member(), list);
        }

        /// <summary>
        /// Joins the Ids in list order, e.g. Ids 2 and 3 give "2,3"; an empty list gives "".
        /// </summary>
        private static string Ids(List<Member> list)
        {
            string strIds = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                strIds += (i > 0 ? "," : "") + list[i].Id;
            }
            return strIds;
        }

        [Fact]
        public void GetEntitysAddsTheMatchingRowsToTheList()
        {
            List<Member> list = new List<Member>();
            // The same list object is expected back, not a copy.
            Assert.Same(list, Maps(list).GetEntitys(TestDatabase.List("Age", 40)));
            Assert.Equal("bob", list[0].Name);
            // The list already holds bob (2); the LIKE query adds cy (3), so "2,3" shows that
            // entities are appended, not replaced.
            Maps(list).GetEntitys(TestDatabase.List("Name", "c%"), Operation.LIKE);
            Assert.Equal("2,3", Ids(list));
            Assert.Equal(50, list[1].Age);
        }

        /// <summary>
        /// Each row gives an operator, column, value and the expected Ids sorted by Id. The null
        /// operators pass null as the value, and the second IN row mixes an unquoted and a quoted
        /// name, both expected to match.
        /// </summary>
        [Theory]
        [InlineData(Operation.EQUAL, "Age", 40, "2")]
        [InlineData(Operation.NOT_EQUAL, "Age", 40, "1,3,4")]
        [InlineData(Operation.GREATER_THAN, "Age", 40, "3,4")]
        [InlineData(Operation.GREATER_EQUAL, "Age", 40, "2,3,4")]
        [InlineData(Operation.LOWER_THAN, "Age", 40, "1")]
        [InlineData(Operation.LOWER_EQUAL, "Age", 40, "1,2")]
        [InlineData(Operation.LIKE, "Name", "%n%", "1")]
        [InlineData(Operation.NOT_LIKE, "Name", "%n%", "2,3")]
        [InlineData(Operation.IS_NULL, "Name", null, "4")]
        [InlineData(Operation.IS_NOT_NULL, "Name", null, "1,2,3")]
        [InlineData(Operation.IN, "Id", "1,3", "1,3")]
        [InlineData(Operation.IN, "Name", "ann, 'cy'", "1,3")]
        [InlineData(Operation.NOT_IN, "Id", "1,3", "2,4")]
        public void EachOperatorSelectsItsRows(Operation operate, string column, object value, string expectedIds)
        {
            List<Member> list = new List<Member>();
            // Sorting by Id ascending fixes the order of the expected string.
            Maps(list).GetEntitys(TestDatabase.List(column, value), new Operation[] { operate }, new string[] { "Id" }, new SortDirection[] { SortDirection.ASC });
            Assert.Equal(expectedIds, Ids(list));
        }

        [Fact]
        public void AConditionAfterOneWithoutParameterGetsItsOwnValue()
        {
            List<Member> list = new List<Member>();
            // Id IN 1,2,3 and Name IS NOT NULL keep 1, 2 and 3, and only Age >= 40 removes row 1;
            // "2,3" therefore requires 40 to be bound to Age even though the preceding condition
            // takes no parameter.
            Maps(list).GetEntitys(TestDatabase.List("Id", "1,2,3", "Name", null, "Age", 40), new Operation[] { Operation.IN, Operation.IS_NOT_NULL, Operation.GREATER_EQUAL }, new string[] { "Id" }, new SortDirection[] { SortDirection.ASC });
            Assert.Equal("2,3", Ids(list));
        }

        [Fact]
        public void GetEntitysSortsInTheOrderAsked()
        {
            TestDatabase.Reset("(1,'ann',40),(2,'bob',30),(3,'cy',40)");
            List<Member> list = new List<Member>();
            // No conditions and no operations; with ages 40, 30, 40, sorting by Age DESC then Id
            // ASC gives 1,3 (age 40) and then 2.
            Maps(list).GetEntitys(TestDatabase.List(), new Operation[0], new string[] { "Age", "Id" }, new SortDirection[] { SortDirection.DESC, SortDirection.ASC });
            Assert.Equal("1,3,2", Ids(list));
        }

        [Fact]
        public void GetEntitysRunsOnTheCallersDbCore()
        {
            // The test opens and closes this connection itself; ORMaps is only given it.
            DbCore dbCore = new DbCore(DatabaseType.MSSql, Member.GetConnectionString());
            dbCore.Open();
            List<Member> list = new List<Member>();
            Maps(list).GetEntitys(dbCore, TestDatabase.List("Age", 30), new Operation[] { Operation.GREATER_THAN }, new string[] { "Id" }, new SortDirection[] { SortDirection.DESC });
            // The first query (Age > 30, Id DESC) adds 4,3,2, and this one, with no sort, adds row
            // 1, giving "4,3,2,1".
            Maps(list).GetEntitys(dbCore, TestDatabase.List("Age", 30), new Operation[] { Operation.EQUAL }, new string[0], new SortDirection[0]);
            dbCore.Close();
            Assert.Equal("4,3,2,1", Ids(list));
        }

        [Fact]
        public void AFailingQueryThrowsInsteadOfReturningAnEmptyList()
        {
            List<Member> list = new List<Member>();
            string[] arrSortColumn = new string[] { "NoSuchColumn" };
            SortDirection[] arrSort = new SortDirection[] { SortDirection.ASC };
            // The unknown sort column must raise an error both when ORMaps opens its own
            // connection and when it is given dbCore.
            Assert.ThrowsAny<Exception>(delegate { Maps(list).GetEntitys(TestDatabase.List(), new Operation[0], arrSortColumn, arrSort); });
            DbCore dbCore = new DbCore(DatabaseType.MSSql, Member.GetConnectionString());
            dbCore.Open();
            Assert.ThrowsAny<Exception>(delegate { Maps(list).GetEntitys(dbCore, TestDatabase.List(), new Operation[0], arrSortColumn, arrSort); });
            dbCore.Close();
        }

        [Fact]
        public void ToDataTableHasAColumnPerProperty()
        {
            List<Member> list = new List<Member>();
            list.Add(TestDatabase.NewMember(7, "gus", 70));
            // The table is expected to be named after the entity type, with one column per
            // property, typed by the property's type.
            DataTable dt = Maps(list).ToDataTable();
            Assert.Equal("Member", dt.TableName);
            Assert.Equal(typeof(int), dt.Columns["Age"].DataType);
            Assert.Equal("gus", dt.Rows[0]["Name"]);
            Assert.Equal(70, dt.Rows[0]["Age"]);
        }

        [Fact]
        public void SaveUpdatesExistingRowsAndInsertsNewOnes()
        {
            List<Member> list = new List<Member>();
            list.Add(TestDatabase.NewMember(2, "rob", 41));
            list.Add(TestDatabase.NewMember(5, "eve", 25));
            ORMaps<Member, List<Member>> maps = Maps(list);
            // ToDataTable is called on the same instance before Save, which must still report 2
            // rows: row 2 updated and row 5 inserted.
            maps.ToDataTable();
            Assert.Equal(2, maps.Save());
            Assert.Equal("1 ann 30|2 rob 41|3 cy 50|4  60|5 eve 25", TestDatabase.Rows());
        }

        [Fact]
        public void SaveRollsBackTheWholeListWhenOneEntityFails()
        {
            List<Member> list = new List<Member>();
            list.Add(TestDatabase.NewMember(2, "rob", 41));
            // The 19-character name exceeds VARCHAR(10), so this entity fails after row 2's
            // update. The expected table is untouched, which means that update is rolled back.
            list.Add(TestDatabase.NewMember(5, "a name far too long", 25));
            Assert.ThrowsAny<Exception>(delegate { Maps(list).Save(); });
            Assert.Equal("1 ann 30|2 bob 40|3 cy 50|4  60", TestDatabase.Rows());
        }

        [Fact]
        public void AnOleDbTypeReplacesParametersByPosition()
        {
            // This static field is shared by every test, so the finally block restores MSSql even
            // when an assertion fails.
            Member.CurrentDatabaseType = DatabaseType.MsAccess;
            try
            {
                List<Member> list = new List<Member>();
                // The two conditions, Name then Age, must each receive their own value for only
                // row 2 to match.
                Maps(list).GetEntitys(TestDatabase.List("Name", "bob", "Age", 40), Operation.EQUAL);
                Assert.Equal("2", Ids(list));
                list[0].Age = 42;
                // The list holds only bob with Age 42, so one changed row is expected.
                Assert.Equal(1, Maps(list).Save());
                Assert.Equal("1 ann 30|2 bob 42|3 cy 50|4  60", TestDatabase.Rows());
            }
            finally
            {
                Member.CurrentDatabaseType = DatabaseType.MSSql;
            }
        }
    }
}
