using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

namespace GarneRex
{
    /// <summary>
    /// Points count as equal when they round to the same tolerance-sized grid cell, so equality and
    /// the hash always agree. Two points closer than the tolerance can still fall either side of a
    /// cell edge.
    /// </summary>
    public class Point2DEqualityComparer : IEqualityComparer<Point2d>
    {
        private readonly double tolerance;

        public Point2DEqualityComparer(double tolerance)
        {
            this.tolerance = tolerance;
        }

        public bool Equals(Point2d a, Point2d b) => Cell(a) == Cell(b);

        public int GetHashCode(Point2d p) => Cell(p).GetHashCode();

        private (double, double) Cell(Point2d p) => (Math.Round(p.X / tolerance), Math.Round(p.Y / tolerance));
    }
}
