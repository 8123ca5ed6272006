/*
 * Extracts a likely date from loaded text. Each search restores the original text, strips every
 * removal expression's matches, splits the rest into tokens that are parsed into date words, and
 * runs the configured search; the k-means search clusters words of one date-word type by position
 * and trims positional outliers before adding each cluster as a candidate. Execute runs three
 * searches, returns the winner of the best positively scored result, and records the best-scoring
 * candidate dates in TopHits.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

using DateExtractor.Clustering;
using DateExtractor.ExtensionMethods;
using DateExtractor.Processing.Words;

namespace DateExtractor
{
    public partial class DateFinder
    {
        /// <summary>
        /// With Singleline the greedy .+ can cross lines, so one match runs from the first run of
        /// dashes to the last one in the text.
        /// </summary>
        public static Regex EmailHeaderRegex = new Regex(@"-+.+-+", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// SRB2 log banner
        /// </summary>
        public static Regex BannerRegex = new Regex(
            "[=]+"
            + Environment.NewLine
            + @".+SRB2 log file.+r" + Environment.NewLine
            + "[=]+",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);


        /// <summary>
        /// The top candidate dates across all searches
        /// </summary>
        private List<DateTime> topHits = new List<DateTime>();
        private List<Word> parsedWords = new List<Word>();
        /// <summary>
        /// The capture groups make Split return the matched words and whitespace as elements
        /// alongside the text found between matches.
        /// </summary>
        private Regex wordSplitRegex = new Regex(@"(\w+)|(\s)+", RegexOptions.Multiline);
        private List<Regex> removalExpressions = new List<Regex>();
        private readonly string[] punctuation = {".", ","};
        private string originalText = "";
        private string text = "";
        /// <summary>
        /// Passed to each SearchResult for dates whose year is missing; the constructor overwrites
        /// this default.
        /// </summary>
        private int currentYear = DateTime.Today.Year;


        public List<Regex> RemovalExpressions
        {
            get { return removalExpressions; }
        }

        public List<Word> ParsedWords
        {
            get { return parsedWords; }
        }

        public DateTime[] TopHits
        {
            get { return topHits.ToArray(); }
        }

        /// <summary>
        /// A new DateFinder instance
        /// </summary>
        /// <param name="currentYear">The year to use when a year is not supplied or indeterminate</param>
        public DateFinder(int currentYear)
        {
            this.currentYear = currentYear;
        }

        public void LoadText(string text)
        {
            originalText = text;
            this.text = text;
        }

        internal void Reset()
        {
            // Restores the text before removal expressions are applied again, and replaces the
            // word list so ParseText, which only appends, starts empty.
            text = originalText;
            parsedWords = new List<Word>();
        }

        public void ParseText()
        {
            var s = Regex.Replace(text, @"PLAYER \d+", "Playerx", RegexOptions.Multiline);
            Word prevWord = null;
            int position = 0;
            // position counts every element Split returns, including whitespace and empty ones, so
            // it orders words within the text rather than numbering them.
            foreach (var word in wordSplitRegex.Split(s))
            {
                var cleaned = word;
                if (!string.IsNullOrWhiteSpace(cleaned))
                {
                    foreach (var p in punctuation)
                        cleaned = cleaned.Replace(p, "");
                    // Word.Parse may return several words or none; the previous word passed to it
                    // is the last word added so far, carried across tokens that produced nothing.
                    parsedWords.AddRange(Word.Parse(prevWord, cleaned, position));
                    prevWord = parsedWords.LastOrDefault();
                }
                position++;
            }
        }

        internal SearchResult FindDate(SearchConfiguration config)
        {
            SearchResult result = new SearchResult(config, currentYear);

            Reset();

            foreach (var removalExpression in removalExpressions)
            {
                text = removalExpression.Replace(text, "");
            }

            ParseText();

            switch (config.SearchMethod)
            {
                case SearchMethod.Regex:
                    SearchRegex(result);
                    break;
                case SearchMethod.KClustering:
                    SearchKMeans(result);
                    break;
            }

            return result;
        }

        private void SearchKMeans(SearchResult result)
        {
            // Only words with some date type are clustered; how the configured type affects the
            // clustering is left to the calculator.
            var calculationProvider = new WordsClusteringCalculator(result.SearchConfiguration.ClusteringWordType);
            var alg = new KMeansClusterAlgorithm<Word>(calculationProvider);
            foreach (var word in parsedWords.Where(w => (w.DateWordType != DateWordType.None)))
            {
                alg.AddObservation(word);
            }
            alg.Execute();

            var foundClusters = new List<Cluster<Word>>();
            // Clusters are cloned so outlier removal sorts and trims copies rather than the
            // algorithm's own lists.
            alg.Clusters.ForEach(c => { foundClusters.Add(c.Clone()); });

            foreach (var c in foundClusters)
            {
                RemoveOutliers(c);
                result.AddCandidate(c.Observations.Select(o => o.Data).ToList());
            }
        }

        /// <summary>
        /// Returns the value at a given percentile in a sorted dataset
        /// </summary>
        /// <param name="n">The percentile</param>
        /// <param name="list">The sorted dataset</param>
        private static double Percentile(int n, ObservationCollection<Word> list)
        {
            // Example: 5 items at the 25th percentile give index 0.25, rounded up to element 1; 8
            // items give exactly 1, so elements 1 and 2 are averaged.
            var index = n / 100d * list.Count - 1; //minus one because of zero-based numbers
            if (index % 1 == 0)
            {
                var i = Convert.ToInt32(index);
                return (list[i].Data.Position + list[i + 1].Data.Position)/2d;
            }
            return list[Convert.ToInt32(Math.Ceiling(index))].Data.Position;
        }

        private void RemoveOutliers(Cluster<Word> cluster)
        {
            if (cluster.Observations.Count == 0)
                return;
            cluster.Observations.Sort((a, b) => a.Data.Position.CompareTo(b.Data.Position));
            var q1 = Percentile(25, cluster.Observations);
            var q3 = Percentile(75, cluster.Observations);
            var iqr = q3 - q1;
            var median = Percentile(50, cluster.Observations);
            // The fences are centred on the median. Example: positions 10, 20, 30, 40, 200 give q1
            // 20, median 30, q3 40, IQR 20 and fences 0 and 60, so the word at 200 is dropped.
            var maxValue = (iqr*1.5) + median;
            var minValue = median - (iqr*1.5);
            cluster.Observations.RemoveAll(o => o.Data.Position < minValue || o.Data.Position > maxValue);

            // Throws InvalidOperationException when the fences reject every observation.
            if (cluster.Observations.Count == 0)
                throw new InvalidOperationException();
        }

        public DateTime Execute()
        {
            topHits.Clear();
            var searchConfigurations = new List<SearchConfiguration>()
            {
                // Find all the months first, then use months as a guideline for
                // years, then day-of-months
                new SearchConfiguration() { SearchMethod = SearchMethod.KClustering, ClusteringWordType = DateWordType.Month },

                new SearchConfiguration() { SearchMethod = SearchMethod.KClustering, ClusteringWordType = DateWordType.DayOfWeek },

                // Find all the day-of-months first, then use that to help detect month,year
                new SearchConfiguration() { SearchMethod = SearchMethod.KClustering, ClusteringWordType = DateWordType.Day },
            };

            var allResults = new List<SearchResult>();
            foreach (var dateSearchConfiguration in searchConfigurations)
            {
                var result = FindDate(dateSearchConfiguration);
                result.CalculateScore();
                allResults.Add(result);
            }

            // Determine most probable candidates
            var winningConfig = allResults.OrderByDescending(sr => sr.CalculateScore()).
                Where(sr => sr.CalculateScore() > 0).FirstOrDefault();

            // Top candidates from all configs combined
            if (winningConfig == null) return DateTime.Now;
            var winner = winningConfig.GetWinner();
            // Distinct runs after Take(5), so repeated dates can leave fewer than five hits.
            topHits.AddRange(allResults.SelectMany(r => r.AllCandidates).Where(c => c.Score > 0).OrderByDescending
                (c => c.Score).Take(5).
                Select(c => c.ConvertedDate).Distinct());

            return winner.ConvertedDate;
        }

        private DateTime ConverToDate(List<Word> bestCluster)
        {
            return DateTime.Now;
        }
    }
}
