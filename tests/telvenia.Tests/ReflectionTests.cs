/*
 * Tests the Reflection helper on small model types. It covers flattening an object into a one-row
 * DataTable, finding custom attribute usages and comparing their arguments, mapping properties to
 * read and write field names, and cloning or copying values. Marked carries one property for each
 * attribute shape. P fetches a property's PropertyInfo by name, so each check looks at a single
 * usage. Positional and named attribute arguments compare differently: a positional enum argument
 * compares as its number, while a named one compares as its enum.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using telvenia.data;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class ReflectionTests
    {
        /// <summary>
        /// The lower-case id lets later tests show that lookups by name ignore case.
        /// </summary>
        public class Rec
        {
            public int id { get; set; }
            public string Name { get; set; }
        }

        public class Child
        {
            public int Size { get; set; }
        }

        /// <summary>
        /// The nullable property checks that a DataTable column gets the underlying value type,
        /// since DataTable columns cannot be Nullable&lt;T&gt;.
        /// </summary>
        public class Opt
        {
            public int? Score { get; set; }
        }

        public interface INamed
        {
            string Name { get; set; }
        }

        /// <summary>
        /// Name implements an interface member. Locked can be set only through the second
        /// constructor, so Copy has no public setter to use for it.
        /// </summary>
        public class Named : INamed
        {
            public string Name { get; set; }
            public int Locked { get; private set; }
            public Named() { }
            public Named(int locked) { Locked = locked; }
        }

        /// <summary>
        /// The properties cover these shapes: no attribute, a bare ignore, a positional action,
        /// combined action flags, a child, a named argument, and field names with and without
        /// arguments.
        /// </summary>
        public class Marked
        {
            public int Plain { get; set; }
            [IXmlIgnore] public int Bare { get; set; }
            [IXmlIgnore(IXmlIgnoreAction.Write)] public int NoWrite { get; set; }
            [IXmlIgnore(IXmlIgnoreAction.ReadFile | IXmlIgnoreAction.WriteFile)] public int NoFile { get; set; }
            /// <summary>
            /// Sub is initialised, so every new Marked has a child to flatten or clone unless a
            /// test sets it to null.
            /// </summary>
            [IXmlChilds] public Child Sub { get; set; } = new Child();
            [IXmlEncrypt(Mode = IXmlEncryptMode.RSA)] public string Secret { get; set; }
            /// <summary>
            /// "a,b" lists extra read names separated by a comma, and "w" replaces the write name.
            /// </summary>
            [IXmlReadField("a,b")] [IXmlWriteField("w")] public int Renamed { get; set; }
            [IXmlReadField] [IXmlWriteField] public int BareField { get; set; }
        }

        static PropertyInfo P(string name) { return typeof(Marked).GetProperty(name); }

        [Fact]
        public void ConvertToDataTableGivesOneRowNamedAfterType()
        {
            // The table is named after the type, has one column per property and exactly one row.
            DataTable t = Reflection.ConvertToDataTable(new Rec { id = 9, Name = "z" });
            Assert.Equal("Rec", t.TableName);
            Assert.Single(t.Rows);
            Assert.Equal(9, t.Rows[0]["id"]);
            Assert.Equal("z", t.Rows[0]["Name"]);

            // a nullable property gives a column of its value type; unset, it is DBNull
            t = Reflection.ConvertToDataTable(new Opt { Score = 5 });
            Assert.Equal(typeof(int), t.Columns["Score"].DataType);
            Assert.Equal(5, t.Rows[0]["Score"]);
            Assert.Equal(DBNull.Value, Reflection.ConvertToDataTable(new Opt()).Rows[0]["Score"]);
        }

        [Fact]
        public void ConvertToDataTableExpandsChildsIntoTheSameRow()
        {
            var m = new Marked { Plain = 1, Renamed = 2 };
            m.Sub.Size = 7;
            // Sub's properties are flattened into the parent's row as their own columns, and Sub
            // itself gets no column.
            DataTable t = Reflection.ConvertToDataTable(m);
            Assert.Equal(7, t.Rows[0]["Size"]);
            Assert.False(t.Columns.Contains("Sub"));
            Assert.Equal(2, t.Rows[0]["Renamed"]);

            // an unset child adds nothing
            t = Reflection.ConvertToDataTable(new Marked { Plain = 3, Sub = null, Secret = "s" });
            Assert.Equal(3, t.Rows[0]["Plain"]);
            Assert.False(t.Columns.Contains("Size"));
        }

        [Fact]
        public void AttributesWithoutConstructorArgumentsAreSeen()
        {
            // Each of these usages has no constructor arguments, at most a named one.
            // CheckPropAttribEqual with no value to compare still reports the attribute as
            // present.
            Assert.True(Reflection.CheckPropAttribEqual(P("Sub"), typeof(IXmlChildsAttribute)));
            Assert.True(Reflection.CheckPropAttribEqual(P("Secret"), typeof(IXmlEncryptAttribute)));
            Assert.True(Reflection.CheckPropAttribEqual(P("Bare"), typeof(IXmlIgnoreAttribute)));
            Assert.False(Reflection.CheckPropAttribEqual(P("Plain"), typeof(IXmlIgnoreAttribute)));
            // The result is an array of the Mode values found. The first entry is the RSA mode
            // given by the named argument.
            object[] mode = Reflection.GetPorpAttribInternal(P("Secret"), typeof(IXmlEncryptAttribute), "Mode");
            Assert.Equal(IXmlEncryptMode.RSA, (IXmlEncryptMode)mode[0]);
            // a value compared with a bare usage is simply not equal
            Assert.False(Reflection.CheckPropAttribEqual(P("Bare"), typeof(IXmlIgnoreAttribute), null, IXmlIgnoreAction.Write));
            // With the same arguments, CheckPropAttribNotEqual gives the opposite answer to
            // CheckPropAttribEqual.
            Assert.True(Reflection.CheckPropAttribNotEqual(P("Bare"), typeof(IXmlIgnoreAttribute), null, IXmlIgnoreAction.Write));
            // values are the raw constructor arguments: an enum compares as its number
            Assert.False(Reflection.CheckPropAttribNotEqual(P("NoWrite"), typeof(IXmlIgnoreAttribute), null, (int)IXmlIgnoreAction.Write));
            Assert.True(Reflection.CheckPropAttribEqual(P("NoWrite"), typeof(IXmlIgnoreAttribute), null, (int)IXmlIgnoreAction.Write));
        }

        [Fact]
        public void CheckPropAttribNotEqualHoldsForAPropertyWithoutTheAttribute()
        {
            // With no value given, NotEqual is true when the attribute is absent and false when it
            // is present.
            Assert.True(Reflection.CheckPropAttribNotEqual(P("Plain"), typeof(IXmlIgnoreAttribute)));
            Assert.False(Reflection.CheckPropAttribNotEqual(P("Bare"), typeof(IXmlIgnoreAttribute)));
        }

        [Fact]
        public void EnumNamedArgumentsCompareAsTheirEnum()
        {
            // Mode is a named argument, so the enum value itself matches, unlike the positional
            // action compared above.
            Assert.True(Reflection.CheckPropAttribEqual(P("Secret"), typeof(IXmlEncryptAttribute), "Mode", IXmlEncryptMode.RSA));
            Assert.False(Reflection.CheckPropAttribEqual(P("Secret"), typeof(IXmlEncryptAttribute), "Mode", IXmlEncryptMode.BASE64));
        }

        /// <summary>
        /// Plain is never ignored. Bare, with no action, is ignored for any action asked. NoWrite
        /// is ignored for Default and Write but not for WriteFile. NoFile's combined flags cover
        /// ReadFile.
        /// </summary>
        [Theory]
        [InlineData("Plain", IXmlIgnoreAction.Default, false)]
        [InlineData("Plain", IXmlIgnoreAction.Write, false)]
        [InlineData("Bare", IXmlIgnoreAction.Write, true)]
        [InlineData("NoWrite", IXmlIgnoreAction.Default, true)]
        [InlineData("NoWrite", IXmlIgnoreAction.Write, true)]
        [InlineData("NoWrite", IXmlIgnoreAction.WriteFile, false)]
        [InlineData("NoFile", IXmlIgnoreAction.ReadFile, true)]
        public void CheckPropIgnoreAttributeTreatsTheActionAsFlags(string prop, IXmlIgnoreAction action, bool ignored)
        {
            Assert.Equal(ignored, Reflection.CheckPropIgnoreAttribute(P(prop), action));
        }

        [Fact]
        public void FieldNamesComeFromReadAndWriteFieldAttributes()
        {
            // The read names start with the property's own name, followed by the listed names in
            // order. The write field attribute replaces the name outright.
            Assert.Equal(new[] { "Renamed", "a", "b" }, Reflection.GetPropReadFieldNames(P("Renamed")));
            Assert.Equal("w", Reflection.GetPropWriteFieldName(P("Renamed")));
            // Without arguments, both the read and the write name fall back to the property name.
            Assert.Equal(new[] { "BareField" }, Reflection.GetPropReadFieldNames(P("BareField")));
            Assert.Equal("BareField", Reflection.GetPropWriteFieldName(P("BareField")));
            // Lookup by write name ignores case, so "W" finds the property written as "w", and
            // returns the very same PropertyInfo.
            Assert.Same(P("Renamed"), Reflection.GetPropInfoByWriteFieldName(new Marked(), "W"));
        }

        [Fact]
        public void CloneCopiesPropertiesAndChildsButSkipsIgnored()
        {
            var src = new Marked { Plain = 1, Bare = 2, NoWrite = 3, NoFile = 4, Secret = "s" };
            src.Sub.Size = 5;
            // Bare, NoWrite and NoFile stay 0 because each carries an IXmlIgnore. Secret is copied
            // as-is. Sub is rebuilt as a new object holding the same values.
            Marked c = Reflection.Clone(src);
            Assert.Equal(1, c.Plain);
            Assert.Equal(0, c.Bare);
            Assert.Equal(0, c.NoWrite);
            Assert.Equal(0, c.NoFile); // any [IXmlIgnore] on the destination skips the copy
            Assert.Equal("s", c.Secret);
            Assert.NotSame(src.Sub, c.Sub);
            Assert.Equal(5, c.Sub.Size);
            Assert.Null(Reflection.Clone<Marked>(null));

            // a property that implements an interface member is copied, a private setter is not
            var dst = new Named();
            // Copy fills an existing destination. Name is copied through the
            // interface-implementing property, while Locked keeps its default because its setter
            // is private.
            Reflection.Copy(new Named(4) { Name = "n" }, dst);
            Assert.Equal("n", dst.Name);
            Assert.Equal(0, dst.Locked);
        }

        [Fact]
        public void GetPropValuesSelectsByNameIgnoringCase()
        {
            var r = new Rec { id = 3, Name = "n" };
            // A null list of names selects every property, and Rec has two.
            Assert.Equal(2, Reflection.GetPropValues(r, null).Length);
            Assert.Equal("n", Reflection.GetPropValues(r, new[] { "NAME" }).Single().Value);
            // A name lookup ignores case and returns an item whose Value holds the property value.
            // An unknown name gives null.
            Assert.Equal(3, Reflection.GetPropValue(r, "ID").Value);
            Assert.Null(Reflection.GetPropValue(r, "missing"));
        }
    }
}
