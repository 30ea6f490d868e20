/*
 * One test a job of the wrapper classes over the stand-in store, then the rules they rest on. The
 * store is static and its save file stays between runs: all tests sit in this one class, so they
 * run one at a time, and each deletes its own keys first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TSG;
using UnityEngine;
using Xunit;

namespace Moana.Tests
{
    /// <summary>
    /// Checks each wrapper type against the static PlayerPrefs store and its PlayerPrefs.dat file,
    /// with one job per test, from defaults and conversions to caching, deletion, change detection
    /// and autosave. Every test first clears its keys through Fresh, so values left by a previous
    /// run or test can't leak in. Tests that must prove nothing was saved compare SaveFile
    /// snapshots taken before and after the writes. Tests that must prove a save read the file's
    /// text and look for a new Guid.
    /// </summary>
    public class PlayerPrefsTests
    {
        /// <summary>
        /// DeleteKey only drops the key from memory. Returning the key lets a call sit inline,
        /// where the string converts to a wrapper, as in PlayerPrefsInt32 level = Fresh("int32").
        /// </summary>
        private static string Fresh(string key)
        {
            PlayerPrefs.DeleteKey(key);
            return key;
        }

        private static byte[] SaveFile()
        {
            // Before any Save there is no file, and the empty array still compares equal across
            // snapshots.
            return File.Exists("PlayerPrefs.dat") ? File.ReadAllBytes("PlayerPrefs.dat") : new byte[0];
        }

        [Fact]
        public void Int32KeepsAWholeNumber()
        {
            PlayerPrefsInt32 level = Fresh("int32");
            // The key was just deleted, so the default passed in comes back.
            Assert.Equal(5, level.GetValue(5));
            level.Value = 7;
            int n = level;
            Assert.Equal(7, n);
            // The test expects a null wrapper to convert to 0.
            PlayerPrefsInt32 none = null;
            int zero = none;
            Assert.Equal(0, zero);
        }

        [Fact]
        public void Int64KeepsDecimalTextAndFallsBackToTheDefault()
        {
            PlayerPrefsInt64 big = Fresh("int64");
            Assert.Equal(-1L, big.GetValue(-1));
            big.Value = 9000000000L;
            // The long is kept as decimal text under the same key, so a string wrapper reads it
            // back.
            Assert.Equal("9000000000", new PlayerPrefsString("int64").Value);
            Assert.Equal(9000000000L, new PlayerPrefsInt64("int64").Value);
            // Both empty text and non-numeric text must fall back to the default of -1.
            foreach (string text in new[] { "", "abc" })
            {
                new PlayerPrefsString("int64").Value = text;
                Assert.Equal(-1L, big.GetValue(-1));
            }
        }

        [Fact]
        public void StringKeepsATextAndAMissingKeyReadsAsTheDefault()
        {
            PlayerPrefsString name = Fresh("string");
            Assert.Equal("none", name.GetValue("none"));
            name.Value = "Moana";
            Assert.Equal("Moana", new PlayerPrefsString("string").Value);
        }

        [Fact]
        public void ListInt32IsStoredAsSeparatedTextAndReadBack()
        {
            PlayerPrefsListInt32 first = new PlayerPrefsListInt32(Fresh("list.first"));
            PlayerPrefsListInt32 second = new PlayerPrefsListInt32(Fresh("list.second"));
            first.Value = new[] { 3, 7, 9 };
            second.Value = Enumerable.Range(1, 10).ToArray();
            // Items are joined with ';' by default, and ten items show that nothing is cut off.
            Assert.Equal("3;7;9", new PlayerPrefsString("list.first").Value);
            Assert.Equal("1;2;3;4;5;6;7;8;9;10", new PlayerPrefsString("list.second").Value);
            Assert.Equal(Enumerable.Range(1, 10), new PlayerPrefsListInt32("list.second").Value);
            // The list read back is changed and written again, and the test expects the added 11
            // to be stored.
            IList<int> items = first.Value;
            items.Add(11);
            first.Value = items;
            Assert.Equal("3;7;9;11", new PlayerPrefsString("list.first").Value);
        }

        [Fact]
        public void ListReadsTheCacheUntilUseCacheIsOffAndSkipsPiecesThatFail()
        {
            PlayerPrefsString raw = Fresh("list.raw");
            // "x" fails TryInt32, and ParseCSV skips it, so the list reads {3, 9}.
            raw.Value = "3;x;9";
            PlayerPrefsListInt32 list = new PlayerPrefsListInt32("list.raw");
            Assert.Equal(new[] { 3, 9 }, list.Value);
            raw.Value = "4";
            // The store now holds "4", yet the wrapper still returns its cached {3, 9] until
            // useCache is set to false.
            Assert.Equal(new[] { 3, 9 }, list.Value);
            list.useCache = false;
            Assert.Equal(new[] { 4 }, list.Value);
        }

        [Fact]
        public void AnEmptyListDeletesTheKeyAndAMissingKeyReadsAsTheDefault()
        {
            PlayerPrefsListInt32 list = new PlayerPrefsListInt32(Fresh("list.empty"));
            // A missing key reads as null for a list, while GetValue hands back the very fallback
            // instance.
            Assert.Null(list.Value);
            int[] fallback = { 1 };
            Assert.Same(fallback, list.GetValue(fallback));
            list.Value = new[] { 2 };
            // Writing an empty list removes the key instead of storing empty text.
            list.Value = new int[0];
            Assert.False(list.HasValue);
        }

        [Fact]
        public void ListStringKeepsEmptyItems()
        {
            // This is stored as "a;;b", and because TryText never fails, the empty middle piece is
            // kept on reading.
            new PlayerPrefsListString(Fresh("list.string")).Value = new[] { "a", "", "b" };
            Assert.Equal(new[] { "a", "", "b" }, new PlayerPrefsListString("list.string").Value);
        }

        [Fact]
        public void SetInt32KeepsDistinctItemsAndSetValueDoesNotSave()
        {
            PlayerPrefsSetInt32 set = new PlayerPrefsSetInt32(Fresh("set"));
            // A set on a missing key reads as an empty set, not as null as a list does.
            Assert.Empty(set.Value);
            // n changes from run to run, so a Save here would likely write bytes unlike those
            // already in the file.
            int n = Environment.TickCount;
            byte[] before = SaveFile();
            set.SetValue(new[] { 1, 2, 3 });
            set.SetValue(new[] { n, n, n + 1 });
            Assert.Equal(before, SaveFile());
            // The duplicate n collapses, so two pieces are stored, not three.
            Assert.Equal(2, new PlayerPrefsString("set").Value.Split(';').Length);
            Assert.True(new PlayerPrefsSetInt32("set").Value.SetEquals(new[] { n, n + 1 }));
            HashSet<int> items = set.Value;
            items.Add(n + 2);
            set.SetValue(items);
            Assert.Equal(3, new PlayerPrefsString("set").Value.Split(';').Length);
        }

        [Fact]
        public void ListAndSetTakeACallersConverterAndSeparator()
        {
            TextPiece.TryConvert<double> tryDouble = (TextPiece piece, out double value) =>
            {
                string text;
                TextPiece.TryText(piece, out text);
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            };
            // A caller-given converter and separator replace the defaults; the test expects
            // invariant-culture text "1.5,2".
            new PlayerPrefsList<double>(Fresh("custom.list"), tryDouble) { separator = ',' }.Value = new[] { 1.5, 2 };
            Assert.Equal("1.5,2", new PlayerPrefsString("custom.list").Value);
            Assert.Equal(new[] { 1.5, 2 }, new PlayerPrefsList<double>("custom.list", tryDouble) { separator = ',' }.Value);
            new PlayerPrefsString(Fresh("custom.set")).Value = "0.5|0.5|x";
            // "x" fails to parse and the repeated 0.5 collapses, leaving {0.5}.
            Assert.Equal(new[] { 0.5 }, new PlayerPrefsSet<double>("custom.set", tryDouble) { separator = '|' }.Value);
        }

        [Fact]
        public void SetValueWritesOnlyOnChange()
        {
            PlayerPrefsInt32 number = Fresh("change.int");
            // On a fresh key the first SetValue(0) reports a change even though GetInt would
            // already default to 0; the repeat reports none.
            Assert.True(number.SetValue(0));
            Assert.False(number.SetValue(0));

            PlayerPrefs<HashSet<int>> set = new PlayerPrefsSetInt32(Fresh("change.set"));
            Assert.True(set.SetValue(new HashSet<int> { 1, 2 }));
            // Set equality ignores order, so {2, 1} is no change.
            Assert.False(set.SetValue(new HashSet<int> { 2, 1 }));
            HashSet<int> items = set.Value;
            items.Add(3);
            Assert.True(set.SetValue(items));
            Assert.Equal(3, new PlayerPrefsSetInt32("change.set").Value.Count);

            PlayerPrefsListInt32 list = new PlayerPrefsListInt32(Fresh("change.list"));
            Assert.True(list.SetValue(new[] { 1 }));
            // The test expects a list to report a change even when its contents are equal.
            Assert.True(list.SetValue(new[] { 1 }));
        }

        [Fact]
        public void HasValueAndDeleteReportAndRemoveAnEntry()
        {
            PlayerPrefsString entry = Fresh("delete");
            Assert.False(entry.HasValue);
            entry.Value = "x";
            Assert.True(entry.HasValue);
            entry.Delete();
            Assert.False(entry.HasValue);

            PlayerPrefsListInt32 list = new PlayerPrefsListInt32(Fresh("delete.list"));
            list.Value = new[] { 1 };
            list.Delete();
            // After Delete a list reads null, while a set reads empty.
            Assert.Null(list.Value);
            PlayerPrefsSetInt32 set = new PlayerPrefsSetInt32(Fresh("delete.set"));
            set.Value = new HashSet<int> { 1 };
            set.Delete();
            Assert.Empty(set.Value);
        }

        [Fact]
        public void AutosaveSavesEachWriteAndOffLeavesTheFileAlone()
        {
            PlayerPrefsString entry = Fresh("autosave");
            // With autosave off, the write stays in memory and the file bytes must not change.
            entry.autosave = false;
            byte[] before = SaveFile();
            entry.Value = Guid.NewGuid().ToString();
            Assert.Equal(before, SaveFile());

            entry.autosave = true;
            string second = Guid.NewGuid().ToString();
            entry.Value = second;
            // BinaryWriter stores the string as UTF-8 after a length prefix, so the Guid's
            // characters show up in the file's text.
            Assert.Contains(second, File.ReadAllText("PlayerPrefs.dat"));
            string third = Guid.NewGuid().ToString();
            entry.SetValue(third);
            Assert.Contains(third, File.ReadAllText("PlayerPrefs.dat"));
        }
    }
}
