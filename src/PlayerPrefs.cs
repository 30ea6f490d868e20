/*
 * Wraps single Unity PlayerPrefs keys as typed objects that read, compare and write one stored
 * value each. The generic base class owns the key and the autosave flag, and routes reads through
 * GetValue and writes through SetPrefsValue, which each subclass fills in for its storage format.
 * Whole numbers use the native int entry, while large numbers, lists and sets are kept as text;
 * lists and sets are joined with a separator character and parsed back through a TryConvert
 * delegate into a cached collection. The Value setter always writes, whereas SetValue first reads
 * the stored value and skips the write when AreEqual reports no change.
 */
using System;
using System.Collections.Generic;
using TSG;
using TSG.Collections;
using TSG.IO;
using UnityEngine;

namespace Moana
{


    /// <summary>
    /// Provides the base functionality for PlayerPrefs wrapper instances.
    /// </summary>
    /// <typeparam name="T">The type of value stored by the underlying PlayerPrefs key.</typeparam>
    public abstract class PlayerPrefs<T>
    {
        /// <summary>
        /// The key string of the underlying PlayerPrefs entry.
        /// </summary>
        public readonly string key;
        /// <summary>
        /// Gets or sets the value stored by the underlying PlayerPrefs entry.
        /// If the underlying entry does not exist (HasValue == false) the getter will return default(T).
        /// </summary>
        public T Value
        {
            // Reads straight from storage on every access, so a missing key yields each subclass's
            // own default rather than a cached value.
            get { return GetValue(); }
            set
            {
                // Unlike SetValue, this setter never compares with the stored value, so every
                // assignment rewrites the entry.
                SetPrefsValue(value);
                if (autosave)
                {
                    PlayerPrefs.Save();
                }
            }
        }
        /// <summary>
        /// Define whether after setting prefs PlayerPrefs.Save will be called.
        /// </summary>
        public bool autosave = true;
        /// <summary>
        /// Returns true if the underlying PlayerPrefs entry exists.
        /// Otherwise it will return false.
        /// </summary>
        public virtual bool HasValue
        {
            get { return PlayerPrefs.HasKey(key); }
        }
        /// <summary>
        /// Retrieves the value stored by the underlying PlayerPrefs entry or defaultValue.
        /// </summary>
        /// <param name="defaultValue">Defaults to default(T).</param>
        /// <returns>The value stored by the underlying PlayerPrefs entry.</returns>
        public abstract T GetValue(T defaultValue = default(T));
        /// <summary>
        /// Assigns a new specified value to the underlying PlayerPrefs entry.
        /// </summary>
        /// <param name="value"></param>
        protected abstract void SetPrefsValue(T value);
        /// <summary>
        /// Determines if the specified values equals either parameter in an application specific way.
        /// </summary>
        /// <returns>True if the two values equal; otherwise false.</returns>
        protected abstract bool AreEqual(T x, T y);


        /// <summary>
        /// Initializes a new instance of PlayerPrefs for specified key name.
        /// </summary>
        /// <param name="key">Key name for the wrapped PlayerPrefs entry.</param>
        protected PlayerPrefs(string key){ this.key = key; }
        /// <summary>
        /// Assigns the specifed value to the underlying PlayerPrefs entry.
        /// This version will perform a value comparison.
        /// If the values differ it will call the more generic setter.
        /// </summary>
        /// <param name="value"></param>
        public bool SetValue(T value)
        {
            // The comparison only runs when the key already exists; a missing key is always
            // written, even when the new value equals the type default.
            if (PlayerPrefs.HasKey(key))
            {
                if (AreEqual(GetValue(), value)) { return false; }
            }
            SetPrefsValue(value);
            if (autosave) { PlayerPrefs.Save(); }
            // True means the entry was written, false means the stored value already matched and
            // storage was left untouched.
            return true;
        }
        /// <summary>
        /// Deletes the underlying PlayerPrefs entry.
        /// </summary>
        public virtual void Delete()
        {
            PlayerPrefs.DeleteKey(key);
        }
        /// <summary>
        /// Allows instances of this class to be implicitly converted to the wrapped inner type.
        /// </summary>
        /// <param name="instance"></param>
        public static implicit operator T(PlayerPrefs<T> instance)
        {
            // A null wrapper converts to default(T) instead of throwing, so reading an unassigned
            // field yields 0 or null.
            return instance != null ? instance.Value : default(T);
        }
    }


    public class PlayerPrefsInt32 : PlayerPrefs<int>
    {
        public PlayerPrefsInt32(string key) : base(key) { }

        public override int GetValue(int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        protected override void SetPrefsValue(int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        protected override bool AreEqual(int x, int y)
        {
            return x == y;
        }

        /// <summary>
        /// Lets a key string be assigned directly, as in PlayerPrefsInt32 level = "key", creating a
        /// new wrapper each time.
        /// </summary>
        public static implicit operator PlayerPrefsInt32(string key)
        {
            return new PlayerPrefsInt32(key);
        }

    }

    public class PlayerPrefsInt64 : PlayerPrefs<long>
    {
        public PlayerPrefsInt64(string key) : base(key) { }

        public override long GetValue(long defaultValue = 0)
        {
            // Values are kept as decimal text because Unity PlayerPrefs has no 64-bit integer
            // entry; a missing key, an empty string or text that fails to parse, such as "abc",
            // all fall back to defaultValue.
            if (!PlayerPrefs.HasKey(key)) { return defaultValue; }
            string result = PlayerPrefs.GetString(key);
            if (String.IsNullOrEmpty(result)) { return defaultValue; }
            long output;
            if (long.TryParse(result, out output))
            {
                return output;
            }
            return defaultValue;
        }

        protected override void SetPrefsValue(long value)
        {
            PlayerPrefs.SetString(key, value.ToString());
        }

        protected override bool AreEqual(long x, long y)
        {
            return x == y;
        }

        public static implicit operator PlayerPrefsInt64(string key)
        {
            return new PlayerPrefsInt64(key);
        }

    }

    public class PlayerPrefsString : PlayerPrefs<string>
    {
        public PlayerPrefsString(string key) : base(key) { }

        public override string GetValue(string defaultValue = null)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        protected override void SetPrefsValue(string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        protected override bool AreEqual(string x, string y)
        {
            return String.Equals(x, y);
        }

        public static implicit operator PlayerPrefsString(string key)
        {
            return new PlayerPrefsString(key);
        }

    }


    public class PlayerPrefsList<T> : PlayerPrefs<IList<T>>
    {
        protected bool initialized;
        /// <summary>
        /// Holds the last parsed or assigned items; GetValue hands out this same instance, so
        /// callers share and can modify it.
        /// </summary>
        protected readonly DynamicArray<T> cache;
        protected readonly TextPiece.TryConvert<T> convert;
        public bool useCache = true;
        public char separator = ';';

        public PlayerPrefsList(string key, TextPiece.TryConvert<T> convert) : base(key)
        {
            this.convert = convert;
            this.cache = new DynamicArray<T>();
        }
        
        public override IList<T> GetValue(IList<T> defaultValue = null)
        {
            // With the cache enabled, storage is parsed once until Delete; later reads return the
            // cache without checking whether the key still exists.
            if (useCache && initialized) { return cache; }
            // A missing key returns defaultValue, which is null unless given, and leaves
            // initialized false so the next read checks storage again.
            if (!PlayerPrefs.HasKey(key)) { return defaultValue; }
            cache.Clear();
            ((TextPiece)PlayerPrefs.GetString(key)).ParseCSV(separator, convert, cache);
            initialized = true;
            return cache;
        }

        protected override void SetPrefsValue(IList<T> value)
        {
            // The value may be the cache itself, handed out by GetValue; it is then kept as it is.
            if (value != cache)
            {
                cache.Clear();
                cache.AddRange(value);
            }
            initialized = true;

            // An empty list deletes the key instead of storing an empty string, so HasValue
            // reports false afterwards.
            if (cache.size <= 0)
            {
                PlayerPrefs.DeleteKey(key);
                return;
            }

            using (MemoryWriter writer = MemoryWriter.Get())
            {
                // Writes the first item without a leading separator, then separator plus item for
                // the rest; for example 3, 7, 9 becomes "3;7;9".
                writer.Write(cache.array[0]);
                for (int i = 1; i < cache.size; i++)
                {
                    writer.Write(separator);
                    writer.Write(cache.array[i]);
                }
                PlayerPrefs.SetString(key, writer.ToString());
            }
        }

        protected override bool AreEqual(IList<T> x, IList<T> y)
        {
            // Always reports a difference, so SetValue on a list writes and returns true on every
            // call.
            return false;
        }

        /// <summary>
        /// Deletes the underlying PlayerPrefs entry and forgets the parsed items.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            initialized = false;
        }

    }

    public class PlayerPrefsSet<T> : PlayerPrefs<HashSet<T>>
    {
        protected bool initialized;
        protected readonly HashSet<T> cache;
        protected readonly TextPiece.TryConvert<T> convert;
        public bool useCache = true;
        public char separator = ';';

        public PlayerPrefsSet(string key, TextPiece.TryConvert<T> convert) : base(key)
        {
            this.convert = convert;
            this.cache = new HashSet<T>();
        }

        public override HashSet<T> GetValue(HashSet<T> defaultValue = null)
        {
            if (useCache && initialized) { return cache; }
            // Unlike the list, a missing key with no default returns the empty cache, so callers
            // never receive null.
            if (!PlayerPrefs.HasKey(key)) { return defaultValue ?? cache; }
            cache.Clear();
            ((TextPiece)PlayerPrefs.GetString(key)).ParseCSV(separator, convert, cache);
            initialized = true;
            return cache;
        }

        /// <summary>
        /// Replaces the cached set with the distinct items of collection and stores them; this
        /// method never calls PlayerPrefs.Save itself, so saving happens only when it is reached
        /// through the Value setter with autosave on.
        /// </summary>
        public void SetValue(ICollection<T> collection)
        {
            // The collection may be the cache itself, handed out by GetValue; it is then kept.
            if (collection != cache)
            {
                cache.Clear();
                cache.UnionWith(collection);
            }
            initialized = true;
            // An empty collection deletes the key, matching the list behaviour.
            if (cache.Count <= 0)
            {
                PlayerPrefs.DeleteKey(key);
                return;
            }

            using (MemoryWriter writer = MemoryWriter.Get())
            using (DynamicArray<T> temp = DynamicArray<T>.Get())
            {
                // Copies the set into a pooled array so the items can be written by index; the
                // stored order follows the HashSet's enumeration order.
                temp.AddRange(cache);
                writer.Write(temp.array[0]);
                for (int i = 1; i < temp.size; i++)
                {
                    writer.Write(separator);
                    writer.Write(temp.array[i]);
                }
                PlayerPrefs.SetString(key, writer.ToString());
            }
        }

        protected override void SetPrefsValue(HashSet<T> value)
        {
            // Routes base-class writes, including the Value setter, through the collection
            // overload so both paths share the same formatting and delete-on-empty rule.
            SetValue(value);
        }

        protected override bool AreEqual(HashSet<T> x, HashSet<T> y)
        {
            // Compares membership only, so the same items in a different order, or with
            // duplicates, count as equal. The cache compared with itself may have been changed by
            // its caller, so it counts as different.
            return x != y && x.SetEquals(y);
        }

        /// <summary>
        /// Deletes the underlying PlayerPrefs entry and empties the cached set.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            cache.Clear();
            initialized = false;
        }

    }

    public class PlayerPrefsListInt32 : PlayerPrefsList<Int32>
    {
        /// <summary>
        /// Parses each separated piece as a 32-bit integer.
        /// </summary>
        public PlayerPrefsListInt32(string key) : base(key, TextPiece.TryInt32) { }
    }

    public class PlayerPrefsListString : PlayerPrefsList<string>
    {
        /// <summary>
        /// Keeps each separated piece as text, so the items themselves cannot contain the separator
        /// character.
        /// </summary>
        public PlayerPrefsListString(string key) : base(key, TextPiece.TryText) { }
    }

    public class PlayerPrefsSetInt32 : PlayerPrefsSet<Int32>
    {
        /// <summary>
        /// A set of distinct 32-bit integers stored as separated text, using the same integer
        /// parser as the integer list.
        /// </summary>
        public PlayerPrefsSetInt32(string key) : base(key, TextPiece.TryInt32) { }
    }


}
