// Stand-in for the CAD program's drawing database (Autodesk.AutoCAD.DatabaseServices): an in-memory
// database with model space, block and layer tables, and transactions that hand out the objects and
// undo what they added unless committed. Not the CAD program's code; no file format.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId
    {
        internal ObjectId(DBObject target) { Target = target; }
        internal DBObject Target { get; }
        public bool IsNull => Target == null;
        public override string ToString() => IsNull ? "(null)" : Target.GetType().Name;
    }

    public struct Extents2d
    {
        public Extents2d(double minX, double minY, double maxX, double maxY)
            : this(new Point2d(minX, minY), new Point2d(maxX, maxY)) { }
        public Extents2d(Point2d min, Point2d max) { MinPoint = min; MaxPoint = max; }
        public Point2d MinPoint { get; }
        public Point2d MaxPoint { get; }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    public class DBObject
    {
        // Set by the container that holds the object, so an aborted transaction can take it out again.
        internal Action RemoveFromOwner;
        public ObjectId ObjectId => new ObjectId(this);
        public Database Database { get; internal set; }
        public bool IsWriteEnabled { get; internal set; }
        public void UpgradeOpen() { IsWriteEnabled = true; }
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord { }

    public class SymbolTable : DBObject
    {
        private readonly Dictionary<string, SymbolTableRecord> records =
            new Dictionary<string, SymbolTableRecord>(StringComparer.OrdinalIgnoreCase);
        public bool Has(string name) => records.ContainsKey(name);
        public ObjectId this[string name] => records[name].ObjectId;

        public ObjectId Add(SymbolTableRecord record)
        {
            if (!IsWriteEnabled) throw new InvalidOperationException("The table is not open for write.");
            records.Add(record.Name, record);
            record.Database = Database;
            record.RemoveFromOwner = () => records.Remove(record.Name);
            return record.ObjectId;
        }
    }

    public class BlockTable : SymbolTable { }

    public class LayerTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        private readonly List<Entity> entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            if (!IsWriteEnabled) throw new InvalidOperationException("The block is not open for write.");
            entities.Add(entity);
            entity.Database = Database;
            entity.RemoveFromOwner = () => entities.Remove(entity);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            foreach (var e in entities.ToArray()) yield return e.ObjectId;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Database
    {
        public Database()
        {
            var blocks = new BlockTable { Database = this, IsWriteEnabled = true };
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blocks.IsWriteEnabled = false;
            var layers = new LayerTable { Database = this, IsWriteEnabled = true };
            layers.Add(new LayerTableRecord { Name = "0" });
            layers.IsWriteEnabled = false;
            BlockTableId = blocks.ObjectId;
            LayerTableId = layers.ObjectId;
            TransactionManager = new TransactionManager();
        }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public TransactionManager TransactionManager { get; }
    }

    public class TransactionManager
    {
        /// <summary>
        /// Each call returns a separate transaction, so this stub keeps no nesting or top
        /// transaction, unlike the CAD program's transaction manager.
        /// </summary>
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        private readonly List<DBObject> opened = new List<DBObject>();
        private readonly List<DBObject> added = new List<DBObject>();
        private bool committed;

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            var obj = id.Target ?? throw new ArgumentException("Null object id.");
            obj.IsWriteEnabled = mode == OpenMode.ForWrite;
            opened.Add(obj);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) added.Add(obj);
        }

        public void Commit() { committed = true; }

        /// <summary>Closes every object it handed out; without Commit, takes out what was added.</summary>
        public void Dispose()
        {
            // In the CAD program, disposing an uncommitted transaction undoes every change made
            // through it. This stub only takes out objects passed to AddNewlyCreatedDBObject, so
            // edits to opened objects stay.
            if (!committed)
                foreach (var obj in added) obj.RemoveFromOwner?.Invoke();
            foreach (var obj in opened) obj.IsWriteEnabled = false;
            opened.Clear();
            added.Clear();
        }
    }
}
