using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using GarneRex;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarneRex.Tests
{
    public class BoundaryTests
    {
        // Builds the point graph as BdryCalculator's point mapping does (which reads the WPF-typed
        // shared settings, missing under Mono) and traces it with the given gap tolerance.
        private static List<List<Point2d>> Trace(double gapTolerance, params Curve[] curves)
        {
            var root = new BdryExtentBase();
            root.ChildExtents.AddRange(curves.Select(c => new BdryExtentEntity(c)));
            root.CreateTree();
            var items = root.GetImmediateChildrenEntities();
            var indexPointMap = new Dictionary<int, Point2d>();
            var pointToIndexMap = new Dictionary<Point2d, int>(new Point2DEqualityComparer(1e-6));
            var edges = new HashSet<(int, int)>();
            var degree = new Dictionary<int, int>();
            int Index(Point2d p)
            {
                if (!pointToIndexMap.TryGetValue(p, out var i))
                {
                    i = indexPointMap.Count;
                    indexPointMap[i] = p;
                    pointToIndexMap[p] = i;
                    degree[i] = 0;
                }
                degree[i]++;
                return i;
            }
            foreach (BdryExtentSegment seg in items.SelectMany(i => i.ChildExtents))
            {
                int u = Index(seg.Lineseg.StartPoint), v = Index(seg.Lineseg.EndPoint);
                edges.Add(u < v ? (u, v) : (v, u));
            }
            var pairs = IntersectionService.CollectIntersectingPairs(items, gapTolerance);
            IntersectionService.IntroduceIntersectionPointsFromPairs(items, pairs, indexPointMap, edges,
                indexPointMap.Count, pointToIndexMap, degree, gapTolerance);
            var neighbours = BoundaryHelper.GetNeighboursList(edges.Where(e => e.Item1 != e.Item2).ToHashSet());
            BoundaryHelper.RemoveOpenEnds(neighbours, indexPointMap);
            return BoundaryHelper.GetAllPossibleBoundaries(indexPointMap, neighbours,
                new Dictionary<(int, int), List<int>>(), 25.0, pointToIndexMap, edges);
        }

        private static Line Line(double x1, double y1, double x2, double y2) =>
            new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));

        private static Polyline Rectangle(double x1, double y1, double x2, double y2)
        {
            var pl = new Polyline(4) { Closed = true };
            pl.AddVertexAt(0, new Point2d(x1, y1), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(x2, y1), 0, 0, 0);
            pl.AddVertexAt(2, new Point2d(x2, y2), 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(x1, y2), 0, 0, 0);
            return pl;
        }

        private static string Text(IEnumerable<Point2d> pts) =>
            string.Join(" ", pts.Select(p => $"{System.Math.Round(p.X, 6)},{System.Math.Round(p.Y, 6)}"));

        [Fact]
        public void SquareWithDanglingLine_GivesOneClosedOutlineWithoutTheDangle()
        {
            var outlines = Trace(0.1, Line(0, 0, 10, 0), Line(10, 0, 10, 10), Line(10, 10, 0, 10),
                                 Line(0, 10, 0, 0), Line(0, 0, -5, -5), Line(-5, -5, -8, -5));

            Assert.Equal("0,0 10,0 10,10 0,10 0,0", Text(Assert.Single(outlines)));
        }

        [Fact]
        public void OverlappingRectangles_GiveTheUnionThroughTheIntersectionPoints()
        {
            var outlines = Trace(0.1, Rectangle(0, 0, 10, 10), Rectangle(5, 5, 15, 15));

            Assert.Equal("0,0 10,0 10,5 15,5 15,15 5,15 5,10 0,10 0,0", Text(Assert.Single(outlines)));
        }

        [Fact]
        public void EndShortOfASegment_IsJoinedWithinTheToleranceOnly()
        {
            Curve[] work = { Line(-2, 0, 10, 0), Line(10, 0, 10, 10), Line(10, 10, 0, 10), Line(0, 10, 0, 0.05) };

            Assert.Equal("0,0 10,0 10,10 0,10 0,0.05 0,0", Text(Assert.Single(Trace(0.1, work))));
            Assert.Empty(Trace(0.01, work));
        }

        [Fact]
        public void SeparateGroups_EachGiveAnOutline_AndCurvesAreTracedAlongTheirChords()
        {
            var circle = new Circle(new Point3d(50, 0, 0), Vector3d.ZAxis, 5);

            var outlines = Trace(0.1, Rectangle(0, 0, 10, 10), circle);

            Assert.Equal(2, outlines.Count);
            var round = outlines.Single(o => o[0].X > 20);
            Assert.Equal(33, round.Count);
            Assert.Equal(round[0], round[32]);
            Assert.All(round, p => Assert.Equal(5, p.GetDistanceTo(new Point2d(50, 0)), 6));
        }
    }
}
