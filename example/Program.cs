/*
 * Reads the text file named by the first argument, prints the date DateFinder picks using the
 * current year, then each top hit.
 */
using System;
using System.IO;

namespace DateExtractor.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var finder = new DateFinder(DateTime.Today.Year);
            finder.LoadText(File.ReadAllText(args[0]));
            Console.WriteLine(finder.Execute());
            foreach (var hit in finder.TopHits)
                Console.WriteLine(hit);
        }
    }
}
