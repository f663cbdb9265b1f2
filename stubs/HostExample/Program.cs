/*
 * Host example, not part of the plug-in: does what the CAD program would do and no more. It draws
 * a square of Lines, a Polyline crossing it and a dangling Line into model space, selects them,
 * calls the plug-in's command (EGBDRY unless another name is given) through its [CommandMethod]
 * attribute, and prints what was added to model space.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Linq;
using System.Reflection;

namespace HostExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "EGBDRY";
            var db = new Database();
            var doc = new Document(db);
            Application.DocumentManager.MdiActiveDocument = doc;

            var crossing = new Polyline(4);
            crossing.AddVertexAt(0, new Point2d(5, 5), 0, 0, 0);
            crossing.AddVertexAt(1, new Point2d(15, 5), 0, 0, 0);
            crossing.AddVertexAt(2, new Point2d(15, 15), 0, 0, 0);
            crossing.AddVertexAt(3, new Point2d(5, 15), 0, 0, 0);
            Entity[] drawing =
            {
                Line(0, 0, 10, 0), Line(10, 0, 10, 10), Line(10, 10, 0, 10), Line(0, 10, 0, 0),
                crossing, Line(0, 0, -5, -5)
            };
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = ModelSpace(db, tr, OpenMode.ForWrite);
                foreach (var ent in drawing)
                {
                    ms.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                }
                tr.Commit();
            }
            doc.Editor.SetImpliedSelection(drawing.Select(e => e.ObjectId).ToArray());

            var method = typeof(GarneRex.BdryCommands).Assembly.GetTypes().SelectMany(t => t.GetMethods())
                .FirstOrDefault(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == command);
            if (method == null)
            {
                Console.WriteLine($"Unknown command: {command}");
                return 1;
            }
            Console.WriteLine($"Command: {command}");
            method.Invoke(Activator.CreateInstance(method.DeclaringType), null);

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var added = ModelSpace(db, tr, OpenMode.ForRead).Select(id => tr.GetObject(id, OpenMode.ForRead)).Skip(drawing.Length).ToList();
                Console.WriteLine($"Added to model space: {added.Count}");
                foreach (var obj in added.OfType<Polyline>())
                {
                    Console.WriteLine($"  Polyline on layer {obj.Layer}: " +
                        string.Join(" ", Enumerable.Range(0, obj.NumberOfVertices).Select(obj.GetPoint2dAt)));
                }
            }
            return 0;
        }

        private static Line Line(double x1, double y1, double x2, double y2) =>
            new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));

        private static BlockTableRecord ModelSpace(Database db, Transaction tr, OpenMode mode)
        {
            var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            return (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], mode);
        }
    }
}
