// Stands in for the Teamcenter SOA client and server (not the maker's code).
// This file is the client side: connection, listeners, client data model, model classes, exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TcStub;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;
using Teamcenter.Soa.Client.Model;

namespace Teamcenter.Soa.Client
{
    public interface RequestListener
    {
        void ServiceRequest(ServiceInfo info);
        void ServiceResponse(ServiceInfo info);
    }

    public class ServiceInfo
    {
        public int Id { get; internal set; }
        public string Service { get; internal set; }
        public string Operation { get; internal set; }
    }

    /// <summary>Tests only: puts the in-process server back to its starting data (TcServerData.xml).</summary>
    public static class Server
    {
        public static void Reset() { Db.Reset(); }
    }

    public class Connection
    {
        internal readonly string Address;
        internal Sess Sess;
        readonly List<RequestListener> listeners = new List<RequestListener>();
        int ids;

        /// <summary>
        /// Unlike the Teamcenter client, which sends each service request to a server, this stub
        /// keeps the address only as a stored value, and every call runs in-process on the shared
        /// Db under Db.Lock.
        /// </summary>
        public Connection(string address)
        {
            Address = address;
            ModelManager = new ClientDataModel(this);
        }

        public ClientDataModel ModelManager { get; private set; }

        public void AddRequestListener(RequestListener l) { listeners.Add(l); }

        internal static string Norm(string a) { return (a ?? "").Trim().TrimEnd('/').ToLowerInvariant(); }

        /// <summary>Runs one service operation: reports it to the request listeners, then the changed objects to the change listeners.</summary>
        internal T Call<T>(string service, string op, Func<Db, Sess, ServiceData, T> body, bool needLogin = true)
        {
            var info = new ServiceInfo { Id = ++ids, Service = service, Operation = op };
            foreach (RequestListener l in listeners) l.ServiceRequest(info);
            try
            {
                lock (Db.Lock)
                {
                    Db db = Db.Cur;
                    Sess s = Sess != null && Sess.Db == db ? Sess : null;
                    if (needLogin && s == null) throw new ServiceException("not logged in");
                    T result = body(db, s, new ServiceData(ModelManager));
                    ModelManager.Flush();
                    return result;
                }
            }
            finally
            {
                foreach (RequestListener l in listeners) l.ServiceResponse(info);
            }
        }
    }

    public class GetFileResponse
    {
        internal readonly List<FileInfo> Files = new List<FileInfo>();
        public FileInfo[] GetFiles() { return Files.ToArray(); }
    }

    public class FileManagementUtility
    {
        readonly Connection c;
        static int n;
        public FileManagementUtility(Connection connection) { c = connection; }

        /// <summary>Copies each ImanFile's stored bytes into a fresh local cache folder.</summary>
        public GetFileResponse GetFiles(ModelObject[] files)
        {
            return c.Call("Core-2006-03-FileManagement", "getFiles", (db, s, sd) =>
            {
                var r = new GetFileResponse();
                foreach (ModelObject m in files ?? new ModelObject[0])
                {
                    if (m == null || m.Src.FilePath == null) continue;
                    string dir = Path.Combine(Path.GetTempPath(), "TcStubCache-" + System.Diagnostics.Process.GetCurrentProcess().Id + "-" + AppDomain.CurrentDomain.Id, (++n).ToString());
                    Directory.CreateDirectory(dir);
                    string local = Path.Combine(dir, m.Src.S("original_file_name"));
                    File.Copy(m.Src.FilePath, local, true);
                    r.Files.Add(new FileInfo(local));
                }
                return r;
            });
        }

        /// <summary>Stores each local file under the dataset's named reference.</summary>
        public ServiceData PutFiles(Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[] inputs)
        {
            return c.Call("Core-2006-03-FileManagement", "putFiles", (db, s, sd) =>
            {
                foreach (var inp in inputs ?? new Teamcenter.Services.Loose.Core._2006_03.FileManagement.GetDatasetWriteTicketsInputData[0])
                {
                    try
                    {
                        if (inp == null || inp.Dataset == null) throw new Err("No dataset given");
                        foreach (var fi in inp.DatasetFileInfos ?? new Teamcenter.Services.Loose.Core._2006_03.FileManagement.DatasetFileInfo[0])
                            if (fi != null) db.PutFile(inp.Dataset.Src, fi.FileName, fi.NamedReferencedName, fi.AllowReplace, s);
                        sd.Upd(inp.Dataset.Src);
                    }
                    catch (Err e) { sd.Errors.Add(e.Message); }
                }
                return sd;
            });
        }
    }
}

namespace Teamcenter.Soa.Client.Model
{
    public interface ChangeListener
    {
        void ModelObjectChange(ModelObject[] objects);
    }

    public class ServiceData
    {
        internal readonly List<string> Errors = new List<string>();
        internal readonly List<ModelObject> Updated = new List<ModelObject>();
        readonly ClientDataModel model;
        internal ServiceData(ClientDataModel m) { model = m; }

        public int sizeOfPartialErrors() { return Errors.Count; }
        public ModelObject GetUpdatedObject(int index) { return Updated[index]; }

        internal void Upd(SObj o)
        {
            ModelObject m = model.Get(o);
            if (!Updated.Contains(m)) Updated.Add(m);
            model.Changed(m);
        }
    }

    public class Property
    {
        readonly object v;
        internal Property(object value) { v = value; }

        public string StringValue
        {
            get
            {
                if (v is ModelObject) return ((ModelObject)v).Uid;
                if (v is ModelObject[]) return string.Join(",", ((ModelObject[])v).Select(m => m.Uid));
                if (v is DateTime) return (DateTime)v == DateTime.MinValue ? "" : ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
                return Convert.ToString(v) ?? "";
            }
        }

        internal static string Display(object v)
        {
            if (v is ModelObject) return ((ModelObject)v).Shown();
            if (v is ModelObject[]) return string.Join(", ", ((ModelObject[])v).Select(m => m.Shown()));
            if (v is DateTime) return (DateTime)v == DateTime.MinValue ? "" : ((DateTime)v).ToString("yyyy-MM-dd HH:mm");
            return Convert.ToString(v) ?? "";
        }
    }

    /// <summary>The client's copies of server objects, one per object, holding the properties loaded so far.</summary>
    public class ClientDataModel
    {
        readonly Connection conn;
        readonly List<ChangeListener> listeners = new List<ChangeListener>();
        readonly Dictionary<SObj, ModelObject> objects = new Dictionary<SObj, ModelObject>();
        readonly List<ModelObject> changed = new List<ModelObject>();
        internal ClientDataModel(Connection c) { conn = c; }

        public void AddChangeListener(ChangeListener l) { listeners.Add(l); }

        Sess Sess { get { return conn.Sess; } }

        /// <summary>The client copy of a server object, delivered with object_string, object_name and object_type.</summary>
        internal ModelObject Get(SObj o)
        {
            if (o == null) return null;
            ModelObject m;
            if (!objects.TryGetValue(o, out m))
            {
                m = Create(o);
                m.Src = o; m.Model = this;
                objects[o] = m;
            }
            foreach (string n in new[] { "object_string", "object_name", "object_type" }) Load(m, n);
            return m;
        }

        static ModelObject Create(SObj o)
        {
            switch (o.Cls)
            {
                case "Item": return new Strong.Item();
                case "ItemRevision": return new Strong.ItemRevision();
                case "Dataset": return o.Type == "MSWord" ? new Strong.MSWord() : o.Type == "Text" ? new Strong.Text() : new Strong.Dataset();
                case "Folder": return new Strong.Folder();
                case "Form": return new Strong.Form();
                case "User": return new Strong.User();
                case "ImanFile": return new Strong.ImanFile();
                case "ReleaseStatus": return new Strong.ReleaseStatus();
                case "BOMLine": return new Strong.BOMLine();
                case "BOMWindow": return new Strong.BOMWindow();
                case "PSBOMView": return new Strong.PSBOMView();
                case "PSBOMViewRevision": return new Strong.PSBOMViewRevision();
                case "ImanQuery": return new Strong.ImanQuery();
                case "RevisionRule": return new Strong.RevisionRule();
                default: return new Strong.WorkspaceObject();
            }
        }

        internal object ToClient(object v)
        {
            if (v is SObj) return Get((SObj)v);
            if (v is List<SObj>) return ((List<SObj>)v).Select(Get).ToArray();
            return v;
        }

        /// <summary>Loads one property from the server; false if the object has none of that name.</summary>
        internal bool Load(ModelObject m, string name)
        {
            object v;
            if (!Db.Cur.TryGet(m.Src, name, Sess, out v)) return false;
            m.Props[name] = ToClient(v);
            return true;
        }

        /// <summary>Reloads the properties already loaded on an object.</summary>
        internal void Sync(ModelObject m)
        {
            foreach (string n in m.Props.Keys.ToList())
                if (!Load(m, n)) m.Props.Remove(n);
        }

        internal void Changed(ModelObject m) { if (!changed.Contains(m)) changed.Add(m); }

        internal void Flush()
        {
            if (changed.Count == 0) return;
            ModelObject[] batch = changed.ToArray();
            changed.Clear();
            foreach (ModelObject m in batch) Sync(m);
            foreach (ChangeListener l in listeners) l.ModelObjectChange(batch);
        }
    }

    public abstract class ModelObject
    {
        internal SObj Src;
        internal ClientDataModel Model;
        internal readonly Dictionary<string, object> Props = new Dictionary<string, object>();

        public string Uid { get { return Src.Uid; } }

        /// <summary>A loaded property; throws NotLoadedException when it was not loaded.</summary>
        public Property GetProperty(string name) { return new Property(Val(name)); }

        public string GetPropertyDisplayableValue(string name) { return Property.Display(Val(name)); }

        internal string Shown() { object v; return Props.TryGetValue("object_string", out v) ? (string)v : Uid; }

        internal object Val(string name)
        {
            object v;
            if (name == null || !Props.TryGetValue(name, out v))
                throw new Teamcenter.Soa.Exceptions.NotLoadedException("The property " + name + " of " + GetType().Name + " " + Uid + " has not been loaded.");
            return v;
        }

        internal string Str(string n) { return Convert.ToString(Val(n)) ?? ""; }
        internal bool Bool(string n) { return Val(n) is bool && (bool)Val(n); }
        internal DateTime Date(string n) { object v = Val(n); return v is DateTime ? (DateTime)v : DateTime.MinValue; }
        internal ModelObject Ref(string n) { return Val(n) as ModelObject; }
        internal T[] Arr<T>(string n) where T : ModelObject
        {
            var a = Val(n) as ModelObject[];
            return a == null ? new T[0] : a.Select(x => x as T).ToArray();
        }
    }
}

namespace Teamcenter.Soa.Client.Model.Strong
{
    public class BusinessObject : ModelObject
    {
        public string Object_string { get { return Str("object_string"); } }
    }

    public class WorkspaceObject : BusinessObject
    {
        public string Object_name { get { return Str("object_name"); } }
        public string Object_type { get { return Str("object_type"); } }
        public bool Is_modifiable { get { return Bool("is_modifiable"); } }
        public string Checked_out { get { return Str("checked_out"); } }
        public ModelObject Checked_out_user { get { return Ref("checked_out_user"); } }
        public ModelObject Owning_user { get { return Ref("owning_user"); } }
        public DateTime Date_released { get { return Date("date_released"); } }
        public ReleaseStatus[] Release_status_list { get { return Arr<ReleaseStatus>("release_status_list"); } }
    }

    public class Item : WorkspaceObject
    {
        public string Item_id { get { return Str("item_id"); } }
        public WorkspaceObject[] Revision_list { get { return Arr<WorkspaceObject>("revision_list"); } }
        public ModelObject[] Bom_view_tags { get { return Arr<ModelObject>("bom_view_tags"); } }
    }

    public class ItemRevision : WorkspaceObject
    {
        public string Item_id { get { return Str("item_id"); } }
        public string Item_revision_id { get { return Str("item_revision_id"); } }
        public ModelObject[] IMAN_master_form_rev { get { return Arr<ModelObject>("IMAN_master_form_rev"); } }
        public Item Items_tag { get { return Ref("items_tag") as Item; } }
        public ModelObject[] Representation_for { get { return Arr<ModelObject>("representation_for"); } }
        public PSBOMViewRevision[] Structure_revisions { get { return Arr<PSBOMViewRevision>("structure_revisions"); } }
    }

    public class Dataset : WorkspaceObject
    {
        public ModelObject[] Ref_list { get { return Arr<ModelObject>("ref_list"); } }
    }

    /// <summary>Datasets of type MSWord.</summary>
    public class MSWord : Dataset { }
    /// <summary>Datasets of type Text.</summary>
    public class Text : Dataset { }

    public class Folder : WorkspaceObject
    {
        public WorkspaceObject[] Contents { get { return Arr<WorkspaceObject>("contents"); } }
    }

    public class Form : WorkspaceObject { }
    public class ReleaseStatus : WorkspaceObject { }
    public class PSBOMView : WorkspaceObject { }
    public class PSBOMViewRevision : WorkspaceObject { }
    public class ImanQuery : WorkspaceObject { }
    public class RevisionRule : WorkspaceObject { }

    public class User : BusinessObject
    {
        public string User_name { get { return Str("user_name"); } }
        public Folder Home_folder { get { return Ref("home_folder") as Folder; } }
    }

    public class ImanFile : BusinessObject
    {
        public string Original_file_name { get { return Str("original_file_name"); } }
        public string Relative_directory_path { get { return Str("relative_directory_path"); } }
    }

    public class BOMLine : BusinessObject
    {
        public ModelObject[] Bl_child_lines { get { return Arr<ModelObject>("bl_child_lines"); } }
        public string Bl_rev_object_name { get { return Str("bl_rev_object_name"); } }
        public string Bl_item_item_id { get { return Str("bl_item_item_id"); } }
    }

    public class BOMWindow : BusinessObject { }
}

namespace Teamcenter.Soa.Exceptions
{
    public class NotLoadedException : Exception
    {
        public NotLoadedException(string message) : base(message) { }
    }
}

namespace Teamcenter.Schemas.Soa._2006_03.Exceptions
{
    public class SoaException : Exception
    {
        public SoaException(string message) : base(message) { }
    }

    public class ServiceException : SoaException
    {
        public ServiceException(string message) : base(message) { }
    }
}

namespace Teamcenter.Soa.Common
{
    /// <summary>Only makes the namespace exist (imported by the plug-in, nothing used).</summary>
    public class __NsAnchor { }
}
