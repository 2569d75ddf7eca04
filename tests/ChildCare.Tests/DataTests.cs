/*
 * Checks the data library's jobs that run without a database: XML and file round trips of the
 * three item and three list classes, the lists' add, find, get, remove and enumerate methods,
 * every class's Tester, and LogitToString under different NLog settings. Each test builds its
 * objects with fresh GUID strings as IDs, so no two objects share an ID. The assembly attribute
 * below stops all test classes from running in parallel, because these tests replace NLog's global
 * configuration and the database tests use fixed table names in one database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChildCare.Tests
{
    // The jobs of the data library that need no database.
    public class DataTests
    {
        /// <summary>
        /// A new GUID in text form, used wherever a test needs an ID that nothing else repeats.
        /// </summary>
        static string G() { return Guid.NewGuid().ToString(); }

        /// <summary>
        /// A new .xml path in the temp folder, named by a fresh GUID so that repeated runs never
        /// reuse a file.
        /// </summary>
        static string TempFile() { return Path.Combine(Path.GetTempPath(), G() + ".xml"); }

        /// <summary>
        /// The list's own ToString followed by each item's ToString, each after a '|', so two lists
        /// compare equal only when their header fields and their items, in order, all match.
        /// </summary>
        static string Describe(ParentHoursList l) { return l + string.Concat(l.TheListValue.Select(i => "|" + i)); }
        static string Describe(ChildHoursList l) { return l + string.Concat(l.TheListValue.Select(i => "|" + i)); }
        static string Describe(AuthorizedHoursList l) { return l + string.Concat(l.TheListValue.Select(i => "|" + i)); }

        /// <summary>
        /// Walks a non-generic enumerator to its end and returns what it gave, so Assert.Equal can
        /// compare the sequence with an expected array.
        /// </summary>
        static object[] Items(System.Collections.IEnumerator e)
        {
            var seen = new List<object>();
            while (e.MoveNext()) seen.Add(e.Current);
            return seen.ToArray();
        }

        // find and get by one field: found at the expected index, and not found
        static void Field<TItem, TValue>(Func<TValue, int> find, Func<TValue, TItem> get, TValue value, int index, TItem item, TValue absent) where TItem : class
        {
            // find must return the expected index and get the very instance stored in the list,
            // while a value no item holds gives -1 and null.
            Assert.Equal(index, find(value));
            Assert.Same(item, get(value));
            Assert.Equal(-1, find(absent));
            Assert.Null(get(absent));
        }

        [Fact]
        public void ParentHoursItem_XmlAndFile_GiveBackEveryValue()
        {
            // The vendor text holds '&' and '<', which XML must escape, so the round trip checks
            // the escaping as well as each value.
            var item = new ParentHoursItem(G(), G(), "Acme & <Sons>", "C-17", "2026-12-12", 25);
            // FromXML's result is compared through ToString, so every field shown there must come
            // back unchanged.
            Assert.Equal(item.ToString(), item.FromXML(item.ToXML()).ToString());
            string file = TempFile();
            var back = new ParentHoursItem();
            Assert.True(item.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(item.ToString(), back.ToString());
            // Reading a file that does not exist must report false rather than throw.
            Assert.False(back.ReadFile(file + ".missing"));
        }

        [Fact]
        public void ChildHoursItem_XmlAndFile_GiveBackEveryValue()
        {
            var item = new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5);
            Assert.Equal(item.ToString(), item.FromXML(item.ToXML()).ToString());
            string file = TempFile();
            var back = new ChildHoursItem();
            Assert.True(item.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(item.ToString(), back.ToString());
        }

        [Fact]
        public void AuthorizedHoursItem_XmlAndFile_GiveBackEveryValue()
        {
            var item = new AuthorizedHoursItem(G(), G(), G(), 6, 7, 8, 9, 10);
            Assert.Equal(item.ToString(), item.FromXML(item.ToXML()).ToString());
            string file = TempFile();
            var back = new AuthorizedHoursItem();
            Assert.True(item.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(item.ToString(), back.ToString());
        }

        [Fact]
        public void ParentHoursList_XmlAndFile_GiveBackEveryValue()
        {
            // Two items with distinct values, so a lost or reordered item changes Describe's text.
            var list = new ParentHoursList(G(), G(), new List<ParentHoursItem>(), 1, "header");
            list.AddItem(new ParentHoursItem(G(), G(), "V1", "C1", "W1", 1));
            list.AddItem(new ParentHoursItem(G(), G(), "V2", "C2", "W2", 2));
            Assert.Equal(Describe(list), Describe(list.FromXML(list.ToXML())));
            string file = TempFile();
            var back = new ParentHoursList();
            Assert.True(list.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(Describe(list), Describe(back));
        }

        [Fact]
        public void ChildHoursList_XmlAndFile_GiveBackEveryValue()
        {
            var list = new ChildHoursList(G(), G(), new List<ChildHoursItem>(), 1, "header");
            list.AddItem(new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5));
            list.AddItem(new ChildHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
            Assert.Equal(Describe(list), Describe(list.FromXML(list.ToXML())));
            string file = TempFile();
            var back = new ChildHoursList();
            Assert.True(list.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(Describe(list), Describe(back));
        }

        [Fact]
        public void AuthorizedHoursList_XmlAndFile_GiveBackEveryValue()
        {
            var list = new AuthorizedHoursList(G(), G(), new List<AuthorizedHoursItem>(), 1, "header");
            list.AddItem(new AuthorizedHoursItem(G(), G(), G(), 1, 2, 3, 4, 5));
            list.AddItem(new AuthorizedHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
            Assert.Equal(Describe(list), Describe(list.FromXML(list.ToXML())));
            string file = TempFile();
            var back = new AuthorizedHoursList();
            Assert.True(list.WriteFile(file));
            Assert.True(back.ReadFile(file));
            Assert.Equal(Describe(list), Describe(back));
        }

        [Fact]
        public void ParentHoursList_AddFindGetRemoveAndEnumerate()
        {
            var list = new ParentHoursList(G(), G(), new List<ParentHoursItem>(), 1, "h");
            var first = new ParentHoursItem(G(), G(), "V1", "C1", "W1", 1);
            list.AddItem(first);
            list.AddItem(new ParentHoursItem(G(), G(), "V2", "C2", "W2", 2));
            Assert.Equal(2, list.GetCount());
            // AddItem stores a copy, not the caller's object, and gives the copy the list's
            // LowerID as its UpperID, while the caller's item keeps its own UpperID.
            Assert.NotSame(first, list[0]);
            Assert.Equal(list.LowerIDValue, list[0].UpperIDValue);
            Assert.NotEqual(list.LowerIDValue, first.UpperIDValue);

            ParentHoursItem second = list.GetItem(1);
            // Each Field call checks one Find/Get pair: the first item is found through its
            // UpperID, which equals the list's LowerID, and the second item through each of its
            // own values; the absent values are fresh GUIDs or values that no item holds.
            Field<ParentHoursItem, string>(list.FindUpperID, list.GetUpperID, list.LowerIDValue, 0, list[0], G());
            Field<ParentHoursItem, string>(list.FindLowerID, list.GetLowerID, second.LowerIDValue, 1, second, G());
            Field<ParentHoursItem, string>(list.FindVendor, list.GetVendor, "V2", 1, second, "V9");
            Field<ParentHoursItem, string>(list.FindClaimID, list.GetClaimID, "C2", 1, second, "C9");
            Field<ParentHoursItem, string>(list.FindWeekEndSaturday, list.GetWeekEndSaturday, "W2", 1, second, "W9");
            Field<ParentHoursItem, int>(list.FindRate, list.GetRate, 2, 1, second, 9);

            // GetItem(2) on a two-item list gives null, yet the current item is still the second
            // one fetched, so lookups that fail, including the null gets inside Field, leave the
            // current item unchanged.
            Assert.Null(list.GetItem(2));
            Assert.Same(second, list.GetCurrentItem());
            Assert.Equal(new object[] { list[0], second }, Items(list.GetEnumerator()));
            // RemoveAt reports false for an index past the end and true when it removes; after
            // index 0 is removed the second item moves to index 0 and the current item is cleared.
            Assert.False(list.RemoveAt(2));
            Assert.True(list.RemoveAt(0));
            Assert.Same(second, list.GetItem(0));
            Assert.Null(list.GetCurrentItem());
        }

        [Fact]
        public void ChildHoursList_AddFindGetRemoveAndEnumerate()
        {
            var list = new ChildHoursList(G(), G(), new List<ChildHoursItem>(), 1, "h");
            var first = new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5);
            list.AddItem(first);
            list.AddItem(new ChildHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
            Assert.Equal(2, list.GetCount());
            Assert.NotSame(first, list[0]);
            Assert.Equal(list.LowerIDValue, list[0].UpperIDValue);
            Assert.NotEqual(list.LowerIDValue, first.UpperIDValue);

            ChildHoursItem second = list.GetItem(1);
            // The same checks as for ParentHoursList, with RequestID and the five weekday hour
            // values as the searchable fields.
            Field<ChildHoursItem, string>(list.FindUpperID, list.GetUpperID, list.LowerIDValue, 0, list[0], G());
            Field<ChildHoursItem, string>(list.FindLowerID, list.GetLowerID, second.LowerIDValue, 1, second, G());
            Field<ChildHoursItem, string>(list.FindRequestID, list.GetRequestID, second.RequestIDValue, 1, second, G());
            Field<ChildHoursItem, int>(list.FindMondayHours, list.GetMondayHours, 6, 1, second, 99);
            Field<ChildHoursItem, int>(list.FindTuesdayHours, list.GetTuesdayHours, 7, 1, second, 99);
            Field<ChildHoursItem, int>(list.FindWednesdayHours, list.GetWednesdayHours, 8, 1, second, 99);
            Field<ChildHoursItem, int>(list.FindThursdayHours, list.GetThursdayHours, 9, 1, second, 99);
            Field<ChildHoursItem, int>(list.FindFridayHours, list.GetFridayHours, 10, 1, second, 99);

            Assert.Null(list.GetItem(2));
            Assert.Same(second, list.GetCurrentItem());
            Assert.Equal(new object[] { list[0], second }, Items(list.GetEnumerator()));
            Assert.False(list.RemoveAt(2));
            Assert.True(list.RemoveAt(0));
            Assert.Same(second, list.GetItem(0));
            Assert.Null(list.GetCurrentItem());
        }

        [Fact]
        public void AuthorizedHoursList_AddFindGetRemoveAndEnumerate()
        {
            // Mirrors the ChildHoursList test; the item class has the same fields, so the same
            // Find and Get pairs are checked.
            var list = new AuthorizedHoursList(G(), G(), new List<AuthorizedHoursItem>(), 1, "h");
            var first = new AuthorizedHoursItem(G(), G(), G(), 1, 2, 3, 4, 5);
            list.AddItem(first);
            list.AddItem(new AuthorizedHoursItem(G(), G(), G(), 6, 7, 8, 9, 10));
            Assert.Equal(2, list.GetCount());
            Assert.NotSame(first, list[0]);
            Assert.Equal(list.LowerIDValue, list[0].UpperIDValue);
            Assert.NotEqual(list.LowerIDValue, first.UpperIDValue);

            AuthorizedHoursItem second = list.GetItem(1);
            Field<AuthorizedHoursItem, string>(list.FindUpperID, list.GetUpperID, list.LowerIDValue, 0, list[0], G());
            Field<AuthorizedHoursItem, string>(list.FindLowerID, list.GetLowerID, second.LowerIDValue, 1, second, G());
            Field<AuthorizedHoursItem, string>(list.FindRequestID, list.GetRequestID, second.RequestIDValue, 1, second, G());
            Field<AuthorizedHoursItem, int>(list.FindMondayHours, list.GetMondayHours, 6, 1, second, 99);
            Field<AuthorizedHoursItem, int>(list.FindTuesdayHours, list.GetTuesdayHours, 7, 1, second, 99);
            Field<AuthorizedHoursItem, int>(list.FindWednesdayHours, list.GetWednesdayHours, 8, 1, second, 99);
            Field<AuthorizedHoursItem, int>(list.FindThursdayHours, list.GetThursdayHours, 9, 1, second, 99);
            Field<AuthorizedHoursItem, int>(list.FindFridayHours, list.GetFridayHours, 10, 1, second, 99);

            Assert.Null(list.GetItem(2));
            Assert.Same(second, list.GetCurrentItem());
            Assert.Equal(new object[] { list[0], second }, Items(list.GetEnumerator()));
            Assert.False(list.RemoveAt(2));
            Assert.True(list.RemoveAt(0));
            Assert.Same(second, list.GetItem(0));
            Assert.Null(list.GetCurrentItem());
        }

        [Fact]
        public void Tester_OfEachClass_ReturnsTrue()
        {
            // The built-in Tester of each of the six classes must return true.
            Assert.True(ParentHoursItem.Tester());
            Assert.True(ChildHoursItem.Tester());
            Assert.True(AuthorizedHoursItem.Tester());
            Assert.True(ParentHoursList.Tester());
            Assert.True(ChildHoursList.Tester());
            Assert.True(AuthorizedHoursList.Tester());
        }

        [Fact]
        public void LogitToString_FollowsTheConfiguredLevels()
        {
            var item = new ParentHoursItem(G(), G(), "Vend", "Claim", "Sat", 12);
            var list = new ChildHoursList(G(), G(), new List<ChildHoursItem>(), 0, "Head");
            list.AddItem(new ChildHoursItem(G(), G(), G(), 1, 2, 3, 4, 5));
            try
            {
                // A rule for Fatal only: LogitToString gives its text for Fatal and an empty
                // string for Error and Info, so it writes text only when the level is enabled.
                var config = new LoggingConfiguration();
                config.AddRule(LogLevel.Fatal, LogLevel.Fatal, new NullTarget("null"));
                LogManager.Configuration = config;
                // The item's text names its fields as mName='value', and a list's text includes
                // its items' fields such as mMondayHours.
                Assert.Contains("mVendor='Vend'", item.LogitToString(LogLevel.Fatal, "  ", "hdr"));
                Assert.Contains("mMondayHours=1", list.LogitToString(LogLevel.Fatal, "", "hdr"));
                Assert.Equal("", item.LogitToString(LogLevel.Error, "", "hdr"));
                Assert.Equal("", new AuthorizedHoursItem().LogitToString(LogLevel.Info, "", "hdr"));

                // With Info through Fatal enabled, Info and Error give text and Debug, below the
                // rule, gives an empty string; LogitLToString is checked here at Error.
                config = new LoggingConfiguration();
                config.AddRule(LogLevel.Info, LogLevel.Fatal, new NullTarget("null"));
                LogManager.Configuration = config;
                Assert.Contains("mRequestID=", new AuthorizedHoursItem().LogitToString(LogLevel.Info, "", "hdr"));
                Assert.Contains("mUpperID=", item.LogitLToString(LogLevel.Error, "", "hdr"));
                Assert.Equal("", item.LogitToString(LogLevel.Debug, "", "hdr"));
            }
            finally
            {
                // Resets NLog's global configuration even when an assertion fails, so the rules
                // set here do not reach other tests.
                LogManager.Configuration = null;
            }
        }
    }
}
