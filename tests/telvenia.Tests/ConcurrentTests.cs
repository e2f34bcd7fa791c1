/*
 * Checks the locked collections and compare-and-set values of telvenia.collections.concurrent.
 * These are the State-based AsyncState and AsyncValue<T> switches, AsyncStack, AsyncHashset,
 * AsyncKeyValue, and AsyncStream, a byte FIFO with a capacity limit. Single-threaded tests pin the
 * edge rules for ranges, misses and limits. The Parallel.For tests show that, under contention,
 * each conditional switch or first add succeeds for just one caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using telvenia.collections.concurrent;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class ConcurrentTests
    {
        // ---- AsyncValue<T> / AsyncState ----

        [Fact]
        public void AsyncStateCompareAndSet()
        {
            var state = new AsyncState();

            // A new AsyncState starts at None, so the first switch to Running succeeds; the second
            // fails because the value is Running, not Paused.
            Assert.True(state.SetWhenEqual(State.Running, State.None));
            Assert.False(state.SetWhenEqual(State.Stopped, State.Paused));
            Assert.True(state.IsRunning);
            // CheckOr is true when the value equals any of the listed states.
            Assert.True(state.CheckOr(State.Paused, State.Running));
        }

        [Theory]
        [InlineData(new State[0], true, true, false)]                // no condition: always sets
        [InlineData(new[] { State.Paused, State.Running }, true, false, true)]
        [InlineData(new[] { State.Paused }, false, true, false)]
        public void AsyncStateConditionLists(State[] values, bool setWhenEqual, bool setWhenNotEqual, bool checkOr)
        {
            // Two separate states, so the change made through a does not affect the test on b.
            var a = new AsyncState();
            a.Set(State.Running);
            // With [Paused, Running], the Running value matches, so CheckOr and SetWhenEqual
            // succeed while SetWhenNotEqual refuses; with [Paused], it is the other way round.
            Assert.Equal(checkOr, a.CheckOr(values));
            Assert.Equal(setWhenEqual, a.SetWhenEqual(State.Stopped, values));
            Assert.Equal(setWhenEqual ? State.Stopped : State.Running, a.Value);

            var b = new AsyncState();
            b.Set(State.Running);
            Assert.Equal(setWhenNotEqual, b.SetWhenNotEqual(State.Stopped, values));
            Assert.Equal(setWhenNotEqual, b.IsStopped);
        }

        [Fact]
        public void AsyncStateOnlyOneThreadWinsTheSwitch()
        {
            var state = new AsyncState();
            int wins = 0;
            // Two hundred parallel attempts to move None to Running; only one can see None, and
            // wins is counted with Interlocked so no increment is lost.
            Parallel.For(0, 200, i =>
            {
                if (state.SetWhenEqual(State.Running, State.None))
                    System.Threading.Interlocked.Increment(ref wins);
            });
            Assert.Equal(1, wins);
        }

        [Fact]
        public void AsyncValueConditionalWrites()
        {
            var v = new AsyncValue<int>(0);
            // Trace: 0 equals 0, so 5 is stored; the next write needs 0 but finds 5.
            v.SetWithEqual(5, 0);
            v.SetWithEqual(7, 0);            // not equal any more: kept
            Assert.Equal(5, v.Get());
            v.SetWithNotEqual(9, 5);         // equal: kept
            // 5 is not 0, so 8 is stored.
            v.SetWithNotEqual(8, 0);
            Assert.Equal(8, v.Read());
            Assert.True(v.CheckOr(1, 8) && v.Check(8));
            // With no values to compare, CheckOr is false.
            Assert.False(v.CheckOr());

            var s = new AsyncValue<string>(null);
            Assert.Throws<NullReferenceException>(() => s.Check("x"));
        }

        // ---- AsyncKeyValue / AsyncHashset / AsyncStack ----

        [Fact]
        public void LockedStackSetAndDictionary()
        {
            var stack = new AsyncStack<int>();
            stack.Add(1); stack.Add(2); stack.Add(3);
            // The stack is last in, first out: of 1, 2 and 3, the 3 comes off first.
            Assert.True(stack.TryPop(out int top));
            Assert.Equal(3, top);

            var set = new AsyncHashset<string>();
            Assert.True(set.Add("a"));
            Assert.False(set.Add("a"));

            var map = new AsyncKeyValue<string, int>();
            Assert.True(map.Add("k", 1));
            // Adding an existing key returns false and keeps the old value 1 until Update replaces
            // it.
            Assert.False(map.Add("k", 2));
            map.Update("k", 3);
            Assert.True(map.GetByKey("k", out int v));
            Assert.Equal(3, v);
        }

        [Theory]
        [InlineData(2, -1, "5,4,3")]   // negative count: to the end
        [InlineData(1, 2, "3,2")]
        [InlineData(-3, 1, "1")]       // negative index starts at 0
        [InlineData(5, 1, "")]         // index past the end adds nothing
        public void AsyncStackAddRangeRules(int index, int count, string popped)
        {
            var stack = new AsyncStack<int>();
            // Trace: (2, -1) adds 3, 4, 5, which pop as 5, 4, 3; (1, 2) adds 2 and 3.
            stack.AddRange(new[] { 1, 2, 3, 4, 5 }, index, count);
            var result = new System.Collections.Generic.List<int>();
            while (stack.TryPop(out int x)) result.Add(x);
            Assert.Equal(popped, string.Join(",", result));
            // Once the stack is drained, TryPeek fails and sets its out value to 0.
            Assert.False(stack.TryPeek(out int none));
            Assert.Equal(0, none);
        }

        [Fact]
        public void LockedCollectionsMissAndRemove()
        {
            var map = new AsyncKeyValue<string, string>();
            map.Add("a", "A");
            // A missing key gives false and null; removing a missing key changes nothing.
            Assert.False(map.GetByKey("x", out string missing));
            Assert.Null(missing);
            map.RemoveByKey("x");
            Assert.Equal(new[] { "A" }, map.GetItems());
            map.RemoveByKey("a");
            Assert.Empty(map.GetItems());

            var set = new AsyncHashset<int>();
            // The second 2 is a duplicate, so four items are kept.
            set.AddRange(new[] { 1, 2, 3, 4, 2 });
            Assert.Equal(4, set.Count);
            // Removes 2 and 4, leaving 1 and 3; a null predicate returns -1 and removes nothing.
            Assert.Equal(2, set.RemoveWhere(x => x % 2 == 0));
            Assert.Equal(-1, set.RemoveWhere(null));
            set.RemoveWith(new[] { 1 });
            Assert.Equal(new[] { 3 }, set.ToArray());
            Assert.True(set.IsOverlaps(new[] { 3, 9 }));
            Assert.False(set.IsOverlaps(null));
        }

        [Fact]
        public void LockedCollectionsSurviveParallelWriters()
        {
            var stack = new AsyncStack<int>();
            var set = new AsyncHashset<int>();
            var map = new AsyncKeyValue<int, int>();
            int firstAdds = 0;
            // 2000 parallel iterations: every value lands on the stack, i % 100 gives 100 distinct
            // set items, and i % 10 gives 10 keys, so only 10 map adds come first.
            Parallel.For(0, 2000, i =>
            {
                stack.Add(i);
                set.Add(i % 100);
                if (map.Add(i % 10, i)) System.Threading.Interlocked.Increment(ref firstAdds);
            });
            Assert.Equal(2000, stack.Count);
            Assert.Equal(100, set.Count);
            Assert.Equal(10, firstAdds);
        }

        // ---- AsyncStream ----

        [Fact]
        public void AsyncStreamFifoWithSearch()
        {
            var s = new AsyncStream(128);
            Assert.True(s.AppendBytes(new byte[] { 1, 2, 3, 4 }));

            // FindBytes gives the offset of the first match, counted from the front.
            Assert.Equal(2, s.FindBytes(new byte[] { 3, 4 }));
            Assert.Equal(new byte[] { 1, 2 }, s.Popup(2));
            Assert.Equal(new byte[] { 3, 4 }, s.ReadAll());
            // 200 more bytes would exceed the 128-byte capacity, so the whole append is refused.
            Assert.False(s.AppendBytes(new byte[200]));
        }

        [Theory]
        [InlineData(0, -1, "1,2,3,4,5")]
        [InlineData(1, 2, "2,3")]
        [InlineData(3, 9, "4,5")]   // count cut to what the data holds
        [InlineData(5, 1, "")]      // index past the end
        [InlineData(-1, 1, "")]
        [InlineData(0, 0, "")]
        public void AsyncStreamAppendRange(int index, int count, string expected)
        {
            var s = new AsyncStream();
            // Index and count are clipped to the data, and false comes back when nothing is
            // appended; unlike AsyncStack.AddRange, a negative index adds nothing here.
            bool ok = s.AppendBytes(new byte[] { 1, 2, 3, 4, 5 }, index, count);
            Assert.Equal(expected != "", ok);
            // ReadAll may return null on an empty stream, so the ?? supplies an empty array.
            Assert.Equal(expected, string.Join(",", s.ReadAll() ?? new byte[0]));
        }

        [Fact]
        public void AsyncStreamCapacityIsAllOrNothing()
        {
            var s = new AsyncStream(10);                   // raised to 128
            Assert.Equal(128, s.Capacity);
            Assert.True(s.AppendBytes(new byte[120]));
            // 120 + 9 = 129 bytes would exceed 128, so nothing is added and Length stays 120.
            Assert.False(s.AppendBytes(new byte[9]));
            Assert.Equal(120, s.Length);
            s.Capacity = 100;                              // below Length: ignored
            Assert.Equal(128, s.Capacity);
            s.Capacity = 256;
            // 7, 8 and 9 sit at offsets 120, 121 and 122, so the pair 8, 9 is found at 121; the
            // 200-byte pattern is longer than the 123 stored bytes.
            Assert.True(s.AppendBytes(new byte[] { 7, 8, 9 }));
            Assert.Equal(121, s.FindBytes(new byte[] { 8, 9 }));
            Assert.Equal(-1, s.FindBytes(new byte[] { 9, 9 }));
            Assert.Equal(-1, s.FindBytes(new byte[200]));
        }

        [Fact]
        public void AsyncStreamRemoveAndPopupLimits()
        {
            var s = new AsyncStream();
            s.AppendBytes(new byte[] { 1, 2, 3, 4, 5, 6 });

            // Removes 1 and 2 from the front, leaving 3, 4, 5, 6, with 6 at offset 3.
            Assert.Equal(2, s.RemoveBytes(2));
            Assert.Equal(new byte[] { 3, 4 }, s.ReadBytes(2));   // read does not consume
            Assert.Equal(3, s.Find(6));
            // The count 99 is cut to the 4 stored bytes; once the stream is empty, Popup returns
            // null, and so does ReadBytes(0).
            Assert.Equal(new byte[] { 3, 4, 5, 6 }, s.Popup(99));
            Assert.Null(s.Popup(1));
            Assert.Null(s.ReadBytes(0));
            s.AppendBytes(new byte[] { 1, 2, 3 });
            // Returns the 3 bytes actually removed, not the 10 asked for.
            Assert.Equal(3, s.RemoveBytes(10));
            Assert.Equal(0, s.Length);
        }
    }
}
