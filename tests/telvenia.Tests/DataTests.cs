/*
 * Checks the mapping between rows and objects in telvenia.data. DataReader walks the rows of a
 * DataTable, or of a chosen table in a DataSet, and fills objects by property name or attribute.
 * DataTable2 turns objects into rows. BaseRecord reads, saves and deletes itself through the
 * ISqlAccess set on StaticSql, and FakeSql logs each call so the SQL text and table names can be
 * compared. StaticSql is static state, so its tests reset it to null in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using telvenia.data;
using Xunit;

namespace telvenia.Tests
{
    public class DataTests
    {
        public enum Level { Low, High }

        public class Rec
        {
            public int Id { get; set; }
            /// <summary>
            /// Read from column "nm" rather than from a column named Name.
            /// </summary>
            [IXmlReadField("nm")] public string Name { get; set; }
            public Level ByNumber { get; set; }
            public Level ByName { get; set; }
            /// <summary>
            /// Expected to keep "kept" after reading, although every row holds "row" in the Kept
            /// column.
            /// </summary>
            [IXmlIgnore(IXmlIgnoreAction.Write)] public string Kept { get; set; } = "kept";
        }

        static DataTable Table(string name, params object[][] rows)
        {
            var t = new DataTable(name);
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("nm");
            t.Columns.Add("ByNumber", typeof(int));
            t.Columns.Add("ByName");
            t.Columns.Add("Kept");
            t.Columns.Add("At", typeof(DateTime));
            // Every row shares ByNumber 1, ByName "High", Kept "row" and a null At, so only id and
            // nm vary.
            foreach (var r in rows) t.Rows.Add(r[0], r[1], 1, "High", "row", DBNull.Value);
            return t;
        }

        [Fact]
        public void DataReader_ReadAllMapsEachRowToAnObject()
        {
            Rec[] all = new DataReader(Table("t", new object[] { 1, "a" }, new object[] { 2, "b" })).ReadAll<Rec>();
            Assert.Equal(2, all.Length);
            // Id is filled from column "id" despite the case difference; ByNumber 1 and ByName
            // "High" both map to Level.High.
            Assert.Equal(new object[] { 2, "b", Level.High, Level.High, "kept" }, new object[] { all[1].Id, all[1].Name, all[1].ByNumber, all[1].ByName, all[1].Kept });
        }

        [Fact]
        public void DataReader_CursorMovesThroughRowsAndGettersDefaultOnNullOrMissing()
        {
            var r = new DataReader(Table("t", new object[] { 1, "a" }, new object[] { 2, DBNull.Value }));
            var first = new Rec();
            // ReadTo fills the object from the first row and moves on, so the next Read lands on
            // the second row.
            Assert.True(r.ReadTo(first));
            Assert.Equal("a", first.Name);
            Assert.True(r.Read());
            Assert.Equal(2, r["id"]);
            Assert.True(r.IsDbNull("nm"));
            // Null and missing fields give defaults: "" for strings, DateTime(1,1,1) for dates and
            // 0 for ints.
            Assert.Equal("", r.GetString("nm"));
            Assert.Equal(new DateTime(1, 1, 1), r.GetDateTime("At"));
            Assert.Equal(0, r.GetInt32("missing"));
            Assert.False(r.Read());
            Assert.True(r.IsEnd);
            // Read(0) jumps back to row 0 after the end has been reached.
            Assert.True(r.Read(0));
            Assert.Equal(1, r.GetInt32(0));
            Assert.Equal(new object[] { 1, 2 }, r.ReadValues("id"));
            var typedReader = new DataReader(Table("t", new object[] { 1, "a" }, new object[] { 2, "b" }));
            Assert.Equal(1, typedReader.Read<Rec>().Id);
            Assert.Equal(2, typedReader.Read<Rec>().Id);
            // Once the rows run out, Read<Rec> keeps returning null.
            Assert.Null(typedReader.Read<Rec>());
            Assert.Null(typedReader.Read<Rec>());
        }

        [Fact]
        public void DataReader_SelectsTablesOfADataSetAndIsEmptyAfterRemoveAll()
        {
            var ds = new DataSet();
            ds.Tables.Add(Table("one", new object[] { 1, "a" }));
            ds.Tables.Add(Table("two", new object[] { 2, "b" }, new object[] { 3, "c" }));
            var r = new DataReader(ds);
            // The reader starts on the first table, "one", which has one row.
            Assert.Equal(1, r.RecordCount);
            r.SelectTable("two");
            Assert.Equal(2, r.RecordCount);
            Assert.True(r.Read());
            Assert.Equal("b", r.GetString("nm"));
            // An index with no table returns false and leaves no table selected, so RecordCount
            // drops to 0.
            Assert.False(r.SelectTable(5));
            Assert.Equal(0, r.RecordCount);
            Assert.True(r.SelectTable(0));
            Assert.True(r.Read());
            r.RemoveAll(false);
            Assert.True(r.IsEnd);
            Assert.Equal("", r.GetString("nm"));
            Assert.False(r.ContainsField("nm"));
            Assert.Null(r.CheckFieldName(new[] { "nm" }));
            r.AddTable(new DataSet());
            Assert.Equal(0, r.RecordCount);
            // Adding ds back shows its first table's one row again, so ds still holds its tables
            // after RemoveAll(false).
            r.AddTable(ds);
            Assert.Equal(1, r.RecordCount);
            var emptyReader = new DataReader(new DataSet());
            Assert.False(emptyReader.Read());
            Assert.Equal(0, emptyReader.GetInt32("id"));
        }

        public class Item2
        {
            public int Id { get; set; }
            [IXmlWriteField("title")] public string Name { get; set; }
            public int? Score { get; set; }
        }

        [Fact]
        public void DataTable2_ImportsObjectsWithNullsAsRowsAndReadsThemBack()
        {
            var t = new DataTable2();
            t.ImportData(new List<Item2> { new Item2 { Id = 1, Name = "a" }, new Item2 { Id = 2, Score = 5 } });
            Assert.Equal(2, t.Rows.Count);
            // The column takes int, the underlying type of int?, and null values go in as DBNull.
            Assert.Equal(typeof(int), t.Columns["Score"].DataType);
            // Name is written under the column "title".
            Assert.Equal("a", t[0, "title"]);
            Assert.Equal(DBNull.Value, t[0, "Score"]);
            Assert.Equal(DBNull.Value, t[1, "title"]);
            Assert.Equal(5, t[1, "Score"]);
            Assert.Equal(2, t.ReadAt<Item2>(1).Id);
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(t.ReaedAll<Item2>(), i => i.Id));
        }

        public class Holder
        {
            public int Key { get; set; }
            [IXmlChilds] public Item2 Sub { get; set; }
        }

        public struct Pt
        {
            public int X { get; set; }
        }

        [Fact]
        public void DataTable2_ImportsUnsetChildsAndValueTypeItems()
        {
            var t = new DataTable2();
            // Sub is null, yet the test expects its "title" field to read as DBNull in the same
            // row as Key.
            t.ImportData(new Holder { Key = 3 });
            Assert.Equal(3, t[0, "Key"]);
            Assert.Equal(DBNull.Value, t[0, "title"]);

            t = new DataTable2();
            // Struct items are imported one row each, as class items are.
            t.ImportData(new List<Pt> { new Pt { X = 1 }, new Pt { X = 2 } });
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(2, t[1, "X"]);
        }

        public class Person : BaseRecord
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        class FakeSql : ISqlAccess
        {
            public readonly List<string> Log = new List<string>();
            public DataTable Result;
            /// <summary>
            /// Each call is logged, so the test can compare the SQL text and the table names in
            /// order.
            /// </summary>
            public DataTable QueryDataTable(string sql) { Log.Add(sql); return Result; }
            public bool InsertOrUpdateObj(string table, object entity) { Log.Add("save " + table + " " + ((Person)entity).Name); return true; }
            public bool DeleteObj(string table, object entity) { Log.Add("delete " + table + " " + ((Person)entity).Id); return true; }
        }

        [Fact]
        public void BaseRecord_ReadsSavesAndDeletesThroughTheCallersAdapter()
        {
            var t = new DataTable();
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("name", typeof(string));
            t.Rows.Add(1, "Tom");
            var sql = new FakeSql { Result = t };
            StaticSql.SetSqlAccessObject(sql);
            try
            {
                var p = new Person();
                // The query names the table after the class, Person, and the row fills Id and Name
                // from columns "id" and "name".
                Assert.True(p.ReadSqlWhen("id=1"));
                Assert.Equal(1, p.Id);
                Assert.Equal("Tom", p.Name);
                Assert.True(p.SaveSql());
                // DeleteSql is given an explicit table, while SaveSql with no argument uses
                // Person.
                Assert.True(p.DeleteSql("People"));
                Assert.Equal(new[] { "select * from Person where id=1", "save Person Tom", "delete People 1" }, sql.Log);
            }
            finally { StaticSql.SetSqlAccessObject(null); }
        }

        [Fact]
        public void BaseRecord_ReportsFalseWithoutAdapterConditionOrRow()
        {
            var p = new Person { Name = "x" };
            // No adapter is set, so all three return false; since each one is false, || evaluates
            // all of them.
            Assert.False(p.ReadSqlWhen("id=1") || p.SaveSql() || p.DeleteSql());
            var sql = new FakeSql { Result = new DataTable() };
            StaticSql.SetSqlAccessObject(sql);
            try
            {
                // A blank condition and a blank table name send nothing; only the id=2 query is
                // logged, and with no rows it returns false and leaves Name as "x".
                Assert.False(p.ReadSqlWhen("") || p.SaveSql(" ") || p.ReadSqlWhen("id=2"));
                Assert.Equal(new[] { "select * from Person where id=2" }, sql.Log);
                Assert.Equal("x", p.Name);
            }
            finally { StaticSql.SetSqlAccessObject(null); }
        }

        [Fact]
        public void BaseRecord_ToDataTableGivesOneRowOfItsProperties()
        {
            DataTable t = new Person { Id = 3, Name = "Ann" }.ToDataTable();
            Assert.Equal(1, t.Rows.Count);
            Assert.Equal(3, t.Rows[0]["Id"]);
            Assert.Equal("Ann", t.Rows[0]["Name"]);
            // The table also has a "Tag" column, which Person does not declare, holding DBNull.
            Assert.Equal(DBNull.Value, t.Rows[0]["Tag"]);
        }
    }
}
