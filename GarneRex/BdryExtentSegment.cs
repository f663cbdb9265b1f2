using Autodesk.AutoCAD.Geometry;

namespace GarneRex
{
    /// <summary>
    /// One straight piece of a selected entity, the leaf of the extent tree.
    /// </summary>
    public class BdryExtentSegment : BdryExtentBase
    {
        public BdryExtentSegment(LineSegment2d lineseg)
        {
            Lineseg = lineseg;
        }

        public LineSegment2d Lineseg { get; private set; }

        protected override void ComputeBBExtents()
        {
            SetExtentPointsForEnt(BoundingBoxHelper.ComputeBoundingBox(Lineseg));
        }
    }
}
