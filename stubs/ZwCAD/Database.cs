// Stand-in for the ZwCAD .NET API (not ZwCAD's code): drawing database and geometry, written from the plug-in's calls.
// A drawing file is this stand-in's own XML text, not DWG:
//   <drawing>
//     <block name="..." width="..." height="..."><attdef tag="..." text="default" x=".." y=".." /></block>
//     <insert block="..." x=".." y=".."><attrib tag="..." text="value" /></insert>
//   </drawing>
// <block> is a block definition (width/height give a reference's extents from its insertion point);
// <insert> is a block reference in model space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        /// <summary>
        /// Only the matrix's offset is added, so rotation and scale are dropped; the real
        /// TransformBy applies the full matrix.
        /// </summary>
        public Point3d TransformBy(Matrix3d m) => new Point3d(X + m.Offset.X, Y + m.Offset.Y, Z + m.Offset.Z);
    }

    /// <summary>Only translations occur here (block references are neither scaled nor rotated).</summary>
    public struct Matrix3d { internal Point3d Offset; }
}

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }
    public enum DwgVersion { Current }
    public enum DxfCode { BlockName = 2 }
    public enum PlotRotation { Degrees000, Degrees090 }
    public enum PlotType { Window }
    public enum StdScaleType { ScaleToFit }

    public struct SecurityParameters { }

    public struct Extents2d { public Extents2d(double minX, double minY, double maxX, double maxY) { } }

    public struct Extents3d
    {
        internal Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    public struct TypedValue
    {
        internal readonly int TypeCode;
        internal readonly object Value;
        public TypedValue(int typeCode, object value) { TypeCode = typeCode; Value = value; }
    }

    /// <summary>An id is simply a handle on the object itself.</summary>
    public struct ObjectId
    {
        internal readonly DBObject O;
        internal ObjectId(DBObject o) { O = o; }
        /// <summary>
        /// The open mode is ignored and the object itself is returned. Nothing is opened or locked,
        /// unlike ZwCAD, which opens the object in that mode.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => O;
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId => new ObjectId(this);
        public void RemoveField() { }
        public void Dispose() { }
    }

    public class Entity : DBObject
    {
        internal BlockTableRecord Owner;
        public virtual Extents3d? Bounds => null;
        public void SetDatabaseDefaults() { }
        /// <summary>
        /// The entity is taken out of its owner's list at once. In ZwCAD, Erase only marks the
        /// entity as erased, and it stays in the database.
        /// </summary>
        public void Erase() { Owner?.Items.Remove(this); Owner = null; }
    }

    public class DBText : Entity
    {
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public string TextStyleName => "Standard";
        public void AdjustAlignment(Database db) { }
    }

    public class AttributeDefinition : DBText { public string Tag { get; internal set; } }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            Tag = attDef.Tag;
            Position = attDef.Position.TransformBy(blockTransform);
        }
    }

    public class AttributeCollection : IEnumerable
    {
        internal readonly List<AttributeReference> Items = new List<AttributeReference>();
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.Select(a => (object)a.ObjectId).ToList().GetEnumerator();
        public ObjectId AppendAttribute(AttributeReference attRef) { Items.Add(attRef); return attRef.ObjectId; }
    }

    public class BlockReference : Entity
    {
        readonly DatabaseServices.BlockTableRecord def;
        public BlockReference(Point3d position, ObjectId blockTableRecordId) { Position = position; def = (DatabaseServices.BlockTableRecord)blockTableRecordId.O; }
        public string Name => def.Name;
        public Point3d Position { get; }
        public ObjectId BlockTableRecord => def.ObjectId;
        public AttributeCollection AttributeCollection { get; } = new AttributeCollection();
        public Matrix3d BlockTransform => new Matrix3d { Offset = Position };
        public override Extents3d? Bounds => new Extents3d(Position, new Point3d(Position.X + def.Width, Position.Y + def.Height, Position.Z));
    }

    public class BlockTable : DBObject
    {
        internal readonly List<BlockTableRecord> Records = new List<BlockTableRecord>();
        BlockTableRecord Find(string name) => Records.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string name) => Find(name) != null;
        public ObjectId this[string name] => (Find(name) ?? throw new KeyNotFoundException(name)).ObjectId;
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        internal string Name;
        internal double Width, Height;
        internal Layout Layout;
        internal readonly List<Entity> Items = new List<Entity>();
        public ObjectId LayoutId => Layout?.ObjectId ?? default(ObjectId);
        public bool HasAttributeDefinitions => Items.Any(e => e is AttributeDefinition);
        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Items.Select(e => e.ObjectId).ToList());
        public ObjectId AppendEntity(Entity entity) { entity.Owner = this; Items.Add(entity); return entity.ObjectId; }
    }

    public class BlockTableRecordEnumerator
    {
        readonly List<ObjectId> ids;
        int i = -1;
        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public bool MoveNext() => ++i < ids.Count;
        public ObjectId Current => ids[i];
    }

    /// <summary>Transactions only hand out objects: every change is made on the object at once (kept even without Commit).</summary>
    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.O;
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.O;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        /// <summary>
        /// Disposing without Commit undoes nothing here. In ZwCAD, disposing an uncommitted
        /// transaction aborts it and rolls back its changes.
        /// </summary>
        public void Dispose() { }
    }

    public class TransactionManager { public Transaction StartTransaction() => new Transaction(); }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase => Application.DocumentManager.MdiActiveDocument?.Database;
    }

    public class Database
    {
        readonly BlockTable table = new BlockTable();
        internal readonly BlockTableRecord Model;

        internal Database() { Model = Add(BlockTableRecord.ModelSpace); Model.Layout = new Layout(); }

        BlockTableRecord Add(string name) { var r = new BlockTableRecord { Name = name }; table.Records.Add(r); return r; }

        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId BlockTableId => table.ObjectId;
        public ObjectId CurrentSpaceId => Model.ObjectId;
        public SecurityParameters SecurityParameters => default(SecurityParameters);

        internal static Database Read(string path)
        {
            var db = new Database();
            var root = XElement.Parse(File.ReadAllText(path));
            foreach (var b in root.Elements("block"))
            {
                var r = db.Add((string)b.Attribute("name"));
                r.Width = (double?)b.Attribute("width") ?? 0;
                r.Height = (double?)b.Attribute("height") ?? 0;
                foreach (var a in b.Elements("attdef"))
                    r.AppendEntity(new AttributeDefinition { Tag = (string)a.Attribute("tag"), TextString = (string)a.Attribute("text") ?? "", Position = P(a) });
            }
            foreach (var i in root.Elements("insert"))
            {
                var br = new BlockReference(P(i), db.table[(string)i.Attribute("block")]);
                db.Model.AppendEntity(br);
                foreach (var a in i.Elements("attrib"))
                    br.AttributeCollection.AppendAttribute(new AttributeReference { Tag = (string)a.Attribute("tag"), TextString = (string)a.Attribute("text") ?? "", Position = P(a) });
            }
            return db;
        }

        /// <summary>Writes the drawing in the format Read takes; with bakAndRename the old file is kept as .bak.</summary>
        public void SaveAs(string fileName, bool bakAndRename, DwgVersion version, SecurityParameters security)
        {
            // The version and security arguments are ignored; only bakAndRename and the file name
            // take effect.
            if (bakAndRename && File.Exists(fileName)) File.Copy(fileName, Path.ChangeExtension(fileName, ".bak"), true);
            var root = new XElement("drawing",
                table.Records.Where(r => r != Model).Select(r => new XElement("block",
                    new XAttribute("name", r.Name), new XAttribute("width", r.Width), new XAttribute("height", r.Height),
                    r.Items.OfType<AttributeDefinition>().Select(a => X("attdef", a.Tag, a)))),
                Model.Items.OfType<BlockReference>().Select(b => new XElement("insert",
                    new XAttribute("block", b.Name), XY(b.Position),
                    b.AttributeCollection.Items.Select(a => X("attrib", a.Tag, a)))));
            File.WriteAllText(fileName, root.ToString());
        }

        static Point3d P(XElement e) => new Point3d((double?)e.Attribute("x") ?? 0, (double?)e.Attribute("y") ?? 0, (double?)e.Attribute("z") ?? 0);
        static XAttribute[] XY(Point3d p) => new[] { new XAttribute("x", p.X), new XAttribute("y", p.Y), new XAttribute("z", p.Z) };
        static XElement X(string kind, string tag, DBText t) => new XElement(kind, new XAttribute("tag", tag ?? ""), new XAttribute("text", t.TextString ?? ""), XY(t.Position));
    }

    /// <summary>Plot settings: only the media name matters (it gives the PDF page size).</summary>
    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType) { ModelType = modelType; }
        public bool ModelType { get; private set; }
        internal string MediaName;
        public void CopyFrom(PlotSettings source) { ModelType = source.ModelType; MediaName = source.MediaName; }
    }

    public class Layout : PlotSettings
    {
        internal Layout() : base(true) { }
        public string LayoutName => "Model";
    }

    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();
        public string CurrentLayout { get; set; } = "Model";
    }

    public class PlotSettingsValidator
    {
        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();
        public StringCollection GetPlotStyleSheetList() => new StringCollection { "monochrome.ctb" };
        public void SetPlotConfigurationName(PlotSettings ps, string deviceName, string mediaName) => ps.MediaName = mediaName;
        /// <summary>
        /// The plot window and the other plot settings set below are not stored: these setters do
        /// nothing. ZwCAD's validator writes each value into the plot settings.
        /// </summary>
        public void SetPlotWindowArea(PlotSettings ps, Extents2d window) { }
        public void SetPlotType(PlotSettings ps, PlotType type) { }
        public void SetCurrentStyleSheet(PlotSettings ps, string styleSheet) { }
        public void SetPlotCentered(PlotSettings ps, bool centered) { }
        public void SetPlotRotation(PlotSettings ps, PlotRotation rotation) { }
        public void SetUseStandardScale(PlotSettings ps, bool useStandard) { }
        public void SetStdScaleType(PlotSettings ps, StdScaleType scale) { }
    }
}
