/*
 * Names the two strategies a SearchConfiguration can select for FindDate.
 */
namespace DateExtractor
{
    internal enum SearchMethod
    {
        KClustering,
        Regex
    }
}
