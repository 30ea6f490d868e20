/*
 * Small working replacement for TSG.TextPiece of the TSG utility library, which can't be had: a
 * piece of text with the converters and the separated-text parser that stored lists and sets use.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TSG
{
    /// <summary>
    /// A piece of text, made from a string by an explicit cast.
    /// </summary>
    public struct TextPiece
    {
        /// <summary>
        /// Converts a piece of text to a value; returns false when the piece does not convert.
        /// </summary>
        public delegate bool TryConvert<T>(TextPiece piece, out T value);

        private readonly string text;

        private TextPiece(string text) { this.text = text; }

        public static explicit operator TextPiece(string text)
        {
            return new TextPiece(text);
        }

        /// <summary>
        /// Parses the piece as a 32-bit integer in the invariant culture.
        /// </summary>
        public static bool TryInt32(TextPiece piece, out int value)
        {
            return int.TryParse(piece.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Gives the piece's text; always succeeds.
        /// </summary>
        public static bool TryText(TextPiece piece, out string value)
        {
            value = piece.text;
            return true;
        }

        /// <summary>
        /// Cuts the text at each separator, with no quoting, and adds to output each piece that
        /// converts, in order.
        /// </summary>
        public void ParseCSV<T>(char separator, TryConvert<T> convert, ICollection<T> output)
        {
            foreach (string part in text.Split(separator))
            {
                T value;
                if (convert(new TextPiece(part), out value)) { output.Add(value); }
            }
        }
    }
}
