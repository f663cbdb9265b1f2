/*
 * Replacement for the KdTree NuGet package, which no registry here serves. A plain k-d tree with
 * only the members this project calls: Add and a nearest-neighbour search that prunes by the
 * splitting plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KdTree
{
    public interface ITypeMath<T>
    {
        int Compare(T a, T b);
        double DistanceSquaredBetweenPoints(T[] a, T[] b);
        double Square(T value);
        T Subtract(T a, T b);
    }

    public class KdTreeNode<TKey, TValue>
    {
        internal KdTreeNode(TKey[] point, TValue value) { Point = point; Value = value; }
        public TKey[] Point { get; }
        public TValue Value { get; }
        internal KdTreeNode<TKey, TValue> Left, Right;
    }

    public class KdTree<TKey, TValue>
    {
        private readonly int dimensions;
        private readonly ITypeMath<TKey> math;
        private KdTreeNode<TKey, TValue> root;

        public KdTree(int dimensions, ITypeMath<TKey> math)
        {
            this.dimensions = dimensions;
            this.math = math;
        }

        public void Add(TKey[] point, TValue value)
        {
            var node = new KdTreeNode<TKey, TValue>(point, value);
            if (root == null) { root = node; return; }
            var parent = root;
            for (int depth = 0; ; depth++)
            {
                int axis = depth % dimensions;
                bool left = math.Compare(point[axis], parent.Point[axis]) < 0;
                var next = left ? parent.Left : parent.Right;
                if (next == null)
                {
                    if (left) parent.Left = node; else parent.Right = node;
                    return;
                }
                parent = next;
            }
        }

        /// <summary>The count nodes nearest the point, nearest first.</summary>
        public KdTreeNode<TKey, TValue>[] GetNearestNeighbours(TKey[] point, int count)
        {
            var best = new List<(double Dist, KdTreeNode<TKey, TValue> Node)>();
            Search(root, point, count, 0, best);
            return best.Select(b => b.Node).ToArray();
        }

        private void Search(KdTreeNode<TKey, TValue> node, TKey[] point, int count, int depth,
                            List<(double Dist, KdTreeNode<TKey, TValue> Node)> best)
        {
            if (node == null) return;
            double d = math.DistanceSquaredBetweenPoints(point, node.Point);
            int at = best.FindIndex(b => b.Dist > d);
            best.Insert(at < 0 ? best.Count : at, (d, node));
            if (best.Count > count) best.RemoveAt(best.Count - 1);

            int axis = depth % dimensions;
            bool goLeft = math.Compare(point[axis], node.Point[axis]) < 0;
            Search(goLeft ? node.Left : node.Right, point, count, depth + 1, best);
            double planeDist = math.Square(math.Subtract(point[axis], node.Point[axis]));
            if (best.Count < count || planeDist <= best[best.Count - 1].Dist)
                Search(goLeft ? node.Right : node.Left, point, count, depth + 1, best);
        }
    }
}

namespace KdTree.Math
{
    public class DoubleMath : ITypeMath<double>
    {
        public int Compare(double a, double b) => a.CompareTo(b);
        public double Square(double value) => value * value;
        public double Subtract(double a, double b) => a - b;
        public double DistanceSquaredBetweenPoints(double[] a, double[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++) sum += (a[i] - b[i]) * (a[i] - b[i]);
            return sum;
        }
    }
}
