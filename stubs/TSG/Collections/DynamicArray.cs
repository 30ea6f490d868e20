/*
 * Small working replacement for TSG.Collections.DynamicArray<T> of the TSG utility library, which
 * can't be had: a growable array over the public fields array and size, with a small pool behind
 * Get and Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TSG.Collections
{
    /// <summary>
    /// A growable list whose backing array and item count are public fields.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class DynamicArray<T> : IList<T>, IDisposable
    {
        private static readonly Stack<DynamicArray<T>> pool = new Stack<DynamicArray<T>>();
        /// <summary>
        /// The backing array; only its first size items are in use.
        /// </summary>
        public T[] array = new T[4];
        /// <summary>
        /// The count of items in use.
        /// </summary>
        public int size;

        /// <summary>
        /// Takes an empty instance from the pool, or makes one.
        /// </summary>
        public static DynamicArray<T> Get()
        {
            return pool.Count > 0 ? pool.Pop() : new DynamicArray<T>();
        }

        /// <summary>
        /// Clears the instance and gives it back to the pool.
        /// </summary>
        public void Dispose()
        {
            Clear();
            pool.Push(this);
        }

        public T this[int index]
        {
            get { return array[Check(index, size)]; }
            set { array[Check(index, size)] = value; }
        }

        public int Count { get { return size; } }

        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            Insert(size, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items) { Add(item); }
        }

        public void Clear()
        {
            Array.Clear(array, 0, size);
            size = 0;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] target, int index)
        {
            Array.Copy(array, 0, target, index, size);
        }

        public int IndexOf(T item)
        {
            return Array.IndexOf(array, item, 0, size);
        }

        public void Insert(int index, T item)
        {
            Check(index, size + 1);
            if (size == array.Length) { Array.Resize(ref array, size * 2); }
            Array.Copy(array, index, array, index + 1, size - index);
            array[index] = item;
            size++;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0) { return false; }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            Check(index, size);
            size--;
            Array.Copy(array, index + 1, array, index, size - index);
            array[size] = default(T);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < size; i++) { yield return array[i]; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static int Check(int index, int limit)
        {
            if (index < 0 || index >= limit) { throw new ArgumentOutOfRangeException("index"); }
            return index;
        }
    }
}
