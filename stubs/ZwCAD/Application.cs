// Stand-in for the ZwCAD .NET API (not ZwCAD's code): documents, editor and runtime attributes, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public static class Application
    {
        static readonly Dictionary<string, object> vars = new Dictionary<string, object> { ["BACKGROUNDPLOT"] = (short)2 };
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object GetSystemVariable(string name) => vars.TryGetValue(name, out var v) ? v : null;
        public static void SetSystemVariable(string name, object value) => vars[name] = value is int i ? (short)i : value;
    }

    /// <summary>Open documents; the active one is the one opened last.</summary>
    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> docs = new List<Document>();
        public Document MdiActiveDocument => docs.Count == 0 ? null : docs[docs.Count - 1];
        public bool IsApplicationContext => false;
        public Document Open(string fileName) => Open(fileName, false);
        public Document Open(string fileName, bool forReadOnly)
        {
            var d = new Document(fileName, forReadOnly, Database.Read(fileName));
            docs.Add(d);
            return d;
        }
        internal void Remove(Document d) => docs.Remove(d);
        public IEnumerator GetEnumerator() => docs.ToList().GetEnumerator();
    }

    public class Document
    {
        internal Document(string name, bool readOnly, Database db) { Name = name; IsReadOnly = readOnly; Database = db; Editor = new Editor(db); }
        public string Name { get; }
        public bool IsReadOnly { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        /// <summary>
        /// The returned lock does nothing here, unlike ZwCAD, where LockDocument locks the document
        /// until the lock is disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();
        public void CloseAndDiscard() => Application.DocumentManager.Remove(this);
    }

    public class DocumentLock : IDisposable { public void Dispose() { } }
}

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    /// <summary>The command line: messages go to standard output, points come from standard input.</summary>
    public class Editor
    {
        readonly Database db;
        internal Editor(Database db) { this.db = db; }
        public void WriteMessage(string message) => Console.Out.Write(message);
        /// <summary>
        /// Regen does nothing in this stub, while the real editor redraws the drawing display.
        /// </summary>
        public void Regen() { }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            // Only block-name entries of the filter are used; any other filter codes are ignored.
            // Names are matched exactly, ignoring case. ZwCAD applies every filter entry and also
            // takes wildcard patterns in the block name.
            var names = filter.Values.Where(v => v.TypeCode == (int)DxfCode.BlockName).Select(v => (string)v.Value).ToList();
            var ids = db.Model.Items.OfType<BlockReference>()
                .Where(b => names.All(n => string.Equals(b.Name, n, StringComparison.OrdinalIgnoreCase)))
                .Select(b => b.ObjectId).ToArray();
            return new PromptSelectionResult { Status = ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, Value = new SelectionSet(ids) };
        }

        /// <summary>Prints the prompt and reads "x,y[,z]"; end of input or bad text gives Cancel and the origin.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            Console.Out.Write(options.Message);
            var parts = (Console.In.ReadLine() ?? "").Split(',');
            var v = new double[3];
            bool ok = parts.Length == 2 || parts.Length == 3;
            for (int i = 0; ok && i < parts.Length; i++)
                ok = double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]);
            return new PromptPointResult { Status = ok ? PromptStatus.OK : PromptStatus.Cancel, Value = ok ? new Point3d(v[0], v[1], v[2]) : default(Point3d) };
        }
    }

    public class PromptPointOptions
    {
        public PromptPointOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptPointResult
    {
        public PromptStatus Status { get; internal set; }
        public Point3d Value { get; internal set; }
    }

    public class PromptSelectionResult
    {
        public PromptStatus Status { get; internal set; }
        public SelectionSet Value { get; internal set; }
    }

    public class SelectionFilter
    {
        internal readonly TypedValue[] Values;
        public SelectionFilter(TypedValue[] values) { Values = values; }
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() => ids;
    }
}

namespace ZwSoft.ZwCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

// Namespaces the plug-in imports without using anything from them.
namespace ZwSoft.ZwCAD.Colors { public static class Placeholder { } }
namespace ZwSoft.ZwCAD.GraphicsInterface { public static class Placeholder { } }
namespace ZwSoft.ZwCAD.Windows { public static class Placeholder { } }
namespace ZwSoft.ZwCAD.Interop { public static class Placeholder { } }
namespace ZwSoft.ZwCAD.Interop.Common { public static class Placeholder { } }
