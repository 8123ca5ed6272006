/*
 * Selects the search FindDate runs and, for k-means searches, the date-word type whose words are
 * clustered.
 */
using DateExtractor.Processing.Words;

namespace DateExtractor
{
    internal class SearchConfiguration
    {
        public DateWordType ClusteringWordType
        {
            get;
            set;
        }

        public SearchMethod SearchMethod
        {
            get;
            set;
        }
    }
}
