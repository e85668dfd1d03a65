// Stand-in for the outside KdTree library (a modified copy of codeandcats/KdTree, which is not served by any
// registry). It holds only the members GridService calls (EurefStations, GetNearestEurefStationVelocity):
// points with a value, a nearest-neighbour search under the metric handed to the constructor, and the distance
// of the nearest point found. The search is a plain scan over all points, which gives the same nodes as a tree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace KdTree
{
    /// <summary>
    /// The metric of the tree: the distance between two points.
    /// </summary>
    public interface ITypeMath<TKey>
    {
        double DistanceBetweenPoints(TKey[] a, TKey[] b);
    }

    public class KdTreeNode<TKey, TValue>
    {
        public KdTreeNode(TKey[] point, TValue value)
        {
            Point = point;
            Value = value;
        }

        public TKey[] Point { get; private set; }

        public TValue Value { get; private set; }
    }

    public class KdTree<TKey, TValue>
    {
        private readonly int dimensions;
        private readonly ITypeMath<TKey> typeMath;
        private readonly List<KdTreeNode<TKey, TValue>> nodes = new List<KdTreeNode<TKey, TValue>>();

        public KdTree(int dimensions, ITypeMath<TKey> typeMath)
        {
            this.dimensions = dimensions;
            this.typeMath = typeMath;
        }

        /// <summary>
        /// Distance (under the tree's metric) of the last point found by GetNearestNeighbours.
        /// </summary>
        public double Distance { get; private set; }

        /// <summary>
        /// Adds a point; a point that is already in the tree is skipped (returns false).
        /// </summary>
        public bool Add(TKey[] point, TValue value)
        {
            if (point.Length != dimensions)
                throw new ArgumentException("The point must have " + dimensions + " dimensions.");
            if (nodes.Any(node => node.Point.SequenceEqual(point)))
                return false;
            nodes.Add(new KdTreeNode<TKey, TValue>(point, value));
            return true;
        }

        /// <summary>
        /// The count points nearest to point, nearest first.
        /// </summary>
        public KdTreeNode<TKey, TValue>[] GetNearestNeighbours(TKey[] point, int count)
        {
            var found = nodes.Select(node => new { node, distance = typeMath.DistanceBetweenPoints(point, node.Point) })
                             .OrderBy(pair => pair.distance)
                             .Take(count)
                             .ToList();
            if (found.Count > 0)
                Distance = found[found.Count - 1].distance;
            return found.Select(pair => pair.node).ToArray();
        }
    }
}

namespace KdTree.Math
{
    /// <summary>
    /// Base of a metric on double coordinates.
    /// </summary>
    public abstract class DoubleMath : ITypeMath<double>
    {
        public abstract double DistanceBetweenPoints(double[] a, double[] b);
    }
}
