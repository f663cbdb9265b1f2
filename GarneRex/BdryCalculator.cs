/*
 * Turns a set of segment-based entities into boundary outlines and draws them as polylines in
 * model space. Calculate runs the steps in a fixed order: extents are computed over the entity
 * tree, segment endpoints are merged into numbered vertices and undirected edges, a gap tolerance
 * is chosen and passed with them to IntersectionService, neighbour lists are built and handed to
 * BoundaryHelper.RemoveOpenEnds, vertices are bucketed into a square grid, and
 * BoundaryHelper.GetAllPossibleBoundaries produces the point lists that are drawn and returned.
 * The vertex maps, edge set and degree table are created per call and shared by reference between
 * these steps.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using EGBase;
using KdTree;
using KdTree.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace GarneRex
{

internal class BdryCalculator
{
    #region Public Methods

    public BdryCalculator() { }

    /// <summary>
    /// Returns each traced boundary as a list of 2D points and draws each one into model space, so
    /// the transaction must allow writes.
    /// </summary>
    public List<List<Point2d>> Calculate(Database db, Transaction tr, List<BdryExtentEntity> cadEntities)
    {
        BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
        // Model space is opened for write because each returned outline is appended to it at the
        // end of this method.
        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        Dictionary<int, Point2d> indexPointMap = new Dictionary<int, Point2d>();
        // Lookups use Point2DEqualityComparer built with 1e-6, so endpoints it treats as equal
        // share one index; indexPointMap is the reverse direction, index to point.
        Dictionary<Point2d, int> pointToIndexMap = new Dictionary<Point2d, int>(new Point2DEqualityComparer(1e-6));
        // Each edge is stored once as (smaller index, larger index), so a segment drawn in either
        // direction gives the same key.
        HashSet<(int, int)> pointEdgeGraph = new HashSet<(int, int)>();
        string logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp_log.txt");
        // Step timings go to temp_log.txt in the temp folder; the stopwatch is disposed when the
        // method returns from inside this block.
        using (var sw = new AppStopwatch("App Execution", logPath))
        {
            var rootExtent = new BdryExtentBase();
            rootExtent.ChildExtents.AddRange(cadEntities);

            // Runs ComputeBBExtents on every node below the root; the root itself gets no extents.
            rootExtent.CreateTree();
            sw.LogStep("completed PerformRTree");

            // These are the same objects as cadEntities, returned as the root's own child list.
            List<BdryExtentBase> entities =
                rootExtent.GetImmediateChildrenEntities();

            PerformPointsMapping(indexPointMap, pointToIndexMap, pointEdgeGraph, entities);

            sw.LogStep("points map completed");

            // get the neighbours list
            var neighbouringIndices = BoundaryHelper.GetNeighboursList(pointEdgeGraph.Where(x => x.Item1 != x.Item2).ToHashSet());

            // The neighbour lists built just above skip pairs with both indices equal, which arise
            // when a segment's start and end resolve to the same vertex; RemoveOpenEnds then
            // receives those lists together with vertex positions.
            BoundaryHelper.RemoveOpenEnds(neighbouringIndices, indexPointMap);


            // Side length of a grid cell in drawing units; the same value goes to
            // GetAllPossibleBoundaries with the grid, so the two must stay in step.
            double cellDim = 25.0;
            Dictionary<(int, int), List<int>> spatialGrid
                = GetSpatialGridOfPoints(indexPointMap, cellDim);

            var outlines = BoundaryHelper.GetAllPossibleBoundaries(indexPointMap, neighbouringIndices, spatialGrid, cellDim, pointToIndexMap, pointEdgeGraph);

            foreach (var outline in outlines)
            {
                // One polyline is drawn per outline, in the order the boundary search returned
                // them.
                DrawOuterPolyline(outline, btr, tr);
            }
            return outlines;
        }
    }
    /// <summary>
    /// Diagnostic drawing: traces one loop and draws it, draws every immediate child segment of
    /// items as a red line, and labels each traced vertex with its 1-based position in the trace.
    /// </summary>
    private void VisualDebugger(Transaction tr, BlockTableRecord btr, Dictionary<int, Point2d> indexPointMap, Dictionary<Point2d, int> pointToIndexMap, AppStopwatch sw, List<BdryExtentBase> items, HashSet<(int, int)> correctedPEG, Dictionary<int, HashSet<int>> neighbouringIndices, List<int> lst, Dictionary<int, Point2d> ipm)
    {
        // The trace starts at the vertex with the lowest X, ties broken by lowest Y, among
        // vertices with at least two neighbours; if none qualify, FirstOrDefault yields index 0.
        List<Point2d> pl
        = BoundaryHelper.TraceBoundary(
            indexPointMap.Where(
                kv => neighbouringIndices.TryGetValue(kv.Key, out var adj) && adj.Count >= 2
                   )
              .OrderBy(kv => kv.Value.X)
              .ThenBy(kv => kv.Value.Y)
              .Select(kv => kv.Key)
              .FirstOrDefault(),
            indexPointMap,
            neighbouringIndices,
              pointToIndexMap, correctedPEG
            ).Select(i => indexPointMap[i])
             .ToList();
        sw.LogStep("Loop Traced");

        DrawOuterPolyline(pl, btr, tr);

        List<LineSegment2d> lineSegs = new List<LineSegment2d>();
        foreach (BdryExtentBase p in items)

        {

            foreach (BdryExtentSegment ls in p.ChildExtents.OfType<BdryExtentSegment>())
            {
                lineSegs.Add(ls.Lineseg);
            }
        }
        foreach (LineSegment2d ls in lineSegs)
        {
            var lnSt = new Point3d(ls.StartPoint.X, ls.StartPoint.Y, 0);
            var lnEnd = new Point3d(ls.EndPoint.X, ls.EndPoint.Y, 0);
            Line l = new Line(lnSt, lnEnd);
            l.ColorIndex = 1;
            btr.AppendEntity(l);
            tr.AddNewlyCreatedDBObject(l, true);
        }
        List<Point2d> pts = new List<Point2d>();
        foreach (Point2d pt in pts)
        {
            DBPoint p = new DBPoint(new Point3d(pt.X, pt.Y, 0));
            p.ColorIndex = 2;
            if (pt == indexPointMap[227954])
            {
                p.ColorIndex = 3;
            }
            btr.AppendEntity(p);
            tr.AddNewlyCreatedDBObject(p, true);
        }
        int cnt = 1;
        foreach (Point2d pt in pl)
        {
            var pt3 = new Point3d(pt.X, pt.Y, 0);
            // Labels are 0.001 units tall, so they are legible only when zoomed in close to the
            // vertex.
            DBText t = new DBText() { Position = pt3, Height = 0.001, TextString = cnt.ToString() };
            t.ColorIndex = 3;
            btr.AppendEntity(t);
            tr.AddNewlyCreatedDBObject(t, true);
            cnt++;
        }
    }
    /// <summary>
    /// Numbers each distinct segment endpoint from 0 upward in first-seen order, records each
    /// segment as an undirected edge, counts how many segments touch each vertex, then picks a gap
    /// tolerance and hands all of it to IntersectionService along with the next free index.
    /// </summary>
    private void PerformPointsMapping(Dictionary<int, Point2d> indexPointMap,
                                                                        Dictionary<Point2d, int> pointToIndexMap,
                                                                        HashSet<(int, int)> pointEdgeGraph,
                                                                        List<BdryExtentBase> items)
    {
        Dictionary<int, int> degree = new Dictionary<int, int>();
        int idx = 0;

        foreach (var item in items)
        {
            foreach (BdryExtentBase f in item.ChildExtents)
            {
                // Each child of an item must be a BdryExtentSegment; any other type makes the cast
                // yield null and the Lineseg access throw. Only immediate children of each item
                // are read.
                var seg = (f as BdryExtentSegment).Lineseg;
                var start = seg.StartPoint;
                var end = seg.EndPoint;

                // A point the comparer matches to an earlier one reuses that index, so touching
                // segments share a vertex.
                if (!pointToIndexMap.TryGetValue(start, out var u))
                {
                    u = idx;
                    indexPointMap[idx] = start;
                    pointToIndexMap[start] = idx;
                    idx++;
                }

                if (!pointToIndexMap.TryGetValue(end, out var v))
                {
                    v = idx;
                    indexPointMap[idx] = end;
                    pointToIndexMap[end] = idx;
                    idx++;
                }

                // Example: segments (0,0)-(1,0) then (1,0)-(1,1) give indices 0, 1, 2, edges (0,1)
                // and (1,2), and degrees 0:1, 1:2, 2:1.
                var key = u < v ? (u, v) : (v, u);
                pointEdgeGraph.Add(key);
                if (!degree.ContainsKey(u))
                {
                    degree[u] = 0;
                }
                if (!degree.ContainsKey(v))
                {
                    degree[v] = 0;
                }
                // Degree counts segments, not distinct edges, so a segment repeated with the same
                // endpoints raises degree even though the edge set keeps one key.
                degree[u]++; degree[v]++;
            }
        }

        double gapTolerance = EGBase.GeneralSettings.DefaultGapTolerance;
        // Auto mode derives the tolerance from vertex spacing: each vertex's distance to its
        // nearest other vertex is collected, and the 55th percentile of those distances is used.
        if (EGBase.GeneralSettings.Instance.IsAutoTolerance)
        {
            var points = indexPointMap.Values;
            var tree = new KdTree.KdTree<double, Point2d>(2, new DoubleMath());
            foreach (var point in points)
            {
                tree.Add(new double[] { point.X, point.Y }, point);
            }
            var distances = new List<double>(points.Count);

            // For each node, search k = 2 nearest neighbours (nearest + self)
            foreach (var pt in points)
            {
                // Two neighbours are requested because the query point is itself in the tree and
                // comes back as one of them.
                var nbrs = tree.GetNearestNeighbours(new double[] { pt.X, pt.Y }, 2);

                // If no other vertex is returned, as when only one vertex exists, best stays at
                // double.MaxValue and its square root enters the list.
                double best = double.MaxValue;
                foreach (var node in nbrs)
                {
                    if (node.Value != pt)            // skip self‑match
                    {
                        double d2 = SquaredDistance(pt, node.Value);
                        if (d2 < best) best = d2;
                    }
                }

                distances.Add(Math.Sqrt(best));        // convert squared distance
            }

            // With no vertices at all the list is empty and GetPercentile throws.
            gapTolerance = GetPercentile(distances, 55);

        }
        else
        {
            gapTolerance = EGBase.GeneralSettings.Instance.GapTolerance;
        }
        // Pairs are found on the original items, then used to add vertices and edges to the shared
        // maps, numbering from idx onward.
        var intersectionPairs = IntersectionService.CollectIntersectingPairs(items, gapTolerance);
        IntersectionService.IntroduceIntersectionPointsFromPairs(items,
                                                                intersectionPairs,
                                                                                indexPointMap,
                                                                                pointEdgeGraph,
                                                                                idx,
                                                                                pointToIndexMap,
                                                                                degree,
                                                                                gapTolerance);
    }

    /// <summary>
    /// Squared Euclidean distance; comparing squares avoids a square root per neighbour, and the
    /// root is taken once per vertex after the best is found.
    /// </summary>
    private static double SquaredDistance(Point2d p1, Point2d p2)

    {

        double dx = p1.X - p2.X;

        double dy = p1.Y - p2.Y;

        return dx * dx + dy * dy;

    }
    /// <summary>
    /// Linear-interpolation percentile; data is sorted in place. For n = 5 and percentile 55:
    /// position = 0.55 × 4 = 2.2, lower 2, upper 3, weight 0.2, result data[2] + 0.2 × (data[3] −
    /// data[2]). A whole-number position makes both indices equal and returns that element.
    /// </summary>
    private static double GetPercentile(List<double> data, double percentile)
    {
        data.Sort();
        int n = data.Count;
        if (n == 0) throw new InvalidOperationException("Empty data list");

        double position = (percentile / 100.0) * (n - 1);
        int lowerIndex = (int)Math.Floor(position);
        int upperIndex = (int)Math.Ceiling(position);

        // Reached only when percentile is above 100, which pushes the position past the last
        // index.
        if (upperIndex >= n)
            return data[n - 1];

        double weight = position - lowerIndex;
        return data[lowerIndex] + weight * (data[upperIndex] - data[lowerIndex]);
    }
    /// <summary>
    /// Adds one entity's segments to the vertex maps, edge set and degree table by the same rules
    /// as the loop in PerformPointsMapping, starting at idx and returning the next unused index so
    /// later calls continue numbering without reuse.
    /// </summary>
    private int AddIsolatedEntPoints(Dictionary<int, Point2d> indexPointMap,
                                                                        Dictionary<Point2d, int> pointToIndexMap,
                                                                        HashSet<(int, int)> pointEdgeGraph,
                                                                        int idx,
                                                                        BdryExtentEntity item,
                                                                        Dictionary<int, int> degree)
    {

        foreach (BdryExtentBase f in item.ChildExtents)
        {

            var seg = (f as BdryExtentSegment).Lineseg;
            var start = seg.StartPoint;
            var end = seg.EndPoint;

            if (!pointToIndexMap.TryGetValue(start, out var u))

            {
                u = idx;
                indexPointMap[idx] = start;
                pointToIndexMap[start] = idx;
                idx++;
            }

            if (!pointToIndexMap.TryGetValue(end, out var v))

            {
                v = idx;
                indexPointMap[idx] = end;
                pointToIndexMap[end] = idx;
                idx++;
            }

            var key = u < v ? (u, v) : (v, u);
            pointEdgeGraph.Add(key);
            if (!degree.ContainsKey(u))
            {
                degree[u] = 0;
            }
            if (!degree.ContainsKey(v))
            {
                degree[v] = 0;
            }
            degree[u]++; degree[v]++;
        }
        return idx;
    }
    /// <summary>
    /// Writes one point into both lookup directions under the given index; an existing entry under
    /// the same key is overwritten.
    /// </summary>
    private void AddPointMapping(Point2d pt, int idx,
                                                       Dictionary<int, Point2d> coordIndex,
                                                       Dictionary<Point2d, int> pointToIndex)
    {
        coordIndex[idx] = pt;
        pointToIndex[pt] = idx;
    }
    /// <summary>
    /// Same steps as AddIsolatedEntPoints for a single entity; the return value is the next free
    /// index.
    /// </summary>
    private int AddEntityPoints(Dictionary<int, Point2d> indexPointMap,
                                                                Dictionary<Point2d, int> pointToIndexMap,
                                                                HashSet<(int, int)> pointEdgeGraph,
                                                                int idx,
                                                                BdryExtentEntity entity,
                                                                Dictionary<int, int> degree)
    {

        foreach (BdryExtentBase f in entity.ChildExtents)
        {

            var seg = (f as BdryExtentSegment).Lineseg;
            var start = seg.StartPoint;
            var end = seg.EndPoint;

            if (!pointToIndexMap.TryGetValue(start, out var u))

            {
                u = idx;
                indexPointMap[idx] = start;
                pointToIndexMap[start] = idx;
                idx++;
            }

            if (!pointToIndexMap.TryGetValue(end, out var v))

            {
                v = idx;
                indexPointMap[idx] = end;
                pointToIndexMap[end] = idx;
                idx++;
            }

            var key = u < v ? (u, v) : (v, u);
            pointEdgeGraph.Add(key);
            if (!degree.ContainsKey(u))
            {
                degree[u] = 0;
            }
            if (!degree.ContainsKey(v))
            {
                degree[v] = 0;
            }
            degree[u]++; degree[v]++;
        }
        return idx;
    }
    /// <summary>
    /// Buckets vertex indices into square cells of side cellDim keyed by (floor(x / cellDim),
    /// floor(y / cellDim)); only cells holding at least one vertex get entries.
    /// </summary>
    private Dictionary<(int, int), List<int>> GetSpatialGridOfPoints(Dictionary<int, Point2d> indexPointMap, double cellDim)
    {
        Dictionary<(int, int), List<int>> squareMap = new Dictionary<(int, int), List<int>>();
        foreach (var kvp in indexPointMap)

        {
            int id = kvp.Key;
            Point2d p = kvp.Value;

            // Floor rather than a cast, so negatives go to the lower cell: with cellDim 25, point
            // (30, -5) lands in (1, -1), where a truncating cast would give (1, 0).
            int cx = (int)Math.Floor(p.X / cellDim);
            int cy = (int)Math.Floor(p.Y / cellDim);
            var cell = (cx, cy);

            if (!squareMap.TryGetValue(cell, out var lst))
            {
                lst = new List<int>();
                squareMap[cell] = lst;
            }
            lst.Add(id);
        }
        return squareMap;
    }

    /// <summary>
    /// Orders a pair the same way edge keys are built, smaller index first, so the result matches
    /// keys in pointEdgeGraph.
    /// </summary>
    public static (int, int) Norm(int i, int j) => (Math.Min(i, j), Math.Max(i, j));

    /// <summary>
    /// Draws one lightweight polyline through plPts in list order on the configured layer, with
    /// color and constant width taken from GeneralSettings.
    /// </summary>
    private void DrawOuterPolyline(List<Point2d> plPts, BlockTableRecord btr, Transaction tr)
    {
        var setting = EGBase.GeneralSettings.Instance;
        var layerName = setting.LayerName;
        var db = btr.Database;
        var layerTable =
      tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

        // Create layer if missing
        if (!layerTable.Has(layerName))
        {
            // The table was opened for read, so it must be upgraded before a record can be added.
            layerTable.UpgradeOpen();
            var newLayer = new LayerTableRecord { Name = layerName };
            layerTable.Add(newLayer);
            tr.AddNewlyCreatedDBObject(newLayer, true);
        }

        var poly = new Polyline(plPts.Count);

        for (int i = 0; i < plPts.Count; i++)

        {
            // Zero bulge makes every span straight; the per-vertex widths of 0 are superseded by
            // ConstantWidth below.
            poly.AddVertexAt(i, plPts[i], 0, 0, 0);
        }

        var clr = setting.PolyColor;
        // The setting's color is copied channel by channel into an AutoCAD true color; any alpha
        // it carries is not used.
        poly.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(clr.R, clr.G, clr.B);

        poly.ConstantWidth = setting.PolyWidth;
        // Assigning by name works because the block above guarantees the layer exists.
        poly.Layer = layerName;
        btr.AppendEntity(poly);
        tr.AddNewlyCreatedDBObject(poly, true);
    }

    #endregion Private Method

}
}
