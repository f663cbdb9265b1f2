/*
 * Tree node for boundary input, holding child nodes, a 2D extents box, a parent link and an
 * intersection flag. CreateTree walks every descendant depth-first and has each compute its own
 * extents through the virtual ComputeBBExtents, which subclasses fill in via
 * SetExtentPointsForEnt; the base versions do nothing and return no points.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace GarneRex
{
    public class BdryExtentBase
    {
        public BdryExtentBase()
        {
            this.ChildExtents = new List<BdryExtentBase>();
            this.IsIntersecting = false;

        }
        public Extents2d ExtPoints { get; private set; }

        public List<BdryExtentBase> ChildExtents { get; private set; }

        public bool IsIntersecting { get; set; }

        public BdryExtentBase Parent { get; set; }

        public List<BdryExtentBase> GetImmediateChildrenEntities()
        {
            return ChildExtents;
        }

        public IEnumerable<BdryExtentBase> GetAllChildrenEntities()
        {
            // Lazy depth-first walk over all descendants, excluding this node; the last immediate
            // child is popped first.
            var stack = new Stack<BdryExtentBase>(GetImmediateChildrenEntities());

            while (stack.Count > 0)
            {
                var current = stack.Pop();
                yield return current;
                foreach (var child in current.GetImmediateChildrenEntities())
                {
                    stack.Push(child);
                }
            }
        }
        protected void SetExtentPointsForEnt(Extents2d extPoints)
        {
            this.ExtPoints = extPoints;
        }
        public void CreateTree()
        {
            foreach (var entity in this.ChildExtents)
            {
                ExtractExtentPointsFromEntity(entity);
            }
        }
        protected virtual void ComputeBBExtents()
        {

        }

        public virtual List<Point2d> GetPoints()
        {
            return new List<Point2d>();
        }
        private void ExtractExtentPointsFromEntity(BdryExtentBase bExt)
        {
            // A node computes its extents before any of its children do.
            bExt.ComputeBBExtents();
            foreach(var child in bExt.ChildExtents)
            {
                ExtractExtentPointsFromEntity(child);
            }
        }
    }
}
