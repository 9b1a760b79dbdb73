/*
 * Tests ORMaping<Member> reads and writes against the Member table, which is rebuilt before every
 * test. Each test builds a mapper through Map, runs one query or write, and then checks either the
 * returned value or the whole table as printed by TestDatabase.Rows. Conditions and values are
 * passed both as a Hashtable and as a ListDictionary built from key/value pairs, so most
 * operations are asserted for both forms.
 */
using System;
using System.Data;
using Xunit;

namespace ORMap.Tests
{
    /// <summary>
    /// ORMaping的各项操作，经App.config配置的数据库执行
    /// </summary>
    public class ORMapingTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test and each one
        /// starts from rows 1 ann 30, 2 bob 40, 3 cy 50, whatever earlier tests wrote.
        /// </summary>
        public ORMapingTests()
        {
            TestDatabase.Reset("(1,'ann',30),(2,'bob',40),(3,'cy',50)");
        }

        /// <summary>
        /// The fresh Member passed second is, as GetEntityFillsTheSecondEntity asserts, the object
        /// that lookups fill and return.
        /// </summary>
        private static ORMaping<Member> Map(Member member)
        {
            return new ORMaping<Member>(member, new Member());
        }

        [Fact]
        public void GetDataTableReturnsTheMatchingRows()
        {
            DataTable dt = Map(new Member()).GetDataTable(TestDatabase.Hash("Age", 40));
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("bob", dt.Rows[0]["Name"]);
            // An empty ListDictionary is expected to select all three rows.
            Assert.Equal(3, Map(new Member()).GetDataTable(TestDatabase.List()).Rows.Count);
        }

        [Fact]
        public void GetEntityFillsTheSecondEntity()
        {
            Member member = new Member();
            member.Id = 2;
            Member found = new Member();
            // Asserts the very instance passed second comes back, filled from row 2, rather than a
            // new object.
            Assert.Same(found, new ORMaping<Member>(member, found).GetEntity());
            Assert.Equal("bob", found.Name);
            Assert.Equal(40, found.Age);
            Assert.Equal(3, Map(new Member()).GetEntity(TestDatabase.Hash("Name", "cy")).Id);
            Assert.Equal(1, Map(new Member()).GetEntity(TestDatabase.List("Age", 30)).Id);
            Member byAny = new Member();
            byAny.Name = "cy";
            // Only Name is set here (Id and Age stay 0), and the expected Age 50 is row 3's.
            Assert.Equal(50, Map(byAny).GetEntityByAny().Age);
            Assert.Equal("bob", new ORMaping<Member>(member).GetEntity().Name);
        }

        [Fact]
        public void GetEntityWithNoMatchingRowReturnsNull()
        {
            Member member = new Member();
            member.Id = 9;
            // Id 9 matches no row, so null is expected rather than an empty entity.
            Assert.Null(Map(member).GetEntity());
            Member found = new Member();
            ORMaping<Member> map = new ORMaping<Member>(new Member(), found);
            Assert.Null(map.GetEntity(TestDatabase.Hash("Name", "nobody")));
            // The same map, after a miss, still returns the given instance on a hit.
            Assert.Same(found, map.GetEntity(TestDatabase.Hash("Name", "bob")));
        }

        [Fact]
        public void InsertWritesTheGivenColumns()
        {
            // Empties the table so the four inserts below produce exactly the expected rows.
            TestDatabase.Reset("");
            Assert.Equal(1, Map(TestDatabase.NewMember(1, "ann", 30)).Insert());
            Assert.Equal(1, Map(new Member()).Insert(TestDatabase.Hash("Id", 2, "Name", "bob")));
            Assert.Equal(1, Map(new Member()).Insert(TestDatabase.List("Id", 3, "Age", 50)));
            Assert.Equal(1, Map(TestDatabase.NewMember(4, "dan", 0)).Insert(new Member()));
            // NULL prints as empty, so "2 bob " has no Age and "3  50" no Name; row 4 shows no Age
            // although its Age is 0, the same value as the new Member passed to Insert.
            Assert.Equal("1 ann 30|2 bob |3  50|4 dan ", TestDatabase.Rows());
        }

        [Fact]
        public void UpdateWritesTheChangedColumns()
        {
            // The two members differ only in Age (31 against 30), so Age is the column expected to
            // change.
            Assert.Equal(1, Map(TestDatabase.NewMember(1, "ann", 31)).Update(TestDatabase.NewMember(1, "ann", 30)));
            Assert.Equal(1, Map(new Member()).Update(TestDatabase.Hash("Id", 2), TestDatabase.Hash("Age", 41)));
            Assert.Equal(1, Map(new Member()).Update(TestDatabase.List("Id", 3), TestDatabase.List("Age", 51)));
            Assert.Equal("1 ann 31|2 bob 41|3 cy 51", TestDatabase.Rows());
        }

        [Fact]
        public void UpdateOfAColumnInTheConditionKeepsBothValues()
        {
            // Name is both the condition ("bob") and the new value ("rob"); the expected row 2
            // "rob" needs both values to reach the statement.
            Assert.Equal(1, Map(new Member()).Update(TestDatabase.Hash("Name", "bob"), TestDatabase.Hash("Name", "rob")));
            Assert.Equal("1 ann 30|2 rob 40|3 cy 50", TestDatabase.Rows());
        }

        [Fact]
        public void DeleteRemovesTheMatchingRows()
        {
            Member member = new Member();
            member.Id = 1;
            Assert.Equal(1, Map(member).Delete());
            Assert.Equal(1, Map(new Member()).Delete(TestDatabase.Hash("Name", "bob")));
            // Row 1 was already deleted, so Age 30 matches nothing and 0 rows are expected.
            Assert.Equal(0, Map(new Member()).Delete(TestDatabase.List("Age", 30)));
            Assert.Equal("3 cy 50", TestDatabase.Rows());
        }

        [Fact]
        public void SaveUpdatesWhenTheKeyIsTheOldOnesElseInserts()
        {
            Member member = TestDatabase.NewMember(2, "bob", 42);
            // The member's key 2 equals the old entity's key, so an update of row 2 to Age 42 is
            // expected.
            Assert.Equal(1, Map(member).Save(new Member(), TestDatabase.NewMember(2, "bob", 40)));
            // A null old entity means the member is inserted.
            Assert.Equal(1, Map(TestDatabase.NewMember(4, "dan", 20)).Save(new Member(), null));
            // Key 5 differs from the old entity's key 2, so a new row is expected, not a change to
            // row 2.
            Assert.Equal(1, Map(TestDatabase.NewMember(5, "eve", 25)).Save(new Member(), TestDatabase.NewMember(2, "bob", 42)));
            Assert.Equal("1 ann 30|2 bob 42|3 cy 50|4 dan 20|5 eve 25", TestDatabase.Rows());
        }

        [Fact]
        public void SaveByAnyComparesTheConditionColumns()
        {
            Member condition = new Member();
            condition.Name = "cy";
            Member member = TestDatabase.NewMember(3, "cy", 55);
            // The member's Name "cy" equals the old entity's value in the condition column, so row
            // 3 is updated to 55.
            Assert.Equal(1, Map(member).SaveByAny(new Member(), condition, TestDatabase.NewMember(3, "cy", 50)));
            Member other = TestDatabase.NewMember(6, "fay", 60);
            // "fay" differs from the old entity's Name "cy", so a new row 6 is inserted instead.
            Assert.Equal(1, Map(other).SaveByAny(new Member(), condition, TestDatabase.NewMember(3, "cy", 50)));
            Assert.Equal("1 ann 30|2 bob 40|3 cy 55|6 fay 60", TestDatabase.Rows());
        }

        [Fact]
        public void SaveWithConditionsUpdatesAnExistingRowElseInserts()
        {
            // Id 1 exists, so only its Age changes to 33.
            Assert.Equal(1, Map(new Member()).Save(TestDatabase.Hash("Id", 1), TestDatabase.Hash("Age", 33)));
            // Id 7 does not exist, so the values are inserted and Age stays NULL.
            Assert.Equal(1, Map(new Member()).Save(TestDatabase.List("Id", 7), TestDatabase.List("Id", 7, "Name", "gus")));
            Assert.Equal("1 ann 33|2 bob 40|3 cy 50|7 gus ", TestDatabase.Rows());
        }

        [Fact]
        public void MaxIDIsTheLargestValueOrZeroOnAnEmptyTable()
        {
            // Without a column name, Id is used: the largest of 1, 2, 3 is 3.
            Assert.Equal(3, Map(new Member()).GetInt32MaxID());
            Assert.Equal(50, Map(new Member()).GetInt32MaxID("Age"));
            Assert.Equal(50L, Map(new Member()).GetInt64MaxID("Age"));
            TestDatabase.Reset("");
            // An empty table is expected to give 0 rather than null or an exception.
            Assert.Equal(0L, Map(new Member()).GetInt64MaxID());
        }
    }
}
