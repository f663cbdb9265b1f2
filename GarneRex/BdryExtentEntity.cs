/*
 * Turns a selected curve into a chain of 2D sample points and drops Z. Each step between two
 * unequal points becomes a BdryExtentSegment child whose Parent is this entity, while the entity's
 * own box comes from its full curve through BoundingBoxHelper.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

namespace GarneRex
{
    /// <summary>
    /// One selected entity. Its children are its straight pieces in drawing order: one per line or
    /// straight polyline segment, and ChordsPerCurve chords for each curved piece.
    /// </summary>
    public class BdryExtentEntity : BdryExtentBase
    {
        private const int ChordsPerCurve = 32;

        public BdryExtentEntity(Curve entity)
        {
            Entity = entity;
            var pts = new List<Point2d>();
            // Polyline vertices sit at whole parameters; only bulged polyline pieces are curved.
            bool straight = entity is Line || entity is Polyline2d || entity is Polyline;
            double from = entity.StartParam, span = entity.EndParam - from;
            // Polylines get one piece per vertex step, for example four for a closed four-vertex
            // polyline, whose span is 4; every other type is a single piece.
            int pieces = straight && !(entity is Line) ? (int)Math.Round(span) : 1;
            for (int i = 0; i < pieces; i++)
            {
                // A Polyline piece with a nonzero bulge, and every circle, arc, ellipse or spline,
                // is sampled in ChordsPerCurve steps; an arc from 0 to π takes points at 0, π/32,
                // …, 31π/32.
                int steps = straight && !(entity is Polyline pl && pl.GetBulgeAt(i) != 0) ? 1 : ChordsPerCurve;
                for (int s = 0; s < steps; s++)
                    pts.Add(To2d(entity.GetPointAtParameter(from + span * (i + (double)s / steps) / pieces)));
            }
            // The end point is added once after the loops, so a closed curve returns to its start
            // and gets its closing segment.
            pts.Add(To2d(entity.GetPointAtParameter(entity.EndParam)));

            for (int i = 0; i + 1 < pts.Count; i++)
            {
                if (pts[i] != pts[i + 1])
                    ChildExtents.Add(new BdryExtentSegment(new LineSegment2d(pts[i], pts[i + 1])) { Parent = this });
            }
        }

        public Curve Entity { get; private set; }

        protected override void ComputeBBExtents()
        {
            switch (Entity)
            {
                case Line ln: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(ln)); break;
                case Polyline pl: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(pl)); break;
                case Polyline2d pl2d: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(pl2d)); break;
                case Circle c: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(c)); break;
                case Arc arc: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(arc)); break;
                case Ellipse el: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(el)); break;
                case Spline sp: SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(sp)); break;
            }
        }

        private static Point2d To2d(Point3d pt) => new Point2d(pt.X, pt.Y);
    }
}
