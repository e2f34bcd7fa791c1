/*
 * Tests JsonContent, which collects named items, objects and DataTable rows and renders them as
 * one JSON object through ToJson. Most tests reparse the output with the framework's JSON-to-XML
 * reader, so the text must be valid JSON. In that reader a member comes back as an element named
 * after its key, and a JSON null comes back as an element whose type attribute is "null". The
 * options covered are value quoting, null skipping, the name of the rows array and the newline
 * flags.
 */
using System;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using telvenia.data;
using Xunit;

namespace telvenia.Tests
{
    public class JsonTests
    {
        // Parses the text with the framework's JSON reader, so invalid JSON throws.
        static XElement Parse(string json)
        {
            using (var r = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
                return XElement.Load(r);
        }

        /// <summary>
        /// The first row's name holds a quote and a backslash, so escaping is checked inside array
        /// rows as well as in plain items.
        /// </summary>
        static DataTable Rows()
        {
            var t = new DataTable();
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("nm", typeof(string));
            t.Rows.Add(1, "a\"b\\");
            t.Rows.Add(2, "c");
            return t;
        }

        /// <summary>
        /// When AddQuoteForValue is true even the integer is written as a string. When false,
        /// numbers stay bare. Members are joined with ", " and each key is followed by ": ".
        /// </summary>
        [Theory]
        [InlineData(true, "{\"name\": \"Tom\", \"age\": \"30\"}")]
        [InlineData(false, "{\"name\": \"Tom\", \"age\": 30}")]
        public void Json_BuildsAnObjectFromItems(bool quote, string expected)
        {
            var j = new JsonContent { AddQuoteForValue = quote };
            j.AddItem("name", "Tom");
            j.AddItem("age", 30);
            Assert.Equal(expected, j.ToJson());
        }

        [Fact]
        public void Json_WritesValidLiteralsAndEscapesText()
        {
            // The expected text shows several rules. A single quote is left unescaped. The null
            // object is left out because IgnoreNullValue is on by default. A DateTime is quoted in
            // yyyy-MM-dd HH:mm:ss form. A second AddItem under "f" leaves one member holding the
            // later value.
            var j = new JsonContent { AddQuoteForValue = false };
            j.AddItem("ok", true);
            j.AddItem("s", "a'b\"c\\d");
            j.AddObject("o", "x\"y");
            j.AddObject("n", null);
            j.AddItem("d", new DateTime(2024, 1, 2, 3, 4, 5));
            j.AddItem("f", 2.50);
            j.AddItem("f", 1.25);
            string json = j.ToJson();
            Assert.Equal("{\"ok\": true, \"s\": \"a'b\\\"c\\\\d\", \"o\": \"x\\\"y\", \"d\": \"2024-01-02 03:04:05\", \"f\": 1.25}", json);
            XElement x = Parse(json);
            Assert.Equal("a'b\"c\\d", (string)x.Element("s"));
            Assert.Equal("x\"y", (string)x.Element("o"));
            // Turning IgnoreNullValue off after the items were added changes the next ToJson, so
            // the option is read when rendering.
            j.IgnoreNullValue = false;
            Assert.Equal("null", Parse(j.ToJson()).Element("n").Attribute("type").Value);
        }

        [Fact]
        public void Json_EscapesControlCharsAndWritesCellsAsValidValues()
        {
            var t = new DataTable();
            t.Columns.Add("nm", typeof(string));
            t.Columns.Add("v", typeof(double));
            t.Columns.Add("ok", typeof(bool));
            t.Rows.Add("l1\r\nl2\t", 2.5, true);
            t.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);
            var j = new JsonContent { AddQuoteForValue = false, Text = "rows" };
            j.AddItem("s", "it's\na");
            j.AddObject("C:\\temp", "x\ny\u0001");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string json;
            try
            {
                // The de-DE culture uses a comma as the decimal separator. Setting it around
                // AddItem, AddData and ToJson shows that doubles are still written with a point.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                j.AddItem("f", 1.25);
                j.AddData(t);
                json = j.ToJson();
            }
            finally
            {
                // Restoring the culture in finally keeps later tests on this thread unaffected
                // even if a call above throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Contains("\"s\": \"it's\\na\", \"C:\\\\temp\": \"x\\ny\\u0001\", \"f\": 1.25", json);
            Assert.Contains("\"nm\": \"l1\\r\\nl2\\t\", \"v\": 2.5, \"ok\": true}", json);
            XElement x = Parse(json);
            Assert.Equal("it's\na", (string)x.Element("s"));
            // The rows sit in an array under the key set by Text, here "rows".
            XElement[] rows = new System.Collections.Generic.List<XElement>(x.Element("rows").Elements()).ToArray();
            Assert.Equal("l1\r\nl2\t", (string)rows[0].Element("nm"));
            Assert.Equal("null", rows[1].Element("nm").Attribute("type").Value);
            Assert.Equal("null", rows[1].Element("v").Attribute("type").Value);
            Assert.Equal("null", rows[1].Element("ok").Attribute("type").Value);
        }

        [Fact]
        public void Json_AddDataPutsEscapedRowsInAnArrayNamedByText()
        {
            var j = new JsonContent { Text = "rows" };
            j.AddItem("n", 2);
            j.AddData(Rows());
            XElement x = Parse(j.ToJson());
            Assert.Equal("2", (string)x.Element("n"));
            Assert.Equal(new[] { "a\"b\\", "c" }, Array.ConvertAll(new System.Collections.Generic.List<XElement>(x.Element("rows").Elements()).ToArray(), e => (string)e.Element("nm")));

            // With newlines after fields but not after rows, the output must still parse and must
            // have no line ending in a trailing space.
            j.NewLineAfterField = true;
            j.NewLineAfterRow = false;
            string lines = j.ToJson();
            Parse(lines);
            Assert.DoesNotContain(" \n", lines);
        }

        [Fact]
        public void Json_AddItemWithATableWritesItsRowsAsAnArray()
        {
            var j = new JsonContent();
            // A DataTable passed to AddItem becomes a JSON array of row objects. The framework
            // reader exposes each row as an element named item.
            j.AddItem("t", Rows());
            XElement x = Parse(j.ToJson());
            Assert.Equal("array", x.Element("t").Attribute("type").Value);
            Assert.Equal("a\"b\\", (string)x.Element("t").Element("item").Element("nm"));
        }
    }
}
