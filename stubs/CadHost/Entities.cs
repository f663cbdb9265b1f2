// Stand-in for the CAD program's drawing entities (Autodesk.AutoCAD.DatabaseServices): curves that
// evaluate their own geometry by parameter, as the CAD program's curves do, and take their extents
// from it. Not the CAD program's code; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Entity : DBObject
    {
        public Colors.Color Color { get; set; }
        public int ColorIndex { get; set; } = 256;
        public string Layer { get; set; } = "0";
    }

    public abstract class Curve : Entity
    {
        public abstract double StartParam { get; }
        public abstract double EndParam { get; }
        public abstract Point3d GetPointAtParameter(double param);

        /// <summary>Bounds of points sampled along the curve, every whole parameter included.</summary>
        public Extents3d GeometricExtents
        {
            // Bounds come from 721 evenly spaced samples plus each whole parameter, so a curved
            // shape's box can fall slightly inside its true extremes. The CAD program's
            // GeometricExtents enclose the whole curve.
            get
            {
                var pts = new List<Point3d>();
                for (int i = 0; i <= 720; i++)
                    pts.Add(GetPointAtParameter(StartParam + (EndParam - StartParam) * i / 720));
                for (double p = Math.Ceiling(StartParam); p < EndParam; p++)
                    pts.Add(GetPointAtParameter(p));
                return new Extents3d(new Point3d(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                                     new Point3d(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
            }
        }

        protected static Point3d Lerp(Point3d a, Point3d b, double f) =>
            new Point3d(a.X + (b.X - a.X) * f, a.Y + (b.Y - a.Y) * f, a.Z + (b.Z - a.Z) * f);
    }

    public class Line : Curve
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public override double StartParam => 0;
        public override double EndParam => Math.Sqrt(Math.Pow(EndPoint.X - StartPoint.X, 2) +
            Math.Pow(EndPoint.Y - StartPoint.Y, 2) + Math.Pow(EndPoint.Z - StartPoint.Z, 2));
        public override Point3d GetPointAtParameter(double param) =>
            EndParam == 0 ? StartPoint : Lerp(StartPoint, EndPoint, param / EndParam);
    }

    /// <summary>Lightweight polyline: vertex i lies at parameter i; a bulge makes its piece an arc.</summary>
    public class Polyline : Curve
    {
        private readonly List<(Point2d Pt, double Bulge)> vertices;
        public Polyline(int capacity) { vertices = new List<(Point2d, double)>(capacity); }
        public bool Closed { get; set; }
        public double ConstantWidth { get; set; }
        public int NumberOfVertices => vertices.Count;

        /// <summary>
        /// The start and end widths are dropped here, though the CAD program keeps them per vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, (pt, bulge));
        public Point2d GetPoint2dAt(int index) => vertices[index].Pt;
        public double GetBulgeAt(int index) => vertices[index].Bulge;

        public override double StartParam => 0;
        public override double EndParam => Closed ? vertices.Count : vertices.Count - 1;

        public override Point3d GetPointAtParameter(double param)
        {
            int i = Math.Min((int)Math.Floor(param), vertices.Count - 1);
            double f = param - i;
            var p0 = vertices[i].Pt;
            var p1 = vertices[(i + 1) % vertices.Count].Pt;
            double bulge = vertices[i].Bulge;
            if (bulge == 0 || f == 0)
                return new Point3d(p0.X + (p1.X - p0.X) * f, p0.Y + (p1.Y - p0.Y) * f, 0);
            // The arc turns through 4 * atan(bulge); its centre lies off the chord's midpoint.
            double angle = 4 * Math.Atan(bulge);
            double cx = p1.X - p0.X, cy = p1.Y - p0.Y, len = Math.Sqrt(cx * cx + cy * cy);
            double d = len / 2 / Math.Tan(angle / 2);
            double ox = (p0.X + p1.X) / 2 - cy / len * d, oy = (p0.Y + p1.Y) / 2 + cx / len * d;
            double a = angle * f, rx = p0.X - ox, ry = p0.Y - oy;
            return new Point3d(ox + rx * Math.Cos(a) - ry * Math.Sin(a), oy + rx * Math.Sin(a) + ry * Math.Cos(a), 0);
        }
    }

    /// <summary>Old-style 2D polyline of straight pieces; vertex i lies at parameter i.</summary>
    public class Polyline2d : Curve
    {
        private readonly List<Point3d> vertices;
        public Polyline2d(IEnumerable<Point3d> vertices, bool closed)
        {
            this.vertices = vertices.ToList();
            Closed = closed;
        }
        public bool Closed { get; }
        public override double StartParam => 0;
        public override double EndParam => Closed ? vertices.Count : vertices.Count - 1;
        public override Point3d GetPointAtParameter(double param)
        {
            int i = Math.Min((int)Math.Floor(param), vertices.Count - 1);
            return Lerp(vertices[i], vertices[(i + 1) % vertices.Count], param - i);
        }
    }

    public class Circle : Curve
    {
        /// <summary>
        /// The normal is ignored, so every circle lies parallel to the XY plane, unlike the CAD
        /// program, which orients the circle by it.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public override double StartParam => 0;
        public override double EndParam => 2 * Math.PI;
        public override Point3d GetPointAtParameter(double param) =>
            new Point3d(Center.X + Radius * Math.Cos(param), Center.Y + Radius * Math.Sin(param), Center.Z);
    }

    /// <summary>Counter-clockwise arc; its parameter is the angle.</summary>
    public class Arc : Curve
    {
        private readonly double startAngle, endAngle;
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle > startAngle ? endAngle : endAngle + 2 * Math.PI;
        }
        public Point3d Center { get; }
        public double Radius { get; }
        public override double StartParam => startAngle;
        public override double EndParam => endAngle;
        public override Point3d GetPointAtParameter(double param) =>
            new Point3d(Center.X + Radius * Math.Cos(param), Center.Y + Radius * Math.Sin(param), Center.Z);
    }

    /// <summary>Ellipse in the XY plane: centre + major * cos(t) + minor * sin(t).</summary>
    public class Ellipse : Curve
    {
        private readonly Point3d center;
        private readonly Vector3d major, minor;
        private readonly double startParam, endParam;
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio,
                       double startAngle, double endAngle)
        {
            this.center = center;
            major = majorAxis;
            // unitNormal is ignored and the minor axis is the major axis turned a quarter turn in
            // XY and scaled by radiusRatio. The ellipse therefore always lies in the XY plane,
            // whereas the CAD program builds the minor axis from the normal.
            minor = new Vector3d(-majorAxis.Y, majorAxis.X, 0) * radiusRatio;
            startParam = startAngle;
            endParam = endAngle > startAngle ? endAngle : endAngle + 2 * Math.PI;
        }
        public override double StartParam => startParam;
        public override double EndParam => endParam;
        public override Point3d GetPointAtParameter(double param) =>
            center + major * Math.Cos(param) + minor * Math.Sin(param);
    }

    /// <summary>Spline given by its control points, evaluated as one Bezier span over 0..1.</summary>
    public class Spline : Curve
    {
        private readonly Point3d[] controlPoints;
        public Spline(params Point3d[] controlPoints) { this.controlPoints = controlPoints; }
        public override double StartParam => 0;
        public override double EndParam => 1;
        public override Point3d GetPointAtParameter(double param)
        {
            var pts = (Point3d[])controlPoints.Clone();
            for (int n = pts.Length - 1; n > 0; n--)
                for (int i = 0; i < n; i++)
                    pts[i] = Lerp(pts[i], pts[i + 1], param);
            return pts[0];
        }
    }

    public class DBPoint : Entity
    {
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
    }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public double Height { get; set; }
        public string TextString { get; set; }
    }
}
