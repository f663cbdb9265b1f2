/*
 * Joins segments that cross or nearly touch into the point graph in two steps.
 * CollectIntersectingPairs sweeps the segment children sorted by minimum X and returns each close
 * pair once, flagging both segments. IntroduceIntersectionPointsFromPairs gathers crossing and
 * snap points per segment, adds short snap edges, then swaps each split segment's edge for a
 * chain. It edits indexPointMap, pointToIndexMap, pointEdgeGraph and degree in place and needs
 * every segment's end points already indexed.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneRex
{
    /// <summary>
    /// Finds segments that cross or come within the gap tolerance of each other and joins them in
    /// the point graph.
    /// </summary>
    public static class IntersectionService
    {
        /// <summary>
        /// Sweeps the segments of all items by their minimum X and pairs those whose extents,
        /// widened by the tolerance, overlap and whose closest distance is within the tolerance.
        /// Segments that only share an end are already joined and are not paired.
        /// </summary>
        public static List<IntersectionPair> CollectIntersectingPairs(List<BdryExtentBase> items, double gapTolerance)
        {
            // Segments of one entity are compared with each other too; neighbouring chords share
            // an end and are skipped by SharesEnd.
            var segs = items.SelectMany(i => i.ChildExtents).OfType<BdryExtentSegment>()
                            .OrderBy(s => s.ExtPoints.MinPoint.X).ToList();
            var pairs = new List<IntersectionPair>();
            for (int i = 0; i < segs.Count; i++)
            {
                var a = segs[i];
                // Sorting makes the early stop hold: once one candidate starts past a's right edge
                // plus the tolerance, all later ones do. For a spanning X 0 to 10 with tolerance
                // 0.5, the scan stops at the first MinX above 10.5.
                for (int j = i + 1; j < segs.Count && segs[j].ExtPoints.MinPoint.X <= a.ExtPoints.MaxPoint.X + gapTolerance; j++)
                {
                    var b = segs[j];
                    if (b.ExtPoints.MinPoint.Y > a.ExtPoints.MaxPoint.Y + gapTolerance ||
                        a.ExtPoints.MinPoint.Y > b.ExtPoints.MaxPoint.Y + gapTolerance ||
                        SharesEnd(a.Lineseg, b.Lineseg) || Distance(a.Lineseg, b.Lineseg) > gapTolerance)
                        continue;
                    a.IsIntersecting = b.IsIntersecting = true;
                    pairs.Add(new IntersectionPair(a, b));
                }
            }
            return pairs;
        }

        /// <summary>
        /// Crossing segments are split at their crossing point. Segments that do not cross are
        /// joined by a short edge from each end that lies within the tolerance of the other segment
        /// to its nearest point there, and the other segment is split at that point. New points are
        /// numbered from idx on.
        /// </summary>
        public static void IntroduceIntersectionPointsFromPairs(List<BdryExtentBase> items,
                                                                List<IntersectionPair> pairs,
                                                                Dictionary<int, Point2d> indexPointMap,
                                                                HashSet<(int, int)> pointEdgeGraph,
                                                                int idx,
                                                                Dictionary<Point2d, int> pointToIndexMap,
                                                                Dictionary<int, int> degree,
                                                                double gapTolerance)
        {
            var splits = new Dictionary<BdryExtentSegment, List<Point2d>>();
            void AddSplit(BdryExtentSegment s, Point2d p)
            {
                if (!splits.TryGetValue(s, out var lst)) splits[s] = lst = new List<Point2d>();
                lst.Add(p);
            }
            // A point the map already holds reuses its index, and a new one takes idx and bumps
            // it. Since idx is a value parameter, that numbering only carries on within this call.
            int IndexOf(Point2d p)
            {
                if (!pointToIndexMap.TryGetValue(p, out var i))
                {
                    i = idx++;
                    indexPointMap[i] = p;
                    pointToIndexMap[p] = i;
                    degree[i] = 0;
                }
                return i;
            }
            void AddEdge(int u, int v)
            {
                if (u == v) return;
                pointEdgeGraph.Add(BdryCalculator.Norm(u, v));
                degree[u]++; degree[v]++;
            }

            foreach (var pair in pairs)
            {
                var a = (BdryExtentSegment)pair.A;
                var b = (BdryExtentSegment)pair.B;
                // A crossing pair is split at one point and gets no snap edges. Pairs that do not
                // cross, including parallel or collinear ones, fall through to the tolerance snap.
                if (TryCross(a.Lineseg, b.Lineseg, out var cross))
                {
                    AddSplit(a, cross);
                    AddSplit(b, cross);
                    continue;
                }
                // With tolerance 0.5, a from (0,0) to (10,0) and b from (5,0.2) to (5,5) do not
                // cross. b's start lies 0.2 from (5,0) on a, so a is split there and an edge joins
                // (5,0.2) to (5,0); the other three ends are too far away.
                foreach (var (from, to) in new[] { (a, b), (b, a) })
                {
                    foreach (var end in new[] { from.Lineseg.StartPoint, from.Lineseg.EndPoint })
                    {
                        var near = Closest(to.Lineseg, end);
                        if (near.GetDistanceTo(end) > gapTolerance) continue;
                        AddSplit(to, near);
                        AddEdge(IndexOf(end), IndexOf(near));
                    }
                }
            }

            foreach (var kv in splits)
            {
                var seg = kv.Key.Lineseg;
                int u = pointToIndexMap[seg.StartPoint], v = pointToIndexMap[seg.EndPoint];
                var chain = kv.Value.OrderBy(p => p.GetDistanceTo(seg.StartPoint)).Select(IndexOf)
                                    .Where(i => i != u && i != v).Distinct().ToList();
                if (chain.Count == 0) continue;
                // Split points, ordered by distance from the start with the segment's own ends and
                // repeats dropped, replace the segment's edge and its degree counts. For
                // (0,0)-(10,0) split at 7 and 3, the edges become start-3, 3-7 and 7-end.
                pointEdgeGraph.Remove(BdryCalculator.Norm(u, v));
                degree[u]--; degree[v]--;
                chain.Insert(0, u);
                chain.Add(v);
                for (int i = 0; i + 1 < chain.Count; i++) AddEdge(chain[i], chain[i + 1]);
            }
        }

        private static double Cross(double ax, double ay, double bx, double by) => ax * by - ay * bx;

        private static bool SharesEnd(LineSegment2d a, LineSegment2d b) =>
            a.StartPoint == b.StartPoint || a.StartPoint == b.EndPoint || a.EndPoint == b.StartPoint || a.EndPoint == b.EndPoint;

        private static bool TryCross(LineSegment2d a, LineSegment2d b, out Point2d pt)
        {
            pt = default;
            double rx = a.EndPoint.X - a.StartPoint.X, ry = a.EndPoint.Y - a.StartPoint.Y;
            double sx = b.EndPoint.X - b.StartPoint.X, sy = b.EndPoint.Y - b.StartPoint.Y;
            double d = Cross(rx, ry, sx, sy);
            // Parallel and collinear segments count as not crossing. t runs along a and u along b,
            // both within 0..1 inclusive, so touching at an end counts. For a (0,0)-(2,2) and b
            // (0,2)-(2,0), d is -8, t and u are 0.5 and the point is (1,1).
            if (Math.Abs(d) < 1e-12) return false;
            double qx = b.StartPoint.X - a.StartPoint.X, qy = b.StartPoint.Y - a.StartPoint.Y;
            double t = Cross(qx, qy, sx, sy) / d, u = Cross(qx, qy, rx, ry) / d;
            if (t < 0 || t > 1 || u < 0 || u > 1) return false;
            pt = new Point2d(a.StartPoint.X + t * rx, a.StartPoint.Y + t * ry);
            return true;
        }

        private static Point2d Closest(LineSegment2d s, Point2d p)
        {
            double dx = s.EndPoint.X - s.StartPoint.X, dy = s.EndPoint.Y - s.StartPoint.Y;
            // Projects p onto the segment and clamps it to the ends. For (0,0)-(10,0) and p
            // (12,3), t is 1.2, clamped to 1, giving (10,0); a segment with equal ends would make
            // this 0/0.
            double t = ((p.X - s.StartPoint.X) * dx + (p.Y - s.StartPoint.Y) * dy) / (dx * dx + dy * dy);
            t = Math.Max(0, Math.Min(1, t));
            return new Point2d(s.StartPoint.X + t * dx, s.StartPoint.Y + t * dy);
        }

        /// <summary>
        /// For segments that do not cross, the closest pair of points always includes an end of one
        /// of them, so the four end-to-segment distances give the exact gap.
        /// </summary>
        private static double Distance(LineSegment2d a, LineSegment2d b) =>
            TryCross(a, b, out _) ? 0 : new[]
            {
                Closest(b, a.StartPoint).GetDistanceTo(a.StartPoint), Closest(b, a.EndPoint).GetDistanceTo(a.EndPoint),
                Closest(a, b.StartPoint).GetDistanceTo(b.StartPoint), Closest(a, b.EndPoint).GetDistanceTo(b.EndPoint)
            }.Min();
    }
}
