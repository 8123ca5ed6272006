/*
 * Runs k-means over observations added before Execute: the calculator picks K, seeds each cluster
 * and measures distance to centroids. Each pass recomputes centroids only for clusters whose
 * membership changed, then moves every observation to its nearest centroid; passes repeat until
 * one moves nothing. Clusters stays null until Execute, and Reset nulls it so observations can be
 * added again while the existing ones are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DateExtractor.ExtensionMethods;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
    internal class KMeansClusterAlgorithm<T> where T : class, ICloneable
    {
        private IKMeansClusterCalculator<T> calculationProvider;
        private List<Cluster<T>> clusters;
        private ObservationCollection<T> observations = new ObservationCollection<T>();

        public List<Cluster<T>> Clusters
        {
            get { return clusters; }
        }

        public KMeansClusterAlgorithm(IKMeansClusterCalculator<T> calculationProvider)
        {
            if (calculationProvider == null)
            {
                throw new ArgumentNullException("calculationProvider");
            }

            this.calculationProvider = calculationProvider;
        }

        public void AddObservation(T data)
        {
            if (clusters != null)
            {
                throw new InvalidOperationException("Cannot add observations after executing");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            observations.Add(new Observation<T>(data));
        }

        public void Reset()
        {
            clusters = null;
        }

        /// <summary>
        /// Performs the K-Means clustering of the instances supplied
        /// </summary>
        public void Execute()
        {
            var K = calculationProvider.GetK(observations);

            clusters = new List<Cluster<T>>();
            // With K of zero or less, Clusters is left as an empty list rather than null.
            if (K <= 0)
                return;
            for (var i = 0; i < K; i++)
            {
                clusters.Add(new Cluster<T>(calculationProvider));
                clusters[i].LoadObservations(
                    calculationProvider.GetInitialClusterMembers(observations, i, K));
            }

            // Seeding must place every observation, because the loop below only moves observations
            // between clusters and has no other step that assigns one.
            observations.ForEach(o =>
            {
                if (o.Cluster == null)
                {
                    throw new InvalidOperationException("Observation still not part of cluster after load");
                }
            });
            
            // On the first pass every cluster is new, so all of them get a centroid.
            var modifiedClusters = new List<Cluster<T>>(clusters);
            do
            {
                // Get the centroid of each modified cluster
                modifiedClusters.ForEach(c => c.CalculateCentroid());

                // Test every observation
                foreach (var instance in observations)
                {
                    var existingCluster = instance.Cluster;
                    Cluster<T> targetCluster = null;
                    var minDistance = Double.MaxValue;

                    // For every cluster
                    foreach (var cluster in clusters)
                    {
                        var distance = calculationProvider.CalculateDistance(cluster.Centroid, instance);
                        // The strict comparison gives ties to the earliest cluster in the list,
                        // which can move an observation away from an equally near current cluster.
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            targetCluster = cluster;
                        }
                    }

                    // targetCluster stays null only when no distance is below Double.MaxValue, for
                    // example when every distance is infinite or NaN.
                    if (targetCluster == null || targetCluster == existingCluster)
                        continue;

                    targetCluster.AddObservation(instance);
                }

                // Clusters that gained or lost a member this pass are still flagged, since only
                // CalculateCentroid clears the flag; an empty list means nothing moved and the
                // loop ends.
                modifiedClusters = GetModifiedClusters();
            } while (modifiedClusters.Count > 0);
        }

        private List<Cluster<T>> GetModifiedClusters()
        {
            return clusters.Where(c => c.IsModified).ToList();
        }
    }
}
