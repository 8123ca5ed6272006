/*
 * Declares the steps a k-means routine delegates for observations of a cloneable reference type:
 * picking k, seeding clusters, computing centroids and measuring distances.
 */
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
    internal interface IKMeansClusterCalculator<T> where T : class, ICloneable
    {
        int GetK(ObservationCollection<T> observations);
        object CalculateCentroid(ObservationCollection<T> observations);
        /// <summary>
        /// The centroid is typed as object, so an implementation has to accept whatever its own
        /// CalculateCentroid returns.
        /// </summary>
        double CalculateDistance(object centroid, Observation<T> observation);
        ObservationCollection<T> GetInitialClusterMembers(ObservationCollection<T> observations, int k, int totalClusterCount);
    }
}
