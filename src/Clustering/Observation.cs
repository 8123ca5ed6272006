/*
 * Wraps one data item with a reference to the cluster that currently holds it. The public
 * constructor stores a clone of the supplied data, while the copy constructor and Clone share the
 * source's data and leave Cluster null for the caller to set.
 */
using DateExtractor.Interfaces;
namespace DateExtractor.Clustering
{
    internal class Observation<T> where T : class, ICloneable
    {
        private T data;
        private Cluster<T> cluster;

        public Cluster<T> Cluster
        {
            get { return cluster; }
            set { cluster = value; }
        }

        public T Data
        {
            get { return data; }
        }

        public Observation(T data)
        {
            // The as cast yields null if the clone is not a T.
            this.data = (data.Clone() as T);
        }

        public Observation(Observation<T> toCopy)
        {
            this.data = toCopy.data;
        }

        internal Observation<T> Clone()
        {
            return new Observation<T>(this);
        }
    }
}
