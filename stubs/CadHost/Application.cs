// Stand-in for the CAD program's application, editor, colour and command types
// (Autodesk.AutoCAD.ApplicationServices, .EditorInput, .Colors, .Runtime): the host example sets
// the active document and the selection; messages are printed. Not the CAD program's code.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentManager DocumentManager { get; } = new DocumentManager();
    }

    public class DocumentManager
    {
        public Document MdiActiveDocument { get; set; }
    }

    public class Document
    {
        public Document(Database database)
        {
            Database = database;
            Editor = new EditorInput.Editor();
        }
        public Database Database { get; }
        public EditorInput.Editor Editor { get; }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The CAD program's PromptStatus also has values such as Cancel and None; this stub has only
    /// these two.
    /// </summary>
    public enum PromptStatus { OK, Error }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private ObjectId[] implied;

        /// <summary>The selection that the next GetSelection hands back, as the user would pick it.</summary>
        public void SetImpliedSelection(ObjectId[] ids) { implied = ids; }

        /// <summary>
        /// No prompt is shown here, unlike the CAD program. The ids given to SetImpliedSelection
        /// come back once and are then forgotten, and having no ids gives Error.
        /// </summary>
        public PromptSelectionResult GetSelection()
        {
            var ids = implied;
            implied = null;
            return ids == null || ids.Length == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public void WriteMessage(string message) { Console.Write(message); }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public class Color
    {
        private Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(red, green, blue);
        public override string ToString() => $"{Red},{Green},{Blue}";
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}
