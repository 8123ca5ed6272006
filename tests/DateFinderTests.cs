/*
 * Xunit tests that load text into a DateFinder built with next year, check what Execute returns
 * and what TopHits holds, then call ParseText, Word.Parse and the Regex search directly. A date
 * with no time is expected at noon, and text with no date gives the current moment.
 */
using System;
using System.Linq;

using DateExtractor.Processing.Words;
using Xunit;

namespace DateExtractor.Tests
{
    public class DateFinderTests
    {
        /// <summary>
        /// Every expected date is built from this value, the year each finder is constructed with.
        /// </summary>
        private static readonly int Year = DateTime.Today.Year + 1;

        private static DateFinder Load(string text)
        {
            var finder = new DateFinder(Year);
            finder.LoadText(text);
            return finder;
        }

        [Fact]
        public void ExecuteFindsTheDateInText()
        {
            // The weekday is computed from the same date, so the text agrees with itself, and no
            // time given means 12:00.
            var day = new DateTime(Year, 3, 13).DayOfWeek;
            Assert.Equal(new DateTime(Year, 3, 13, 12, 0, 0),
                Load($"The meeting is on {day} March 13th {Year}.").Execute());
            Assert.Equal(DateTime.Today.AddHours(12), Load("Lunch today").Execute());
        }

        [Fact]
        public void DateWithoutYearTakesCurrentYear()
        {
            // With no year in the text, June 5th takes Year, the constructor's argument.
            Assert.Equal(new DateTime(Year, 6, 5, 12, 0, 0), Load("Lunch on June 5th").Execute());
        }

        [Theory]
        [InlineData("at 3 pm", 15)]
        [InlineData("at 9 am", 9)]
        [InlineData("at 12 am", 0)]
        public void AmPmSetsTheHour(string time, int hour)
        {
            Assert.Equal(new DateTime(Year, 6, 5, hour, 0, 0), Load($"Breakfast on June 5th {Year} {time}").Execute());
        }

        [Fact]
        public void WeekdayDecidesBetweenYears()
        {
            // March 13th falls on different weekdays in consecutive years, so the weekday fits
            // only Year + 1 of the two listed.
            var day = new DateTime(Year + 1, 3, 13).DayOfWeek;
            Assert.Equal(new DateTime(Year + 1, 3, 13, 12, 0, 0),
                Load($"Meet on {day} March 13th in {Year} or {Year + 1}").Execute());
        }

        [Fact]
        public void TopHitsHoldDistantDatesBestFirst()
        {
            // Twenty repetitions of filler, sixty words, keep the two dates far apart.
            var finder = Load($"The draft is due March 3rd {Year}. " + string.Concat(Enumerable.Repeat("filler words here ", 20))
                + $"The final version is due on Friday June 20th {Year} at 3 pm.");
            var date = finder.Execute();

            // The Execute result comes first, so TopHits is ordered best first.
            Assert.Equal(date, finder.TopHits[0]);
            Assert.Contains(new DateTime(Year, 3, 3, 12, 0, 0), finder.TopHits);
            Assert.Contains(new DateTime(Year, 6, 20, 15, 0, 0), finder.TopHits);
            Assert.Equal(finder.TopHits.Distinct(), finder.TopHits);
        }

        [Fact]
        public void RemovalExpressionsHideDates()
        {
            var nl = Environment.NewLine;
            var finder = Load($"=========={nl}Started SRB2 log file on May 20th {Year} for player{nl}=========={nl}"
                + $"Lunch on June 5th {Year}{nl}-----Original Message-----{nl}Sent: March 3rd {Year}{nl}-----");
            // Removal expressions added after LoadText still apply when Execute runs, hiding the
            // banner's May 20th and the header's March 3rd.
            finder.RemovalExpressions.Add(DateFinder.BannerRegex);
            finder.RemovalExpressions.Add(DateFinder.EmailHeaderRegex);

            Assert.Equal(new DateTime(Year, 6, 5, 12, 0, 0), finder.Execute());
            Assert.Equal(new[] { new DateTime(Year, 6, 5, 12, 0, 0) }, finder.TopHits);
        }

        [Theory]
        [InlineData("")]
        [InlineData("No date in here, PLAYER 7 says hello")]
        public void NoDateGivesNow(string text)
        {
            var finder = Load(text);
            var before = DateTime.Now;

            // With no date, Execute returns the current time, bounded by readings taken before and
            // after the call.
            Assert.InRange(finder.Execute(), before, DateTime.Now);
            Assert.Empty(finder.TopHits);
        }

        [Fact]
        public void ParseTextMarksWords()
        {
            var finder = Load("PLAYER 7 plays on May 3rd");
            finder.ParseText();

            Assert.Contains(finder.ParsedWords, w => w.Text == "May" && w.DateWordType == DateWordType.Month && w.NumericValue == 5);
            Assert.Contains(finder.ParsedWords, w => w.Text == "3rd" && w.DateWordType == DateWordType.Day
                && w.NumericValue == 3 && w.MatchConfidence == DateWordConfidence.Definite);
            // The 7 after PLAYER must not be taken as a day, unlike the ordinal 3rd.
            Assert.DoesNotContain(finder.ParsedWords, w => w.DateWordType == DateWordType.Day && w.NumericValue == 7);
        }

        [Fact]
        public void WordParseReadsDatesAndContext()
        {
            var numeric = Word.Parse(null, $"03/15/{Year}", 4);
            // One numeric token yields three Words, month, day and year, all at the token's
            // position 4.
            Assert.Equal(new[] { DateWordType.Month, DateWordType.Day, DateWordType.Year }, numeric.Select(w => w.DateWordType));
            Assert.Equal(new int?[] { 3, 15, Year }, numeric.Select(w => w.NumericValue));
            Assert.All(numeric, w => Assert.Equal(4, w.Position));

            // Parse takes the previous Word; "next" before "Friday" adds three pseudo words
            // holding the day, month and year of a Friday 1 to 13 days ahead.
            var next = Word.Parse(Word.Parse(null, "next", 0)[0], "Friday", 1);
            Assert.Equal(new[] { false, true, true, true }, next.Select(w => w.PseudoWord));
            var friday = new DateTime(next[3].NumericValue.Value, next[2].NumericValue.Value, next[1].NumericValue.Value);
            Assert.Equal(DayOfWeek.Friday, friday.DayOfWeek);
            Assert.InRange(friday, DateTime.Today.AddDays(1), DateTime.Today.AddDays(13));

            // A bare 7 is a day on its own, but not after "karaoke".
            Assert.Equal(DateWordType.None, Word.Parse(Word.Parse(null, "karaoke", 0)[0], "7", 1)[0].DateWordType);
            Assert.Equal(DateWordType.Day, Word.Parse(null, "7", 1)[0].DateWordType);
        }

        [Fact]
        public void RegexSearchFindsNumericDates()
        {
            // Year % 100 keeps the last two digits of Year, yet the second date still resolves to
            // Year.
            var finder = Load($"Invoice dated 03/15/{Year}, due 04.15.{Year % 100}.");
            var result = finder.FindDate(new SearchConfiguration() { SearchMethod = SearchMethod.Regex });

            Assert.Equal(new[] { new DateTime(Year, 3, 15, 12, 0, 0), new DateTime(Year, 4, 15, 12, 0, 0) },
                result.AllCandidates.Select(c => c.ConvertedDate));
            Assert.True(result.CalculateScore() > 0);
        }
    }
}
