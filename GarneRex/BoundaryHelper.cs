using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneRex
{
    /// <summary>
    /// Works on the point graph built by BdryCalculator: neighbour lists, removal of dangling
    /// chains and the trace of each group's outer edge.
    /// </summary>
    public static class BoundaryHelper
    {
        public static Dictionary<int, HashSet<int>> GetNeighboursList(HashSet<(int, int)> edges)
        {
            var neighbours = new Dictionary<int, HashSet<int>>();
            foreach (var (u, v) in edges)
            {
                if (!neighbours.ContainsKey(u)) neighbours[u] = new HashSet<int>();
                if (!neighbours.ContainsKey(v)) neighbours[v] = new HashSet<int>();
                neighbours[u].Add(v);
                neighbours[v].Add(u);
            }
            return neighbours;
        }

        /// <summary>
        /// Removes every point with fewer than two neighbours, again and again, so that a dangling
        /// chain goes back to the point where it leaves a closed loop.
        /// </summary>
        public static void RemoveOpenEnds(Dictionary<int, HashSet<int>> neighbours, Dictionary<int, Point2d> indexPointMap)
        {
            var open = new Queue<int>(neighbours.Where(kv => kv.Value.Count < 2).Select(kv => kv.Key));
            while (open.Count > 0)
            {
                int i = open.Dequeue();
                if (!neighbours.TryGetValue(i, out var adj)) continue;
                neighbours.Remove(i);
                indexPointMap.Remove(i);
                foreach (int n in adj)
                {
                    if (neighbours.TryGetValue(n, out var nAdj) && nAdj.Remove(i) && nAdj.Count < 2)
                        open.Enqueue(n);
                }
            }
        }

        /// <summary>
        /// Walks the outer edge counterclockwise from the start point, which must be the group's
        /// lowest-X (then lowest-Y) point, as if arriving there from the -X side. At each point the
        /// walk takes the neighbour met first when turning counterclockwise from the way back, so the
        /// outside stays on its right. Stops when the first edge would be walked again. Returns the
        /// point indices in walk order, with the start repeated at the end.
        /// </summary>
        public static List<int> TraceBoundary(int startIdx, Dictionary<int, Point2d> indexPointMap,
                                              Dictionary<int, HashSet<int>> neighbours,
                                              Dictionary<Point2d, int> pointToIndexMap, HashSet<(int, int)> edges)
        {
            var path = new List<int> { startIdx };
            if (!neighbours.TryGetValue(startIdx, out var startAdj) || startAdj.Count == 0) return path;
            double backAngle = Math.PI;
            int current = startIdx, first = -1;
            for (int step = 0; step <= 2 * edges.Count + 1; step++)
            {
                var c = indexPointMap[current];
                int next = neighbours[current]
                    .OrderBy(n =>
                    {
                        var p = indexPointMap[n];
                        double turn = Math.Atan2(p.Y - c.Y, p.X - c.X) - backAngle;
                        while (turn <= 1e-12) turn += 2 * Math.PI;
                        return turn;
                    }).First();
                if (current == startIdx && next == first) break;
                if (first < 0) first = next;
                var np = indexPointMap[next];
                backAngle = Math.Atan2(c.Y - np.Y, c.X - np.X);
                path.Add(next);
                current = next;
            }
            return path;
        }

        /// <summary>
        /// Traces one outline for each group of joined points, starting each trace at the group's
        /// lowest-X, then lowest-Y point.
        /// </summary>
        public static List<List<Point2d>> GetAllPossibleBoundaries(Dictionary<int, Point2d> indexPointMap,
                                                                   Dictionary<int, HashSet<int>> neighbours,
                                                                   Dictionary<(int, int), List<int>> spatialGrid,
                                                                   double cellDim,
                                                                   Dictionary<Point2d, int> pointToIndexMap,
                                                                   HashSet<(int, int)> edges)
        {
            var outlines = new List<List<Point2d>>();
            var seen = new HashSet<int>();
            foreach (int seed in neighbours.Keys.OrderBy(i => i))
            {
                if (!seen.Add(seed)) continue;
                var group = new List<int> { seed };
                for (int k = 0; k < group.Count; k++)
                {
                    foreach (int n in neighbours[group[k]])
                        if (seen.Add(n)) group.Add(n);
                }
                int startIdx = group.OrderBy(i => indexPointMap[i].X).ThenBy(i => indexPointMap[i].Y).First();
                outlines.Add(TraceBoundary(startIdx, indexPointMap, neighbours, pointToIndexMap, edges)
                             .Select(i => indexPointMap[i]).ToList());
            }
            return outlines;
        }
    }
}
