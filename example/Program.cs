/*
 * The library's example: prints what its previous run stored under its keys, read through each
 * wrapper, then stores the six values given on its command line, so that its next run prints them.
 */
using System;
using System.Collections.Generic;

namespace Moana.Example
{
    /// <summary>
    /// Reads and writes one key through each wrapper class.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlayerPrefsInt32 number = "example.int32";
            PlayerPrefsInt64 big = "example.int64";
            PlayerPrefsString text = "example.string";
            PlayerPrefsListInt32 numbers = new PlayerPrefsListInt32("example.listInt32");
            PlayerPrefsListString texts = new PlayerPrefsListString("example.listString");
            PlayerPrefsSetInt32 set = new PlayerPrefsSetInt32("example.setInt32");

            Console.WriteLine("int32: " + (int)number);
            Console.WriteLine("int64: " + big.Value);
            Console.WriteLine("string: " + text.GetValue("(none)"));
            Console.WriteLine("list int32: " + Join(numbers.Value));
            Console.WriteLine("list string: " + Join(texts.Value));
            Console.WriteLine("set int32: " + Join(set.Value));
            if (args.Length != 6)
            {
                Console.WriteLine("To store values: <int> <long> <text> <int,int,...> <text,text,...> <int,int,...>");
                return;
            }

            number.Value = int.Parse(args[0]);
            big.Value = long.Parse(args[1]);
            text.Value = args[2];
            numbers.Value = Array.ConvertAll(args[3].Split(','), int.Parse);
            texts.Value = args[4].Split(',');
            set.Value = new HashSet<int>(Array.ConvertAll(args[5].Split(','), int.Parse));
            Console.WriteLine("Stored; run again to read them back.");
        }

        private static string Join<T>(IEnumerable<T> items)
        {
            return items == null ? "(none)" : String.Join(",", items);
        }
    }
}
