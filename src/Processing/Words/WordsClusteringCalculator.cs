/*
 * Supplies the k-means routines with a one-dimensional metric over words: each word is a point at
 * its Position, a centroid is a mean position, and distance is the absolute difference, so
 * clusters group words that sit close together in the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DateExtractor.Clustering;

namespace DateExtractor.Processing.Words
{
    internal class WordsClusteringCalculator : IKMeansClusterCalculator<Word>
    {
        private DateWordType wordType;

        public WordsClusteringCalculator(DateWordType wordType)
        {
            this.wordType = wordType;
        }

        #region IKMeansClusterCalculator Members

        /// <summary>
        /// One cluster per word of the configured type, so three Month words give k = 3.
        /// </summary>
        public int GetK(ObservationCollection<Word> observations)
        {
            return observations.Count(o => o.Data.DateWordType == wordType);
        }

        /// <summary>
        /// The centroid is a boxed double, which CalculateDistance unboxes; an empty cluster gets
        /// null.
        /// </summary>
        public object CalculateCentroid(ObservationCollection<Word> observations)
        {
            if (observations.Count == 0)
            {
                return null;
            }
            return observations.Average(o => o.Data.Position);
        }

        /// <summary>
        /// A null centroid counts as infinitely far, so empty clusters attract no words.
        /// </summary>
        public double CalculateDistance(object centroid, Observation<Word> observation)
        {
            if (centroid == null)
                return double.MaxValue;

            double value = (double)centroid;
            return Math.Abs(value - observation.Data.Position);
        }

        public ObservationCollection<Word> GetInitialClusterMembers(ObservationCollection<Word> observations, int k, int totalClusterCount)
        {
            // Seeds clusters by cutting the observations, in order, into chunks of ceil(n/total);
            // k is zero-based and the last cluster takes the rest. With 10 observations and 3
            // clusters the chunks are 0–3, 4–7 and 8–9; with 5 and 4, cluster 3 is empty.
            var countPerCluster = (int)Math.Ceiling(observations.Count / (double)totalClusterCount);

            IEnumerable<Observation<Word>> collection;
            if (k == (totalClusterCount - 1))
                collection = observations.Skip(k * countPerCluster);
            else
                collection = observations.Skip(k * countPerCluster).Take(countPerCluster);

            return new ObservationCollection<Word>(collection);
        }

        #endregion
    }
}
