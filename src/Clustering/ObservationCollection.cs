/*
 * A list of observations whose Clone copies each wrapper, so sorting or removing items on the copy
 * leaves the source list unchanged; the wrapped data items stay shared, and the copied wrappers
 * have no cluster set.
 */
using System.Collections.Generic;

namespace DateExtractor.Clustering
{
    internal class ObservationCollection<T> : List<Observation<T>> where T : class, Interfaces.ICloneable
    {
        public ObservationCollection()
        { }

        public ObservationCollection(IEnumerable<Observation<T>> initialObservations) : base(initialObservations)
        { }

        /// <summary>
        /// Creates a copy of the collection with each observation cloned
        /// </summary>
        internal ObservationCollection<T> Clone()
        {
            var clone = new ObservationCollection<T>();
            foreach (var observation in this)
            {
                clone.Add(observation.Clone());
            }
            return clone;
        }
    }
}
