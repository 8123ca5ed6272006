/*
 * Collects groups of date words as candidates, turns each group into a DateTime, scores the groups
 * and picks the best one. AddCandidate passes the word list to FindDate, which removes pseudo
 * words from that list in place, gathers years, months and days, and gets the hour and minute from
 * FindHourMinutes. It then tries combinations until one forms a valid date. Candidate caches its
 * Score on first read, and its Breadth is recomputed each time Words is set. AddCandidate clears
 * the prime candidate, so CalculateScore must run again before PrimeCandidate or GetWinner return
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using DateExtractor.Processing.Words;

namespace DateExtractor
{
    internal class SearchResult
    {
        /// <summary>
        /// Represents candidate containing date calculated from the words
        /// </summary>
        public class Candidate
        {
            /// <summary>
            /// Null until Score is first read; after that the cached value is returned, even if
            /// Words is set again later.
            /// </summary>
            double? score = null;
            public double Score
            {
                get
                {
                    if (score.HasValue) return score.Value;

                    // A breadth of zero means no word had any DateWordType value, so the candidate
                    // can never win.
                    if (Breadth == 0)
                    {
                        score = double.MinValue;
                        return score.Value;
                    }

                    // we don't score non-dates
                    if (ConvertedDate == DateTime.MinValue)
                    {
                        score = double.MinValue;
                        return score.Value;
                    }

                    score = 0;

                    foreach (var word in Words)
                    {
                        switch (word.DateWordType)
                        {
                            case DateWordType.Day:
                                // A Definite day adds 1. A Maybe day is split among all Maybe
                                // days: with two Maybe days each adds 1/(1+2), so together they
                                // add 2/3.
                                score += word.MatchConfidence == DateWordConfidence.Definite ? 1 : 1.0 / (1 + Words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe));
                                break;
                            case DateWordType.DayOfWeek:
                                // Same split as for days, weighted by 0.8.
                                score += 0.8 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : 1.0 / (1 + Words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe)));
                                break;
                            case DateWordType.Month:
                                score += word.MatchConfidence == DateWordConfidence.Definite ? 1 : 1.0 / (1 + Words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe));
                                break;
                            case DateWordType.Year:
                                score += 0.75 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : 1.0 / (1 + Words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe)));
                                break;
                            case DateWordType.Time:
                                // A Definite time adds .25 and a Maybe time adds .125.
                                score += .5 * (word.MatchConfidence == DateWordConfidence.Definite ? .5 : .25);
                                break;
                            case DateWordType.TimeAmPm:
                                score += .5;
                                break;
                        }
                    }

                    // Example: a Definite day, a Definite month and a lone Maybe year give
                    // 1+1+0.75*0.5 = 2.375. Breadth adds 1+1+0.5 = 2.5, so the score is 4.875.
                    score += Breadth;

                    return score.Value;
                }
            }

            public double Breadth { get; set; }
            List<Word> words;
            public List<Word> Words
            {
                get
                {
                    return words;
                }
                set
                {
                    words = value;
                    // Breadth follows every assignment of Words, so setting Words is the only way
                    // to change it.
                    Breadth = CalculateCoverage(words);
                }
            }    
            public DateTime ConvertedDate { get; set; }

            //Calculate how much of this date is described definitely
            double CalculateCoverage(List<Word> words)
            {
                double coverage = 0;

                // Each word type counts at most once: 1 if any of its words is Definite, otherwise
                // .5 if any is Maybe. Duplicate words of one type add nothing more.
                foreach (DateWordType wordType in Enum.GetValues(typeof(DateWordType)))
                {
                    if (words.Any(w => w.DateWordType == wordType && w.MatchConfidence == DateWordConfidence.Definite))
                        coverage++;
                    else if (words.Any(w => w.DateWordType == wordType && w.MatchConfidence == DateWordConfidence.Maybe))
                        coverage += .5;
                }

                return coverage;
            }
        }

        /// <summary>
        /// Getting the highest scored date candidate
        /// </summary>
        Candidate primeCandidate;
        public Candidate PrimeCandidate
        {
            get
            {
                return primeCandidate;
            }
        }
        /// <summary>
        /// Gets all candidates
        /// </summary>
        public Candidate[] AllCandidates
        {
            get
            {
                // Returns a new array, so changing the array leaves the list alone, but the
                // Candidate objects are shared.
                return allCandidates.ToArray();
            }
        }

        /// <summary>
        /// Calculates the score for each candidate in AllCandidates,
        /// and sets PrimeCandidate to the highest scored candidate
        /// </summary>
        public double CalculateScore()
        {
            // Only scores above zero qualify, which drops the double.MinValue non-dates. On a tie,
            // the candidate added earlier wins because OrderByDescending keeps the input order.
            primeCandidate = allCandidates.OrderByDescending(c => c.Score).Where(c => c.Score > 0).FirstOrDefault();
            if (primeCandidate != null)
                return primeCandidate.Score;

            // With no qualifying candidate, primeCandidate stays null.
            return double.MinValue;
        }

        int currentYear;
        SearchConfiguration configuration;
        public SearchConfiguration SearchConfiguration { get { return configuration; } }

        List<Candidate> allCandidates = new List<Candidate>();

        public SearchResult(SearchConfiguration configuration, int currentYear)
        {
            this.configuration = configuration;
            this.currentYear = currentYear;    
        }

        public void AddCandidate(List<Word> words)
        {
            primeCandidate = null;
            // The initializer runs FindDate first, and FindDate prunes the list in place, so Words
            // and Breadth are based on the pruned list.
            allCandidates.Add(new Candidate() { ConvertedDate = FindDate(words), Words = words });
        }

        private DateTime FindDate(List<Word> words)
        {
            // remove pseudo words if we have matching non-pseudo day, month, or year words
            if (words.Count(w => w.DateWordType == DateWordType.Day && !w.PseudoWord) > 0)
            {
                // A real day word removes pseudo day words and also pseudo year words.
                words.RemoveAll(w => w.DateWordType == DateWordType.Day && w.PseudoWord);
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);
            }

            if (words.Count(w => w.DateWordType == DateWordType.Month && !w.PseudoWord) > 0)
            {
                words.RemoveAll(w => w.DateWordType == DateWordType.Month && w.PseudoWord);
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);
            }

            if (words.Count(w => w.DateWordType == DateWordType.Year && !w.PseudoWord) > 0)
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);

            // grab them all
            var years = words.Where(w => w.DateWordType == DateWordType.Year).OrderByDescending(w => w.MatchConfidence).ToList();

            // Unless a Definite year is present, the current year is added as a Definite year
            // after the found ones, so it is tried last.
            if (years.Count == 0 || !years.Any(w => w.MatchConfidence == DateWordConfidence.Definite))
                years.Add(new Word(currentYear.ToString(), currentYear, DateWordConfidence.Definite));

            var months = words.Where(w => w.DateWordType == DateWordType.Month).OrderByDescending(w => w.MatchConfidence).ToList();
            // Maybe month words also go into the day list, so an uncertain number can be tried as
            // either month or day.
            var days = words.Where(w => w.DateWordType == DateWordType.Day ||
                                (w.DateWordType == DateWordType.Month && w.MatchConfidence == DateWordConfidence.Maybe)
            ).OrderByDescending(w => w.MatchConfidence).ToList();
            var datesOfWeek = words.Where(w => w.DateWordType == DateWordType.DayOfWeek).ToList();

            Word timeWord = words.FirstOrDefault(w => w.DateWordType == DateWordType.Time);
            var amPmWord = words.FirstOrDefault(w => w.DateWordType == DateWordType.TimeAmPm);
            
            // With am/pm but no time word, the hour comes from the nearest Day or Time word before
            // the am/pm with a value of 12 or less, as in "3 pm". A null NumericValue fails the
            // comparison and is skipped.
            if(timeWord == null && amPmWord != null)
            {
                timeWord = words.OrderByDescending(w => w.Position).FirstOrDefault(w => (w.DateWordType == DateWordType.Day || w.DateWordType == DateWordType.Time) &&
                                                                                        w.NumericValue <= 12 && w.Position < amPmWord.Position
                                                                                   );
            }

            int? hoursPortion = null;
            int? minutesPortion = null;

            FindHourMinutes(timeWord, amPmWord, out hoursPortion, out minutesPortion);
            
            var convertedDate = DateTime.MinValue;

            // Tries every year, month and day in that nesting. The check d != month compares
            // references, so one word is never used as both month and day. The first valid date is
            // kept as a fallback.
            foreach (var year in years)
                foreach (var month in months)
                    foreach (var day in days.Where(d => d != month))
                    {
                        DateTime convD;
                        try
                        {
                            // Impossible dates such as February 30 throw and are skipped by the
                            // catch, as are words without a NumericValue.
                            convD = new DateTime(year.NumericValue.Value, month.NumericValue.Value, day.NumericValue.Value, hoursPortion.Value, minutesPortion.Value, 0);
                            if (convertedDate == DateTime.MinValue) convertedDate = convD;
                        }
                        catch
                        {
                            continue;
                        }

                        if (datesOfWeek.Count > 0)
                        {
                            // DayOfWeek counts from Sunday as 0, so day-of-week words must use
                            // that scale. The first date that matches one of them is returned at
                            // once.
                            if (!datesOfWeek.Select(w => w.NumericValue.Value).Contains((int)convD.DayOfWeek))
                                continue;
                            else
                                return convD;
                        }
                        else
                            return convD;
                    }

            // This is the first valid date when no date matched a day of the week, or
            // DateTime.MinValue when no combination was valid, which Score then treats as a
            // non-date.
            return convertedDate;
        }

        private void FindHourMinutes(Word timeWord, Word amPmWord, out int? hour, out int? minute)
        {
            hour = null;
            minute = null;

            if (timeWord != null)
            {
                // Reads the named groups hour and minute of the shared time pattern.
                var timeMatch = Word.timeRegex.Match(timeWord.Text);
                if (timeMatch.Success)
                {
                    hour = int.Parse(timeMatch.Groups["hour"].Value);
                    minute = int.Parse(timeMatch.Groups["minute"].Value);
                }

                int justTimeNumeric = 0;
                // A bare number such as "7" overrides any regex result and becomes 7:00.
                if (int.TryParse(timeWord.Text, out justTimeNumeric))
                {
                    hour = justTimeNumeric;
                    minute = 0;
                }
            }

            if (amPmWord != null)
            {
                // With am, only 12 changes, to 0, so "12 am" is midnight.
                if (string.Compare(amPmWord.Text, "am", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (hour.HasValue && hour == 12)
                        hour = 0;
                }
                else
                {
                    // Any text other than am is read as pm: 3 becomes 15, and 12 stays 12.
                    if (hour.HasValue && hour < 12)
                        hour = hour + 12;
                }
            }
            else
            {
                // Without am/pm, hours below 12 are also read as afternoon, so "9:30" becomes
                // 21:30.
                if (hour.HasValue && hour < 12)
                    hour = hour + 12;
            }


            if (minute == null)
                minute = 0;

            // With no hour found, the time defaults to 12:00, so the DateTime constructor always
            // gets values.
            if (hour == null)
                hour = 12;
        }

        /// <summary>
        /// Returns the same value as PrimeCandidate, which is null until CalculateScore runs after
        /// the last AddCandidate.
        /// </summary>
        public Candidate GetWinner()
        {
            return primeCandidate;
        }
    }
}
