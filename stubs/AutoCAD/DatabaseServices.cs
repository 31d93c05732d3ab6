// Stand-in for AutoCAD's drawing database API (Autodesk.AutoCAD.DatabaseServices); AutoCAD is not here.
// A plain in-memory drawing: a block table with named, anonymous, dynamic and external-reference block
// definitions, attribute definitions, lines, block references with attribute references. A transaction
// keeps its changes on Commit; disposed without Commit it restores the drawing as it was at its start.
// Drawings are read from and written to the plain-text drawing file that the README describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps the drawing in memory and reads and writes a plain-text drawing file instead of DWG. A
    /// transaction saves the whole drawing as text when it starts and, if disposed without Commit,
    /// rebuilds every object from that text.
    /// </summary>
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DwgVersion { Current }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() { return Value.ToString("X"); }
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        public static readonly ObjectId Null = default(ObjectId);
        private readonly long _Handle;

        internal ObjectId(Database database, long handle) { Database = database; _Handle = handle; }

        public Database Database { get; }
        public Handle Handle { get { return new Handle(_Handle); } }
        public bool IsNull { get { return Database == null; } }
        public RXClass ObjectClass { get { return RXObject.GetClass(Database.Get(this).GetType()); } }

        public bool Equals(ObjectId other) { return Database == other.Database && _Handle == other._Handle; }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return _Handle.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return "(" + Handle + ")"; }
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> _Ids = new List<ObjectId>();

        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { _Ids.AddRange(ids); }

        public int Count { get { return _Ids.Count; } }
        public ObjectId this[int index] { get { return _Ids[index]; } }
        public int Add(ObjectId id) { _Ids.Add(id); return _Ids.Count - 1; }
        public IEnumerator GetEnumerator() { return _Ids.GetEnumerator(); }
    }

    public abstract class DBObject : RXObject
    {
        public ObjectId ObjectId { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public Database Database { get { return ObjectId.Database; } }
        public bool IsErased { get; private set; }

        public void Erase() { IsErased = true; }

        /// <summary>A copy that belongs to no database yet.</summary>
        public override object Clone()
        {
            DBObject copy = (DBObject)MemberwiseClone();
            copy.ObjectId = ObjectId.Null;
            copy.OwnerId = ObjectId.Null;
            return copy;
        }
    }

    public abstract class Entity : DBObject { }

    public class Line : Entity
    {
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    public abstract class DBText : Entity
    {
        public string TextString { get; set; } = "";
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public class BlockTable : DBObject, IEnumerable
    {
        internal readonly List<ObjectId> Records = new List<ObjectId>();

        public bool Has(string key) { return !Find(key).IsNull; }

        public ObjectId this[string key]
        {
            get
            {
                ObjectId id = Find(key);
                // This stub throws KeyNotFoundException, unlike AutoCAD, which throws its own
                // Runtime.Exception with eKeyNotFound, so a catch written for AutoCAD's exception
                // type does not see this one.
                if (id.IsNull) throw new KeyNotFoundException("eKeyNotFound: " + key);
                return id;
            }
        }

        public ObjectId Add(BlockTableRecord value)
        {
            value.OwnerId = ObjectId;
            ObjectId id = Database.Add(value);
            Records.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() { return Database.Live(Records).GetEnumerator(); }

        private ObjectId Find(string key)
        {
            return Database.Live(Records).FirstOrDefault(id => string.Equals(((BlockTableRecord)Database.Get(id)).Name, key, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<ObjectId> Entities = new List<ObjectId>();
        /// <summary>For an anonymous copy made of a dynamic block: the dynamic definition it was made of.</summary>
        internal ObjectId DynamicSource;

        public bool IsDynamicBlock { get; internal set; }
        public string PathName { get; set; } = "";
        public bool IsFromExternalReference { get { return PathName != ""; } }
        public bool IsLayout
        {
            get { return Name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase); }
        }
        public bool IsAnonymous { get { return Name.StartsWith("*") && !IsLayout; } }

        public ObjectId AppendEntity(Entity entity)
        {
            entity.OwnerId = ObjectId;
            ObjectId id = Database.Add(entity);
            Entities.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() { return Database.Live(Entities).GetEnumerator(); }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public AttributeCollection AttributeCollection { get; private set; }

        private BlockTableRecord Definition { get { return (BlockTableRecord)BlockTableRecord.Database.Get(BlockTableRecord); } }
        public bool IsDynamicBlock { get { return Definition.IsDynamicBlock || !Definition.DynamicSource.IsNull; } }
        public ObjectId DynamicBlockTableRecord { get { return Definition.DynamicSource.IsNull ? BlockTableRecord : Definition.DynamicSource; } }

        /// <summary>Back to the dynamic block's default state: the reference shows the dynamic definition itself.</summary>
        public void ResetBlock() { BlockTableRecord = DynamicBlockTableRecord; }

        /// <summary>Like AutoCAD's, the copy has no attribute references.</summary>
        public override object Clone()
        {
            BlockReference copy = (BlockReference)base.Clone();
            copy.AttributeCollection = new AttributeCollection(copy);
            return copy;
        }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference _Owner;
        internal readonly List<ObjectId> Ids = new List<ObjectId>();

        internal AttributeCollection(BlockReference owner) { _Owner = owner; }

        public int Count { get { return _Owner.Database.Live(Ids).Count(); } }

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            attributeToAdd.OwnerId = _Owner.ObjectId;
            ObjectId id = _Owner.Database.Add(attributeToAdd);
            Ids.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() { return _Owner.Database.Live(Ids).GetEnumerator(); }
    }

    public class TransactionManager
    {
        private readonly Database _Database;
        internal TransactionManager(Database database) { _Database = database; }
        public Transaction StartTransaction() { return new Transaction(_Database); }
    }

    public class Transaction : IDisposable
    {
        private readonly Database _Database;
        private readonly string _DrawingAtStart;
        private bool _Ended;

        internal Transaction(Database database)
        {
            _Database = database;
            _DrawingAtStart = database.ToText();
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false, false); }

        /// <summary>
        /// The mode and the locked-layer flag are ignored, and every open returns the one live
        /// instance, so an object opened ForRead can still be changed here, unlike AutoCAD, which
        /// throws eNotOpenForWrite. A null or erased id throws ArgumentException or
        /// InvalidOperationException here, not AutoCAD's Runtime.Exception.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayers)
        {
            if (id.IsNull) throw new ArgumentException("eNullObjectId");
            DBObject obj = id.Database.Get(id);
            if (obj.IsErased && !openErased) throw new InvalidOperationException("eWasErased");
            return obj;
        }

        /// <summary>Objects are in the drawing from AppendEntity, Add or AppendAttribute on; nothing more to do here.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public void Commit() { _Ended = true; }

        public void Dispose()
        {
            if (!_Ended) _Database.Read(_DrawingAtStart);
            _Ended = true;
        }
    }

    public sealed class Database : IDisposable
    {
        private const long BlockTableHandle = 1;
        private Dictionary<long, DBObject> _Objects;
        private long _NextHandle;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            Read(buildDefaultDrawing ? "BLOCK\t2\tname=" + BlockTableRecord.ModelSpace : "");
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get { return new ObjectId(this, BlockTableHandle); } }
        public ObjectId CurrentSpaceId { get { return Table[BlockTableRecord.ModelSpace]; } }
        private BlockTable Table { get { return (BlockTable)_Objects[BlockTableHandle]; } }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int xRefId)
        {
            return _Objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
        }

        /// <summary>
        /// Reads this stub's text format rather than a binary DWG file as AutoCAD does; the share
        /// option, conversion flag and password are ignored.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password)
        {
            Read(File.ReadAllText(fileName));
        }

        /// <summary>
        /// Writes the text format rather than DWG, and the version argument is ignored.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) { File.WriteAllText(fileName, ToText()); }

        /// <summary>
        /// A new drawing whose model space holds the given objects, with the block definitions that they
        /// use (and those that these use in turn); handles stay as they are here.
        /// </summary>
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            HashSet<long> keep = new HashSet<long> { CurrentSpaceId.Handle.Value };
            foreach (ObjectId id in outObjIds) Keep(id, keep);
            // The basePoint argument is ignored here, while AutoCAD makes it the new drawing's
            // insertion base point.
            Database written = new Database(false, true);
            written.Read(Write(keep));
            return written;
        }

        /// <summary>Adds the drawing file as an external reference definition; the file must be readable.</summary>
        public ObjectId AttachXref(string fileName, string blockName)
        {
            // The file is read only to check that it parses, and the new definition gets none of
            // its entities, unlike AutoCAD, which resolves the reference and shows the file's
            // contents in the block.
            new Database(false, true).ReadDwgFile(fileName, FileShare.Read, true, "");
            return Table.Add(new BlockTableRecord { Name = blockName, PathName = fileName });
        }

        public void Dispose() { }

        /// <summary>The stand-in's own: the drawing in its file format.</summary>
        public string ToText() { return Write(null); }

        internal DBObject Get(ObjectId id)
        {
            DBObject obj;
            if (!_Objects.TryGetValue(id.Handle.Value, out obj)) throw new KeyNotFoundException("eUnknownHandle " + id.Handle);
            return obj;
        }

        internal ObjectId Add(DBObject obj) { return Put(obj, _NextHandle++); }

        internal IEnumerable<ObjectId> Live(IEnumerable<ObjectId> ids) { return ids.Where(id => !Get(id).IsErased).ToList(); }

        private ObjectId Put(DBObject obj, long handle)
        {
            obj.ObjectId = new ObjectId(this, handle);
            _Objects.Add(handle, obj);
            _NextHandle = Math.Max(_NextHandle, handle + 1);
            return obj.ObjectId;
        }

        private void Keep(ObjectId id, HashSet<long> keep)
        {
            if (!keep.Add(id.Handle.Value)) return;
            BlockReference reference = Get(id) as BlockReference;
            if (reference != null)
            {
                Keep(reference.BlockTableRecord, keep);
                foreach (ObjectId attribute in reference.AttributeCollection) Keep(attribute, keep);
            }
            BlockTableRecord record = Get(id) as BlockTableRecord;
            if (record != null)
            {
                if (!record.DynamicSource.IsNull) Keep(record.DynamicSource, keep);
                foreach (ObjectId entity in record) Keep(entity, keep);
            }
        }

        #region Drawing file

        // One line per object, tab-separated: kind, hexadecimal handle, then name=value fields.
        // All BLOCK lines come first; every other object follows the object that owns it.
        private string Write(HashSet<long> keep)
        {
            StringBuilder text = new StringBuilder();
            List<BlockTableRecord> records = Live(Table.Records).Where(id => keep == null || keep.Contains(id.Handle.Value)).Select(id => (BlockTableRecord)Get(id)).ToList();
            foreach (BlockTableRecord r in records)
            {
                Append(text, "BLOCK", r, "name=" + r.Name, r.IsDynamicBlock ? "dynamic=1" : null,
                    r.DynamicSource.IsNull ? null : "source=" + r.DynamicSource.Handle, r.IsFromExternalReference ? "xref=" + r.PathName : null);
            }
            foreach (BlockTableRecord r in records)
            {
                foreach (ObjectId id in r)
                {
                    if (keep != null && !keep.Contains(id.Handle.Value)) continue;
                    DBObject obj = Get(id);
                    if (obj is AttributeDefinition) Append(text, "ATTDEF", obj, "tag=" + ((AttributeDefinition)obj).Tag, "text=" + ((DBText)obj).TextString);
                    if (obj is Line) Append(text, "LINE", obj, "from=" + ((Line)obj).StartPoint, "to=" + ((Line)obj).EndPoint);
                    BlockReference reference = obj as BlockReference;
                    if (reference == null) continue;
                    Append(text, "INSERT", obj, "block=" + reference.BlockTableRecord.Handle, "at=" + reference.Position);
                    foreach (ObjectId a in reference.AttributeCollection)
                    {
                        AttributeReference attribute = (AttributeReference)Get(a);
                        Append(text, "ATTRIB", attribute, "tag=" + attribute.Tag, "text=" + attribute.TextString);
                    }
                }
            }
            return text.ToString();
        }

        private static void Append(StringBuilder text, string kind, DBObject obj, params string[] fields)
        {
            text.Append(kind).Append('\t').Append(obj.ObjectId.Handle);
            if (!(obj is BlockTableRecord)) text.Append("\towner=").Append(obj.OwnerId.Handle);
            foreach (string field in fields.Where(f => f != null)) text.Append('\t').Append(field);
            text.Append('\n');
        }

        internal void Read(string text)
        {
            _Objects = new Dictionary<long, DBObject>();
            _NextHandle = BlockTableHandle;
            Put(new BlockTable(), BlockTableHandle);
            foreach (string line in text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                string[] fields = line.Split('\t');
                Dictionary<string, string> v = fields.Skip(2).ToDictionary(f => f.Substring(0, f.IndexOf('=')), f => f.Substring(f.IndexOf('=') + 1));
                long handle = long.Parse(fields[1], NumberStyles.HexNumber);
                DBObject obj;
                switch (fields[0])
                {
                    case "BLOCK":
                        BlockTableRecord record = new BlockTableRecord { Name = v["name"], IsDynamicBlock = v.ContainsKey("dynamic") };
                        if (v.ContainsKey("source")) record.DynamicSource = Id(v["source"]);
                        if (v.ContainsKey("xref")) record.PathName = v["xref"];
                        Put(record, handle);
                        record.OwnerId = BlockTableId;
                        Table.Records.Add(record.ObjectId);
                        continue;
                    case "ATTDEF": obj = new AttributeDefinition { Tag = v["tag"], TextString = v["text"] }; break;
                    case "LINE": obj = new Line(Point(v["from"]), Point(v["to"])); break;
                    case "INSERT": obj = new BlockReference(Point(v["at"]), Id(v["block"])); break;
                    case "ATTRIB": obj = new AttributeReference { Tag = v["tag"], TextString = v["text"] }; break;
                    default: throw new InvalidDataException("Unknown object kind in drawing file: " + line);
                }
                Put(obj, handle);
                obj.OwnerId = Id(v["owner"]);
                DBObject owner = Get(obj.OwnerId);
                if (owner is BlockReference) ((BlockReference)owner).AttributeCollection.Ids.Add(obj.ObjectId);
                else ((BlockTableRecord)owner).Entities.Add(obj.ObjectId);
            }
        }

        private ObjectId Id(string handle) { return new ObjectId(this, long.Parse(handle, NumberStyles.HexNumber)); }

        private static Point3d Point(string text)
        {
            double[] c = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(c[0], c[1], c[2]);
        }

        #endregion
    }

    public class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The product's key under HKEY_CURRENT_USER; its last part is the product language.</summary>
        public string UserRegistryProductRootKey
        {
            // The product and release part of this key is fixed here, while in AutoCAD it follows
            // the running product; only the trailing language code comes from the process.
            get { return @"Software\Autodesk\AutoCAD\R20.0\ACAD-E001:" + SystemObjects.DynamicLinker.ProductLcid.ToString("X3"); }
        }
    }

    public static class SymbolUtilityServices
    {
        /// <summary>
        /// A name as symbol names were before extended names: upper case, and every character other than
        /// A-Z, 0-9, '$', '-' and '_' (and '|' where allowed) replaced by '_'.
        /// </summary>
        public static string RepairPreExtendedSymbolName(string oldName, bool allowVerticalBar)
        {
            StringBuilder repaired = new StringBuilder();
            foreach (char c in oldName.ToUpperInvariant())
            {
                bool valid = (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '$' || c == '-' || c == '_' || (c == '|' && allowVerticalBar);
                repaired.Append(valid ? c : '_');
            }
            return repaired.ToString();
        }
    }
}
