/*
 * Splits the loaded text on whitespace and passes each token matching Word.simpleDateRegex to
 * Word.Parse, adding its Words as one candidate in the result.
 */
using System.Linq;
using System.Text.RegularExpressions;

using DateExtractor.Processing.Words;

namespace DateExtractor
{
    public partial class DateFinder
    {
        /// <summary>
        /// Adds each numeric date (03/15/2026, 12.25.26) in the text as a candidate
        /// </summary>
        private void SearchRegex(SearchResult result)
        {
            var pieces = Regex.Split(text, @"\s+");
            for (var index = 0; index < pieces.Length; index++)
            {
                // Trailing periods and commas are stripped, so a date ending a sentence still
                // matches.
                var piece = pieces[index].TrimEnd('.', ',');
                if (Word.simpleDateRegex.IsMatch(piece))
                    result.AddCandidate(Word.Parse(null, piece, index).ToList());
            }
        }
    }
}
