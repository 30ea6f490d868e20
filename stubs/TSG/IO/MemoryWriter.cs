/*
 * Small working replacement for TSG.IO.MemoryWriter of the TSG utility library, which can't be
 * had: a pooled text writer that hands the work to StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TSG.IO
{
    /// <summary>
    /// Collects written values as text; Get takes one from a pool and Dispose returns it empty.
    /// </summary>
    public class MemoryWriter : IDisposable
    {
        private static readonly Stack<MemoryWriter> pool = new Stack<MemoryWriter>();
        private readonly StringBuilder builder = new StringBuilder();

        /// <summary>
        /// Takes an empty writer from the pool, or makes one.
        /// </summary>
        public static MemoryWriter Get()
        {
            return pool.Count > 0 ? pool.Pop() : new MemoryWriter();
        }

        /// <summary>
        /// Appends the value's text in the invariant culture.
        /// </summary>
        public void Write<T>(T value)
        {
            builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns all that was written since Get.
        /// </summary>
        public override string ToString()
        {
            return builder.ToString();
        }

        /// <summary>
        /// Clears the writer and gives it back to the pool.
        /// </summary>
        public void Dispose()
        {
            builder.Clear();
            pool.Push(this);
        }
    }
}
