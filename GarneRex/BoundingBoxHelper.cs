/*
 * Builds axis-aligned 2D bounding boxes for AutoCAD curve entities and turns such a box into a
 * closed rectangular polyline. Lines, 2D segments and circles get their box from endpoints or
 * center and radius, while the other overloads read the entity's 3D GeometricExtents and keep only
 * X and Y. The methods are static and share no state.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace GarneRex
{
    public class BoundingBoxHelper
    {
        /// <summary>
        /// Vertices go min-min, min-max, max-max, max-min and back to min-min; a box from (0,0) to
        /// (2,1) yields (0,0), (0,1), (2,1), (2,0), (0,0).
        /// </summary>
        public static Polyline DrawExtentsBBRect(Extents2d bb)
        {
            var ptMinX_MinY = new Point2d(bb.MinPoint.X, bb.MinPoint.Y);
            var ptMinX_MaxY = new Point2d(bb.MinPoint.X, bb.MaxPoint.Y);
            var ptMaxX_MaxY = new Point2d(bb.MaxPoint.X, bb.MaxPoint.Y);
            var ptMaxX_MinY = new Point2d(bb.MaxPoint.X, bb.MinPoint.Y);
            // The capacity argument matches the five vertices added below.
            var polBB = new Polyline(5);
            // Zero bulge and zero widths keep every side a straight, widthless segment.
            polBB.AddVertexAt(0, ptMinX_MinY, 0, 0, 0);
            polBB.AddVertexAt(1, ptMinX_MaxY, 0, 0, 0);
            polBB.AddVertexAt(2, ptMaxX_MaxY, 0, 0, 0);
            polBB.AddVertexAt(3, ptMaxX_MinY, 0, 0, 0);
            polBB.AddVertexAt(4, ptMinX_MinY, 0, 0, 0);
            // The fifth vertex already repeats the first, so the closing segment that Closed adds
            // has zero length.
            polBB.Closed = true;
            return polBB;
        }

        public static Extents2d ComputeBoundingBox(Line ln)
        {
            // Taking Min and Max per axis makes the box independent of direction: start (5,1) and
            // end (2,4) give (2,1) to (5,4). Z is ignored.
            var minX = Math.Min(ln.StartPoint.X, ln.EndPoint.X);
            var minY = Math.Min(ln.StartPoint.Y, ln.EndPoint.Y);
            var maxX = Math.Max(ln.StartPoint.X, ln.EndPoint.X);
            var maxY = Math.Max(ln.StartPoint.Y, ln.EndPoint.Y);
            return new Extents2d(minX, minY, maxX, maxY);
        }

        public static Extents2d ComputeBoundingBox(LineSegment2d lnSeg)
        {
            var minX = Math.Min(lnSeg.StartPoint.X, lnSeg.EndPoint.X);
            var minY = Math.Min(lnSeg.StartPoint.Y, lnSeg.EndPoint.Y);
            var maxX = Math.Max(lnSeg.StartPoint.X, lnSeg.EndPoint.X);
            var maxY = Math.Max(lnSeg.StartPoint.Y, lnSeg.EndPoint.Y);
            return new Extents2d(minX, minY, maxX, maxY);
        }
        public static Extents2d ComputeBoundingBox(Polyline pl)
        {
            // GeometricExtents is three-dimensional; projecting it drops the Z range.
            var ext3d = pl.GeometricExtents;
            return new Extents2d(ext3d.MinPoint.X, ext3d.MinPoint.Y, ext3d.MaxPoint.X, ext3d.MaxPoint.Y);
        }

        public static Extents2d ComputeBoundingBox(Polyline2d pl2d)
        {
            var ext3d = pl2d.GeometricExtents;
            return new Extents2d(ext3d.MinPoint.X, ext3d.MinPoint.Y, ext3d.MaxPoint.X, ext3d.MaxPoint.Y);
        }

        public static Extents2d ComputeBoundingBox(Circle c)
        {
            var cPt = c.Center;
            double radius = c.Radius;
            var centerX = cPt.X;
            var centerY = cPt.Y;
            // Center (3,3) with radius 2 gives the box (1,1) to (5,5).
            double minX = centerX - radius;
            double minY = centerY - radius;
            double maxX = centerX + radius;
            double maxY = centerY + radius;
            return new Extents2d(minX, minY, maxX, maxY);
        }

        public static Extents2d ComputeBoundingBox(Arc arc)
        {
            // Using GeometricExtents instead of center and radius bounds the arc's actual extents
            // rather than its full circle.
            var ext3d = arc.GeometricExtents;
            return new Extents2d(new Point2d(ext3d.MinPoint.X, ext3d.MinPoint.Y), new Point2d(ext3d.MaxPoint.X, ext3d.MaxPoint.Y));
        }

        public static Extents2d ComputeBoundingBox(Ellipse ellipse)
        {
            var ext3d = ellipse.GeometricExtents;
            return new Extents2d(new Point2d(ext3d.MinPoint.X, ext3d.MinPoint.Y), new Point2d(ext3d.MaxPoint.X, ext3d.MaxPoint.Y));
        }

        public static Extents2d ComputeBoundingBox(Spline spline)
        {
            var ext3d = spline.GeometricExtents;
            return new Extents2d(new Point2d(ext3d.MinPoint.X, ext3d.MinPoint.Y), new Point2d(ext3d.MaxPoint.X, ext3d.MaxPoint.Y));
        }
    }
}
