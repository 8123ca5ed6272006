/*
 * Holds one k-means cluster: its member observations, the centroid computed by the shared
 * calculator, and a flag that records membership changes since the last centroid calculation.
 * Moving an observation with AddObservation also removes it from its previous cluster and repoints
 * its back-reference, so the cluster an observation refers to is the one that lists it. The copy
 * constructor clones the observation wrappers and points them at the copy, so a copy can be sorted
 * or trimmed without touching the original's list.
 */
using System;

using DateExtractor.ExtensionMethods;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
    internal class Cluster<T> where T : class, ICloneable
    {
        private IKMeansClusterCalculator<T> calculationProvider;
        private ObservationCollection<T> observations;
        /// <summary>
        /// Typed as object because its shape is whatever the calculator's CalculateCentroid
        /// returns; it stays null until CalculateCentroid first runs.
        /// </summary>
        private object centroid;

        // A flag rather than a member count: if a member is swapped with another, the count
        // stays the same although the members did change
        private bool membersChanged;

        public bool IsModified
        {
            get { return membersChanged; }
        }

        public object Centroid
        {
            get { return centroid; }
        }

        public ObservationCollection<T> Observations
        {
            get { return observations; }
        }
        
        public Cluster(IKMeansClusterCalculator<T> clusterCalculator)
        {
            calculationProvider = clusterCalculator;
        }

        /// <summary>
        /// The calculator and centroid are shared with the source, while the observation wrappers
        /// are fresh copies whose Cluster points here; the wrapped data objects themselves are
        /// shared.
        /// </summary>
        public Cluster(Cluster<T> toCopy)
        {
            this.membersChanged = toCopy.membersChanged;

            this.centroid = toCopy.centroid;

            this.calculationProvider = toCopy.calculationProvider;

            if (toCopy.observations != null)
            {
                observations = toCopy.observations.Clone();
                foreach (var o in observations)
                {
                    o.Cluster = this;
                }
            }
        }

        /// <summary>
        /// Calculates the centroid and clears the flag that the
        /// members of this cluster were modified
        /// </summary>
        public void CalculateCentroid()
        {
            // Cleared before computing, so from here on the flag tracks only moves made after this
            // centroid.
            membersChanged = false;
            centroid = calculationProvider.CalculateCentroid(observations);
        }

        public void LoadObservations(ObservationCollection<T> initialObservations)
        {
            // Copies the list but not the Observation objects, so the same wrappers stay shared
            // with whoever supplied them.
            observations = new ObservationCollection<T>(initialObservations);
            observations.ForEach(o => o.Cluster = this);
        }

        public void RemoveObservation(Observation<T> observation)
        {
            if (observations.Remove(observation))
            {
                membersChanged = true;
            }
        }

        public void AddObservation(Observation<T> observation)
        {
            // Already on this cluster, nothing to do
            if (observation.Cluster != this)
            {
                observations.Add(observation);
                if (observation.Cluster != null)
                {
                    // Must run before the back-reference is overwritten below, since the old
                    // cluster is reached through it; the removal also marks that cluster as
                    // modified.
                    observation.Cluster.RemoveObservation(observation);
                }
                observation.Cluster = this;
                membersChanged = true;
            }
        }

        public Cluster<T> Clone()
        {
            return new Cluster<T>(this);
        }
    }
}
