/*
 * Exercises the telvenia collection types through their public members: keyed item and group
 * lists, the KeyValues and Data dictionaries, Data's keyed rows, and the NodeData tree with its
 * path lookup, events and file storage. The builders Fruits and Tree give each test a fresh
 * fixture, so no state carries over between tests. Texts flattens any sequence of items into a
 * comma list, with "-" for empty slots. The file tests create their own temp folders and delete
 * them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using telvenia.collections;
using Xunit;

namespace telvenia.Tests
{
    public class CollectionsTests
    {
        /// <summary>
        /// The mixed case and non-alphabetical order (cherry, Banana, apple) let the search, case
        /// and sort tests tell their results apart.
        /// </summary>
        private static ItemCollection Fruits()
        {
            var items = new ItemCollection();
            items.Add("k1", "cherry");
            items.Add("k2", "Banana");
            items.Add("k3", "apple");
            return items;
        }

        private static string Texts(System.Collections.IEnumerable items)
        {
            return string.Join(",", items.Cast<Item>().Select(i => i == null ? "-" : i.Text));
        }

        // ---- Item / ItemCollection ----

        [Fact]
        public void ItemCollectionFindsByKeyAndSubstring()
        {
            var items = new ItemCollection();
            items.Add("k1", "apple");
            items.Add("k2", "banana");

            Assert.Equal("banana", items["k2"].Text);
            // "AN" finds "banana", so MatchAll matches substrings without regard to case; "apple"
            // contains no "an".
            Assert.Equal("banana", Texts(items.MatchAll("AN")));
            Assert.Null(items["k9"]);
            // A missing key and an index past the end both give null rather than throwing.
            Assert.Null(items[5]);
        }

        [Theory]
        [InlineData("BANANA", true, "Banana")]
        [InlineData("BANANA", false, null)]
        [InlineData("Banana", false, "Banana")]
        public void ItemFindByTextHonoursIgnoreCase(string text, bool ignoreCase, string expected)
        {
            var items = Fruits();
            // The overload that takes a start index of 0 must agree with the plain one in all
            // three cases.
            Assert.Equal(expected, items.FindByText(text, ignoreCase)?.Text);
            Assert.Equal(expected, items.FindByText(text, ignoreCase, 0)?.Text);
        }

        [Theory]
        [InlineData("AN", true, 0, "Banana")]
        [InlineData("AN", false, 0, null)]
        [InlineData("an", false, 0, "Banana")]
        [InlineData("e", true, 1, "apple")]
        [InlineData("", true, 0, null)]
        public void ItemMatchRules(string str, bool ignoreCase, int start, string expected)
        {
            // Traced on cherry, Banana, apple: "e" from index 1 skips cherry and finds apple; "an"
            // with case kept still hits "Banana"; "AN" with case kept finds nothing; and an empty
            // pattern matches no item.
            Assert.Equal(expected, Fruits().Match(str, ignoreCase, start)?.Text);
        }

        [Theory]
        [InlineData(5, 1, 1, 1, "-,Banana,-,-,-")]  // only the count asked for
        [InlineData(5, 0, 1, 9, "Banana,apple,-,-,-")] // cut to the items left
        [InlineData(2, 0, 0, 9, "cherry,Banana")]     // cut to the room in the array
        [InlineData(3, 0, 3, 1, "-,-,-")]             // start past the end copies nothing
        public void ItemCopyToCopiesCountItems(int length, int arrayIndex, int index, int count, string expected)
        {
            var array = new Item[length];
            // The arguments are target array, target start, source start and count. For example,
            // the second case copies from source index 1 with count 9, but only two items remain,
            // so Banana and apple land in slots 0 and 1.
            Fruits().CopyTo(array, arrayIndex, index, count);
            Assert.Equal(expected, Texts(array));
        }

        [Fact]
        public void ItemCloneCopiesAllFieldsAsNewItem()
        {
            var tag = new object();
            var item = new Item(7, "k", "text") { Value = 42, Tag = tag };

            var copy = (Item)item.Clone();

            Assert.Equal(new object[] { 7, "k", "text", 42, tag },
                new object[] { copy.ID, copy.Key, copy.Text, copy.Value, copy.Tag });
            // Equals is false for a clone whose fields all match, so item equality does not
            // compare fields.
            Assert.False(copy.Equals(item));

            // clearing a cloned collection leaves the original's items intact
            var items = Fruits();
            items.Clone().Clear();
            Assert.Equal("cherry,Banana,apple", Texts(items));
        }

        [Theory]
        [InlineData(true, "apple,Banana,cherry")]
        [InlineData(false, "cherry,Banana,apple")]
        public void ItemSortByText(bool ascending, string expected)
        {
            var items = Fruits();
            // Ascending order puts apple before Banana, so ordering is not by raw character codes,
            // where "B" would sort ahead of "a".
            items.Sort(ascending);
            Assert.Equal(expected, Texts(items));
        }

        [Fact]
        public void ItemRemoveAndInsertRules()
        {
            var items = Fruits();
            items.Remove("k9");           // missing key: nothing
            items.RemoveAt(-1);
            // The numeric id 5 also becomes the key, which reads back as the string "5".
            items.Insert(0, 5, "first");
            Assert.Equal("first,cherry,Banana,apple", Texts(items));
            Assert.Equal("5", items[0].Key);
            // With four items, removing ten from index 2 takes only indexes 2 and 3.
            items.RemoveRange(2, 10);     // cut to the end
            Assert.Equal("first,cherry", Texts(items));
            items.Remove(items[0]);
            Assert.Equal("cherry", Texts(items));
        }

        // ---- Group / GroupCollection ----

        [Fact]
        public void GroupCollectionHoldsItemsPerGroup()
        {
            var groups = new GroupCollection();
            groups.Add(1, "net", "Network");
            groups.Add(2, "com", "Serial");
            // The key indexer reaches a group's Items list, and the group's own indexer looks up
            // an item key inside it.
            groups["net"].Items.Add("ip", "10.0.0.1");

            Assert.Equal("10.0.0.1", groups["net"]["ip"].Text);
            Assert.Equal("Serial", groups.FindByID(2).Text);
            Assert.Equal(0, groups["com"].Items.Count);
        }

        [Theory]
        [InlineData("NETWORK", true, "Network")]
        [InlineData("NETWORK", false, null)]
        [InlineData("Network", false, "Network")]
        public void GroupFindByTextHonoursIgnoreCase(string text, bool ignoreCase, string expected)
        {
            var groups = new GroupCollection();
            groups.Add(1, "net", "Network");
            Assert.Equal(expected, groups.FindByText(text, ignoreCase)?.Text);

            var group = new Group("g");
            group.Items.Add("Network");
            // A single Group applies the same case rule to its items that the collection applies
            // to groups.
            Assert.Equal(expected, group.FindByText(text, ignoreCase)?.Text);
        }

        [Fact]
        public void GroupCollectionAddsEachGroupOnce()
        {
            var groups = new GroupCollection();
            var g = new Group(1, "a", "A");
            groups.Add(g);
            // The same Group instance added twice is stored only once.
            groups.Add(g);
            groups.Insert(99, new Group(2, "b", "B"));   // out of range: appended
            Assert.Equal("A,B", Texts(groups));

            groups.Remove("a");
            groups.Add(g);                                 // allowed again once removed
            // Removing A and adding it again appends it behind B.
            Assert.Equal("B,A", Texts(groups));
            Assert.False(groups.ContainsKey("x"));
            Assert.True(groups.ContainsID(1));
        }

        // ---- KeyValues ----

        [Fact]
        public void KeyValuesConvertsWithDefaults()
        {
            var kv = new KeyValues();
            kv["n"] = "12";

            Assert.Equal(12, kv.GetInt32("n"));
            Assert.Equal(7, kv.GetInt32("x", 7));
            // The text "12" does not read as a boolean, so the default false comes back.
            Assert.False(kv.GetBoolean("n"));
        }

        [Fact]
        public void KeyValuesFallsBackWhenConversionFails()
        {
            var kv = new KeyValues();
            kv["big"] = "300";
            kv["word"] = "abc";
            kv["bytes"] = new byte[] { 1 };
            kv["big"] = 301L;                          // replaces, not adds

            // The last assignment wins, so "big" holds 301L; that overflows a byte, and the
            // supplied default 9 is returned.
            Assert.Equal(9, kv.GetByte("big", 9));     // overflow
            Assert.Equal(-1L, kv.GetInt64("word", -1L)); // not a number
            // GetBytes gives null for a stored string and the array's contents for a stored byte
            // array.
            Assert.Null(kv.GetBytes("word"));
            Assert.Equal(new byte[] { 1 }, kv.GetBytes("bytes"));
            Assert.Equal(new[] { "big", "bytes", "word" }, kv.Keys.OrderBy(k => k).ToArray());
            // A null key reads as null instead of throwing.
            Assert.Null(kv[null]);
        }

        // ---- Data / NodeDataRow ----

        [Fact]
        public void DataGettersUnboxStrictly()
        {
            var d = new Data("rec");
            d["a"] = 5;

            Assert.Equal(5, d.GetInt32("a"));
            // Getters unbox without converting: a boxed int read as Int64 throws, because C#
            // unboxing requires the exact type.
            Assert.Throws<InvalidCastException>(() => d.GetInt64("a"));
        }

        [Fact]
        public void DataMissingAndNullKeys()
        {
            var d = new Data();
            d["n"] = null;

            Assert.Equal(0, d.GetInt32("x"));
            Assert.Null(d.GetString("x"));
            Assert.Equal("def", d.GetValue("x", "def"));
            // A key stored with null counts as present, so the default is not used; only a missing
            // key falls back.
            Assert.Null(d.GetValue("n", "def"));
            Assert.True(d.IsNull("x") && d.IsNull("n"));
            Assert.True(d.IsEquals("n", null));
            // IsEquals tells the two apart: a stored null equals null, while a missing key equals
            // nothing.
            Assert.False(d.IsEquals("x", null));
            Assert.True(d.Contains("n"));
            // Typed getters give 0 for a missing key but throw for a stored null.
            Assert.Throws<NullReferenceException>(() => d.GetInt32("n"));
        }

        [Fact]
        public void NodeDataRowFindsRecordsByKey()
        {
            var d = new Data();
            d.Rows.Add("b");
            d.Rows.Insert(0, "a");
            d.Rows.Insert(9, "c");                    // out of range: appended
            d.Rows.Add("a");
            d.Rows["c"]["v"] = 1.5;

            // Inserting at 9 into two rows appends, and a second "a" is accepted, which gives
            // a,b,c,a.
            Assert.Equal("a,b,c,a", string.Join(",", Enumerable.Range(0, d.Rows.Count).Select(i => d.Rows[i].Key)));
            Assert.Equal(0, d.Rows.FindKey("a"));
            Assert.Equal(1.5, d.Rows["c"].GetDouble("v"));
            // Row keys match case-sensitively, so "A" finds nothing; FindKey returns the first
            // matching index.
            Assert.Null(d.Rows["A"]);
            d.Rows.Remove("a");
            // Removing "a" takes the leading row, so "b" moves to index 0.
            Assert.Equal("b", d.Rows[0].Key);
        }

        // ---- Node / NodeData ----

        private static NodeData Tree()
        {
            // The names a, b and c form the paths, while the texts A, B, C and the values 1, 2, 3
            // are what lookups return; b is the only grandchild.
            var root = new NodeData { Name = "root", Text = "Root" };
            Node a = root.AddNode("A", 1, "a");
            a.AddNode("B", 2, "b");
            root.AddNode("C", 3, "c");
            return root;
        }

        [Fact]
        public void NodeDataPathLookupAndFileRoundTrip()
        {
            string dir = Path.Combine(Path.GetTempPath(), "telvenia-" + System.Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "tree.dat");
            try
            {
                NodeData root = Tree();
                Node b = root.GetNodeByPath("root\\a\\b");
                // Level counts steps below the root, so b under a is 2; Path joins the names from
                // the root with backslashes.
                Assert.Equal(2, b.Level);
                Assert.Equal("root\\a\\b", b.Path);
                b.Enable = false;
                b.Visible = false;

                root.SaveFile(file);
                root.SaveFile(file);                       // over the old file
                // Saving twice leaves one file, so the second save replaces the first rather than
                // writing a copy beside it.
                Assert.Single(Directory.GetFiles(dir));
                var loaded = new NodeData();
                Assert.True(loaded.LoadFile(file));

                Node loadedB = loaded.GetNodeByPath("root\\a\\b");
                Assert.Equal("Root", loaded.Text);
                // The name, the text and the cleared Enable and Visible flags survive the round
                // trip, but b's value 2 comes back null.
                Assert.Equal(new object[] { "b", "B", false, false, null },
                    new object[] { loadedB.Name, loadedB.Text, loadedB.Enable, loadedB.Visible, loadedB.Value });
                Assert.Equal("C", loaded.Nodes[1].Text);
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("", "Root")]
        [InlineData(".", "Root")]
        [InlineData("a\\b", "B")]          // root name may be left out
        [InlineData("root\\A\\.\\B", "B")] // child names ignore case, "." stays put
        [InlineData("root\\a\\..\\c", "C")]
        [InlineData("root\\b", null)]     // only direct children are searched
        [InlineData("Root\\a", null)]     // the root name itself is case-sensitive
        [InlineData("..\\x", null)]       // above the root
        public void NodeDataPathRules(string path, string expected)
        {
            // Traced for "root\\a\\..\\c": start at root, step into a, let ".." return to root,
            // then c gives "C"; ".." at the root itself yields null.
            Assert.Equal(expected, Tree().GetNodeByPath(path)?.Text);
        }

        [Fact]
        public void NodeFindsByNameValueAndGuid()
        {
            NodeData root = Tree();
            Node b = root.FindNodeByName("B");

            Assert.Equal("B", b.Text);
            // With false, neither the exact name "b" nor the value 2 finds the node, while the
            // default search reaches b two levels down.
            Assert.Null(root.FindNodeByName("b", false));
            Assert.Same(b, root.FindNode(2));
            Assert.Null(root.FindNode(2, false));
            Assert.Null(root.FindNode(null));
            Assert.Same(b, root.FindNodeByGuid(b.Guid));
            // ToString gives the value's text, so b shows "2"; a node added without a value gives
            // an empty string.
            Assert.Equal("2", b.ToString());
            Assert.Equal("", root.AddNode("x").ToString());   // no value
        }

        [Fact]
        public void NodeDataRaisesEventsAndHonoursCancel()
        {
            NodeData root = Tree();
            var log = new System.Collections.Generic.List<string>();
            bool cancel = true;
            root.NodeAdded += (s, e) => log.Add("added " + e.Node.Text);
            root.NodeUpdated += (s, e) => log.Add("updated " + e.Node.Text);
            root.NodeRemoving += (s, e) => { log.Add("removing " + e.Node.Text); e.Cancel = cancel; };
            root.NodeRemoved += (s, e) => log.Add("removed " + e.Node.Text);

            Node b = root.GetNodeByPath("a\\b");
            // Assigning the same text raises nothing; only the change to B2 logs "updated".
            b.Text = "B";                         // unchanged: no event
            b.Text = "B2";
            // A node added under a, one level below the root, still reaches the handler attached
            // to the root.
            root.Nodes[0].AddNode("D");
            root.Nodes.Remove("c");               // cancelled
            Assert.Equal(2, root.Nodes.Count);
            Node c = root.Nodes[1];
            c.Remove();                           // cancelled too: c stays attached
            Assert.Same(root, c.Parent);
            Assert.Equal("root\\c", c.Path);
            cancel = false;
            root.Nodes.Remove("c");

            // Each of the three removal attempts logs "removing C"; only the last, with cancel
            // off, goes through and logs "removed C".
            Assert.Equal(new[] { "updated B2", "added D", "removing C", "removing C", "removing C", "removed C" }, log);
            Assert.Equal(1, root.Nodes.Count);
        }

        [Fact]
        public void NodeDataLoadFileRejectsMissingAndForeignFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "telvenia-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "foreign.dat");
            try
            {
                var nodeData = new NodeData();
                Assert.False(nodeData.LoadFile(Path.Combine(dir, "missing.dat")));

                File.WriteAllBytes(file, new byte[600]);   // no version header
                Assert.False(nodeData.LoadFile(file));
                Assert.False(File.Exists(file));           // moved aside as a backup
                // The single file left is the backup of the rejected file; no file appears for the
                // missing name.
                Assert.Single(Directory.GetFiles(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
