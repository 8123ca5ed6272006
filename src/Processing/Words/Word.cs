/*
 * Classifies single tokens of input text as date parts (month, weekday, day of month, year, clock
 * time or am/pm), and can turn one token into several Word objects. The static constructor builds
 * the case-insensitive name tables and patterns once. Parse hands each token, its position and the
 * previously parsed word to InterrogateText, which returns the token's own word first, followed by
 * any words derived from it. Derived words are copies of that first word with another type and
 * value. Pseudo words carry values computed from the current clock rather than read from the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DateExtractor.Interfaces;

namespace DateExtractor.Processing.Words
{
    public class Word : ICloneable
    {
        #region Private members

        private int position;              // position in the text
        private bool pseudoWord;           // true if the word doesn't really exist in the input
        private DateWordType wordType;
        private DateWordConfidence matchConfidence;

        // date utilities
        static string[] daysOfWeek = null;
        /// <summary>
        /// Weekday names and abbreviations mapped to 0 for Sunday through 6 for Saturday, the same
        /// numbering as System.DayOfWeek, which FindNextDayOfWeek depends on when it subtracts the
        /// two.
        /// </summary>
        private static Dictionary<string, int> dowMap;

        private static Dictionary<string, int> monthMap;
        private static string[] months = null;

        public static Regex timeRegex;
        public static Regex simpleDateRegex;
        private static string[] amPm;

        private static Regex numericRegex;

        #endregion

        #region Public properties

        public int? NumericValue { get { return numericValue; } }
        public DateWordConfidence MatchConfidence { get { return matchConfidence; } }
        public bool PseudoWord { get { return pseudoWord; } }
        public DateWordType DateWordType { get { return wordType; } }
        public int Position { get { return position; } }
        public string Text { get { return text; } }

        #endregion

        #region Static Methods

        static Word()
        {
            dowMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
                { "Sunday", 0 },
                { "Sun", 0 },
                { "Su", 0 },
                { "Monday", 1 },
                { "Mon", 1 },
                { "Mo", 1 },
                { "Tuesday", 2 },
                { "Tue", 2 },
                { "Tu", 2 },
                { "Wednesday", 3 },
                { "Wed", 3 },
                { "We", 3 },
                { "Thursday", 4 },
                { "Thu", 4 },
                { "Th", 4 },
                { "Friday", 5 },
                { "Fri", 5 },
                { "Fr", 5 },
                { "Saturday", 6 },
                { "Sat", 6 },
                { "Sa", 6 }
            };

            // Month names to 1–12; lookups ignore case, so the lower-case entries also match
            // capitalised input, and May, June and July have no separate abbreviation.
            monthMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
                { "January", 1 },
                { "Jan", 1 },
                { "February", 2 },
                { "Feb", 2 },
                { "March", 3 },
                { "Mar", 3 },
                { "April", 4 },
                { "Apr", 4 },
                { "May", 5 },
                { "June", 6 },
                { "July", 7 },
                { "August", 8 },
                { "Aug", 8 },
                { "september", 9 },
                { "sep", 9 },
                { "sept", 9 },
                { "october", 10 },
                { "oct", 10 },
                { "november", 11 },
                { "nov", 11 },
                { "december", 12 },
                { "dec", 12 },
            };

            // Matches h:mm with an hour of 0–12 and minutes 00–59, e.g. "9:30" or "12:05" but not
            // "13:00" or "9:5".
            timeRegex = new Regex(@"^(1[0-2]|[0-9]):[0-5][0-9]$");
            // Month-first numeric dates: two-digit month 01–12, day 01–31 and an optional two- or
            // four-digit year, separated by slash, backslash or dot, so "03/15/24" matches but
            // "3/15" does not.
            simpleDateRegex = new Regex(@"^(?<month>(0[1-9]|1[0-2]))[/\\.](?<day>0[1-9]|[1-2][0-9]|3[0-1])([/\\.](?<year>[0-9]{4}|[0-9]{2}))?$");
            amPm = new string[] {
                "am",
                "pm"
            };
            // Day numbers 1–31, optionally zero-padded, with an optional ordinal suffix and one
            // trailing comma, semicolon or full stop, e.g. "3rd", "21st," or "07."; group 1 holds
            // only the number.
            numericRegex = new Regex(@"^(0?[1-9]|[1-2][0-9]|3[0-1])(st|nd|rd|th)?[,;.]?$");

            // Flattens both maps' keys into the arrays that InterrogateText searches with a
            // case-insensitive Contains; the list can be cleared and reused because ToArray has
            // already copied its contents.
            var names = new List<string>();
            foreach (string key in monthMap.Keys)
            {
                names.Add(key);
            }
            months = names.ToArray();

            names.Clear();
            foreach (string key in dowMap.Keys)
            {
                names.Add(key);
            }
            daysOfWeek = names.ToArray();
        }

        #endregion

        #region Private members

        private string text = "";          // the word that occurs in the input
        private int? numericValue = null;  // possible inferred meaning

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a word from a caller-given value and confidence; position stays 0 and pseudoWord
        /// stays false.
        /// </summary>
        public Word(string text, int value, DateWordConfidence confidence)
        {
            this.text = text;
            numericValue = value;
            matchConfidence = confidence;
        }

        /// <summary>
        /// Copies every field, so derived words keep the source's text and position; Clone relies
        /// on this.
        /// </summary>
        public Word(Word toCopy)
        {
            this.matchConfidence = toCopy.matchConfidence;
            this.numericValue = toCopy.numericValue;
            this.position = toCopy.position;
            this.wordType = toCopy.wordType;
            this.text = toCopy.text;
            this.pseudoWord = toCopy.pseudoWord;
        }

        private Word(DateWordConfidence confidence, DateWordType wordType, int? numericValue)
        {
            matchConfidence = confidence;
            this.wordType = wordType;
            this.numericValue = numericValue;
        }

        /// <summary>
        /// Starting point for each parsed token: only text and position are set, and
        /// InterrogateText later tests wordType against DateWordType.None to see whether any
        /// earlier check has claimed the token.
        /// </summary>
        private Word(string text, int position)
        {
            this.text = text;
            this.position = position;
        }

        #endregion

        #region Parse

        /// <summary>
        /// Called once per token; precedingWord may be null and is only compared with "next" and
        /// "karaoke". The result is never empty, and its first element is the token itself even
        /// when nothing matched.
        /// </summary>
        public static Word[] Parse(Word precedingWord, string text, int position)
        {
            return InterrogateText(precedingWord, text, position).ToArray();
        }

        private static List<Word> InterrogateText(Word precedingWord, string text, int position)
        {
            var collection = new List<Word>();

            Word word = new Word(text, position);
            collection.Add(word);
            // Month names are tried before weekday names, and the first matching branch claims the
            // token; e.g. "Sept" gives month 9.
            if (months.Contains(text, StringComparer.OrdinalIgnoreCase))
            {
                word.matchConfidence = DateWordConfidence.Definite;
                word.wordType = DateWordType.Month;
                word.numericValue = GetNumericMonthValue(text);
            }
            else if (daysOfWeek.Contains(text, StringComparer.OrdinalIgnoreCase))
            {
                word.matchConfidence = DateWordConfidence.Definite;
                word.wordType = DateWordType.DayOfWeek;
                word.numericValue = GetNumericDoWValue(text);

                // After "next", the weekday is resolved against the current clock into day, month
                // and year pseudo words. These are appended after the weekday word, and all of
                // them share its text and position.
                if (precedingWord != null && string.Compare(precedingWord.Text, "next", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    var date = FindNextDayOfWeek(DateTime.Now, word.NumericValue.Value);

                    var dayWord = new Word(word);
                    dayWord.wordType = DateWordType.Day;
                    dayWord.numericValue = date.Day;
                    dayWord.pseudoWord = true;
                    dayWord.matchConfidence = DateWordConfidence.Definite;
                    collection.Add(dayWord);

                    var monthWord = new Word(word);
                    monthWord.wordType = DateWordType.Month;
                    monthWord.numericValue = date.Month;
                    monthWord.pseudoWord = true;
                    monthWord.matchConfidence = DateWordConfidence.Definite;
                    collection.Add(monthWord);

                    var yearWord = new Word(word);
                    yearWord.wordType = DateWordType.Year;
                    yearWord.numericValue = date.Year;
                    yearWord.pseudoWord = true;
                    yearWord.matchConfidence = DateWordConfidence.Definite;
                    collection.Add(yearWord);
                }
            }
            else
            {
                // Plain integers from 1 to 31 become a possible day of month; other integers may
                // become a possible year. Values outside both ranges, like 0 or 99, leave the type
                // unset so the later checks still run.
                int numvalue = 0;
                if (int.TryParse(text, out numvalue))
                {
                    if (numvalue >= 1 && numvalue <= 31)
                    {
                        // A number right after "karaoke" is not taken as a day, and since it lies
                        // in 1–31 the year branch is not tried either.
                        if (precedingWord == null || string.Compare(precedingWord.Text, "karaoke", StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            word.numericValue = numvalue;  // Maybe this is a day of month
                            word.matchConfidence = DateWordConfidence.Maybe;
                            word.wordType = DateWordType.Day;
                        }
                    }
                    else if (numvalue >= DateTime.Today.Year - 1 && numvalue <= DateTime.Today.Year + 10)
                    {
                        // With Y as the current year, Y-1 through Y+10 are accepted.
                        word.numericValue = numvalue; // Maybe it's from this era
                        word.matchConfidence = DateWordConfidence.Maybe;
                        word.wordType = DateWordType.Year;
                    }
                }
                else if (numericRegex.IsMatch(text))
                {
                    // Reached only when the token is not a plain integer, e.g. "5th" or "12,". The
                    // pattern already limits group 1 to 1–31, and such tokens get Definite rather
                    // than Maybe.
                    numvalue = int.Parse(numericRegex.Matches(text)[0].Groups[1].Value);
                    if (numvalue >= 1 && numvalue <= 31)
                    {
                        word.matchConfidence = DateWordConfidence.Definite;
                        word.wordType = DateWordType.Day;
                        word.numericValue = numvalue;
                    }
                }
                // Each following block runs only if nothing earlier classified the token, which
                // gives the order: number, time, am/pm, numeric date, "Today".
                if (word.wordType == DateWordType.None)
                {
                    if (timeRegex.IsMatch(text))
                    {
                        // Time words keep a null NumericValue; only the text holds the time.
                        word.matchConfidence = DateWordConfidence.Definite;
                        word.wordType = DateWordType.Time;
                    }
                    else if (amPm.Contains(text, StringComparer.OrdinalIgnoreCase))
                    {
                        word.matchConfidence = DateWordConfidence.Maybe;
                        word.wordType = DateWordType.TimeAmPm;
                    }
                }
                if (word.wordType == DateWordType.None)
                {
                    // For a numeric date, the token's own word becomes the month, followed by a
                    // day word and, if a year is present, a year word; all are Definite and share
                    // the token's text and position.
                    var match = simpleDateRegex.Match(text);
                    if (match.Success)
                    {
                        word.wordType = DateWordType.Month;
                        word.numericValue = int.Parse(match.Groups["month"].Value);
                        word.matchConfidence = DateWordConfidence.Definite;

                        var wordDay = new Word(word);
                        wordDay.wordType = DateWordType.Day;
                        wordDay.numericValue = int.Parse(match.Groups["day"].Value);
                        wordDay.matchConfidence = DateWordConfidence.Definite;
                        collection.Add(wordDay);

                        if (!string.IsNullOrEmpty(match.Groups["year"].Value))
                        {
                            string year = match.Groups["year"].Value;
                            if (year.Length == 2 || year.Length == 4)
                            {
                                var wordYear = new Word(word);
                                wordYear.wordType = DateWordType.Year;
                                wordYear.numericValue = int.Parse(year);
                                // Two-digit years are moved into 2000–2099, so "24" becomes 2024,
                                // while four-digit years are kept as written.
                                if (wordYear.numericValue < 100)
                                {
                                    wordYear.numericValue += 2000;
                                }
                                wordYear.matchConfidence = DateWordConfidence.Definite;
                                collection.Add(wordYear);
                            }
                        }
                    }
                }
                if (word.wordType == DateWordType.None)
                {
                    // Unless it follows "next", "Today" turns the token's own word into a pseudo
                    // day holding today's day number and appends month and year pseudo words, all
                    // with Maybe confidence. "next today" stays unclassified.
                    if (string.Compare(text, "Today", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bool noNext = precedingWord == null || string.Compare(precedingWord.Text, "next", StringComparison.OrdinalIgnoreCase) != 0;
                        if (noNext)
                        {
                            DateTime today = DateTime.Today;
                            word.wordType = DateWordType.Day;
                            word.numericValue = today.Day;
                            word.pseudoWord = true;
                            word.matchConfidence = DateWordConfidence.Maybe;

                            var monthWord = new Word(word);
                            monthWord.wordType = DateWordType.Month;
                            monthWord.numericValue = today.Month;
                            monthWord.pseudoWord = true;
                            monthWord.matchConfidence = DateWordConfidence.Maybe;
                            collection.Add(monthWord);

                            var yearWord = new Word(word);
                            yearWord.wordType = DateWordType.Year;
                            yearWord.numericValue = today.Year;
                            yearWord.pseudoWord = true;
                            yearWord.matchConfidence = DateWordConfidence.Maybe;
                            collection.Add(yearWord);
                        }
                    }
                }
            }

            return collection;
        }

        /// <summary>
        /// Jumps a week ahead, then shifts to the wanted weekday within that Sunday-to-Saturday
        /// week. From a Wednesday (3), Monday (1) gives -2, so 5 days ahead, and Saturday (6) gives
        /// +3, so 10 days ahead.
        /// </summary>
        private static DateTime FindNextDayOfWeek(DateTime basisDate, int dayOfWeek)
        {
            var nextWeek = basisDate.AddDays(7);
            int days = dayOfWeek - (int)nextWeek.DayOfWeek;

            return nextWeek.AddDays(days);
        }

        /// <summary>
        /// Returns 0–6, or -1 for an unknown name. InterrogateText only passes texts already found
        /// in daysOfWeek, so it never gets -1.
        /// </summary>
        private static int GetNumericDoWValue(string day)
        {
            day = day.ToLowerInvariant();

            if (dowMap.ContainsKey(day))
            {
                return dowMap[day];
            }

            return -1;
        }

        /// <summary>
        /// Returns 1–12, or -1 for an unknown name; as with weekdays, InterrogateText only passes
        /// names already found in months.
        /// </summary>
        private static int GetNumericMonthValue(string month)
        {
            month = month.ToLowerInvariant();

            if (monthMap.ContainsKey(month))
            {
                return monthMap[month];
            }
            return -1;
        }

        #endregion

        #region ToString and ICloneable

        /// <summary>
        /// Formats as "text, position", e.g. "March, 4".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}, {1}",
                this.Text,
                this.Position);
        }

        #endregion


        /// <summary>
        /// Returns a field-by-field copy made by the copy constructor.
        /// </summary>
        public object Clone()
        {
            return new Word(this);
        }
    }
}
