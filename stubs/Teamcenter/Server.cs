// Stands in for the Teamcenter SOA client and server (not the maker's code).
// This file is the small in-process server: its starting data comes from TcServerData.xml,
// everything after that is computed and kept in memory (files in a folder under the temp path).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;

namespace TcStub
{
    /// <summary>A server-side object: class, stored properties and a few class-specific parts.</summary>
    internal class SObj
    {
        static int next;
        public readonly string Uid = "tcs" + Interlocked.Increment(ref next).ToString("D6");
        public string Cls;
        public bool Saved = true;                       // false: a form kept only in the client cache
        public readonly Dictionary<string, object> P = new Dictionary<string, object>();
        public List<Occ> Occs;                          // PSBOMViewRevision: the occurrences
        public List<KeyValuePair<string, SObj>> Refs;   // Dataset: named reference -> ImanFile
        public string FilePath;                         // ImanFile: the stored copy
        public string QCls;                             // ImanQuery: class searched
        public Dictionary<string, string> QE;           // ImanQuery: entry -> property path
        public SObj Win, Rev; public Occ Occ; public List<SObj> Kids;  // BOMLine
        public string Type { get { return S("object_type"); } }
        public string S(string n) { object v; return P.TryGetValue(n, out v) && v != null ? v.ToString() : ""; }
        public SObj R(string n) { object v; P.TryGetValue(n, out v); return v as SObj; }
        public List<SObj> L(string n)
        {
            object v;
            if (!P.TryGetValue(n, out v) || !(v is List<SObj>)) P[n] = v = new List<SObj>();
            return (List<SObj>)v;
        }
    }

    internal class Occ { public SObj Rev; public Dictionary<string, string> A = new Dictionary<string, string>(); }
    internal class Rel { public SObj P, S; public string N; }
    internal class Sess { public Db Db; public SObj User; public bool Bypass; }
    /// <summary>A failure of one input: reported as a partial error.</summary>
    internal class Err : Exception { public Err(string m) : base(m) { } }

    internal class Db
    {
        public static readonly object Lock = new object();
        static Db cur;
        public static Db Cur { get { lock (Lock) return cur ?? (cur = new Db()); } }
        public static void Reset() { lock (Lock) { cur = null; cur = new Db(); } }

        public string Address, Volume;
        int nextId, nextTicket;
        public readonly List<SObj> All = new List<SObj>();
        public readonly List<Rel> Rels = new List<Rel>();
        public readonly List<SObj> Rules = new List<SObj>(), Queries = new List<SObj>();
        public readonly Dictionary<string, string[]> Prefs = new Dictionary<string, string[]>();
        public readonly Dictionary<string, string[]> ItemTypes = new Dictionary<string, string[]>(); // type -> rev type, item form, rev form
        public readonly Dictionary<string, string> TypeCls = new Dictionary<string, string>();
        public readonly Dictionary<string, HashSet<string>> Attrs = new Dictionary<string, HashSet<string>>();
        public readonly Dictionary<string, string[]> DsRefs = new Dictionary<string, string[]>();
        public readonly HashSet<string> RelNames = new HashSet<string>();
        readonly Dictionary<string, string[]> creds = new Dictionary<string, string[]>(); // user id -> password, group, role

        static readonly string[] Wso = { "Item", "ItemRevision", "Dataset", "Folder", "Form", "PSBOMView", "PSBOMViewRevision", "RevisionRule", "ImanQuery", "ReleaseStatus" };
        static readonly string[] WsoProps = { "object_name", "object_desc", "owning_user", "creation_date", "last_mod_date", "checked_out", "checked_out_user", "release_status_list", "date_released" };
        static readonly Dictionary<string, string[]> Own = new Dictionary<string, string[]>
        {
            { "Item", new[] { "item_id", "revision_list", "bom_view_tags" } },
            { "ItemRevision", new[] { "item_revision_id", "items_tag", "structure_revisions" } },
            { "Folder", new[] { "contents" } },
            { "User", new[] { "user_id", "user_name", "home_folder" } },
            { "ImanFile", new[] { "original_file_name", "relative_directory_path" } },
        };
        public static bool IsWso(string cls) { return Array.IndexOf(Wso, cls) >= 0; }

        Db()
        {
            Volume = Path.Combine(Path.GetTempPath(), "TcStubVolume-" + Process.GetCurrentProcess().Id + "-" + AppDomain.CurrentDomain.Id);
            if (Directory.Exists(Volume)) Directory.Delete(Volume, true);
            Directory.CreateDirectory(Volume);
            var doc = new XmlDocument();
            doc.Load(DataFile());
            XmlElement root = doc.DocumentElement;
            Address = root.GetAttribute("address");
            foreach (XmlElement e in root.SelectNodes("itemtype"))
            {
                string n = e.GetAttribute("name"), rev = e.GetAttribute("revision"), f1 = e.GetAttribute("itemForm"), f2 = e.GetAttribute("revForm");
                ItemTypes[n] = new[] { rev, f1, f2 };
                TypeCls[n] = "Item"; TypeCls[rev] = "ItemRevision"; TypeCls[f1] = TypeCls[f2] = "Form";
            }
            foreach (XmlElement e in root.SelectNodes("type"))
            {
                string n = e.GetAttribute("name");
                if (e.GetAttribute("class") != "") TypeCls[n] = e.GetAttribute("class");
                Attrs[n] = new HashSet<string>(Words(e.GetAttribute("attrs")));
            }
            foreach (XmlElement e in root.SelectNodes("datasettype"))
            {
                TypeCls[e.GetAttribute("name")] = "Dataset";
                DsRefs[e.GetAttribute("name")] = Words(e.GetAttribute("refs"));
            }
            foreach (XmlElement e in root.SelectNodes("relation")) RelNames.Add(e.GetAttribute("name"));
            foreach (XmlElement e in root.SelectNodes("revisionrule")) Rules.Add(New("RevisionRule", "RevisionRule", e.GetAttribute("name"), null));
            foreach (XmlElement e in root.SelectNodes("preference"))
                Prefs[e.GetAttribute("name")] = e.SelectNodes("value").Cast<XmlElement>().Select(v => v.InnerText).ToArray();
            foreach (XmlElement e in root.SelectNodes("query"))
            {
                SObj q = New("ImanQuery", "ImanQuery", e.GetAttribute("name"), null);
                q.QCls = e.GetAttribute("class");
                q.QE = e.SelectNodes("entry").Cast<XmlElement>().ToDictionary(x => x.GetAttribute("name"), x => x.GetAttribute("prop"));
                Queries.Add(q);
            }
            foreach (XmlElement e in root.SelectNodes("user"))
            {
                SObj u = New("User", "User", null, null);
                u.P["user_id"] = e.GetAttribute("id");
                u.P["user_name"] = e.GetAttribute("name");
                creds[e.GetAttribute("id")] = new[] { e.GetAttribute("password"), e.GetAttribute("group"), e.GetAttribute("role") };
                SObj home = New("Folder", "Folder", "Home", u);
                u.P["home_folder"] = home;
                foreach (XmlElement f in e.SelectNodes("folder"))
                    home.L("contents").Add(New("Folder", f.GetAttribute("type"), f.GetAttribute("name"), u));
            }
            foreach (XmlElement e in root.SelectNodes("item"))
            {
                SObj owner = FindUser(e.GetAttribute("owner"));
                SObj folder = owner.R("home_folder").L("contents").First(f => f.S("object_name") == e.GetAttribute("folder"));
                SObj item = null;
                foreach (XmlElement r in e.SelectNodes("rev"))
                {
                    SObj rev = item == null ? CreateItem(e.GetAttribute("id"), r.GetAttribute("id"), e.GetAttribute("type"), e.GetAttribute("name"), "", owner, folder)[1]
                                            : NewRev(item, r.GetAttribute("id"), owner);
                    item = rev.R("items_tag");
                    foreach (XmlElement p in r.SelectNodes("prop")) rev.P[p.GetAttribute("name")] = p.GetAttribute("value");
                    foreach (XmlAttribute a in r.SelectNodes("form/@*")) Secondaries(rev, "IMAN_master_form_rev")[0].P[a.Name] = a.Value;
                    foreach (XmlElement c in r.SelectNodes("child"))
                    {
                        var occ = new Occ { Rev = FindRev(c.GetAttribute("rev")) };
                        foreach (XmlAttribute a in c.Attributes) if (a.Name != "rev") occ.A[a.Name] = a.Value;
                        Bvr(rev, "view", new Sess { Db = this, User = owner }).Occs.Add(occ);
                    }
                    if (r.GetAttribute("represents") != "")
                    {
                        Relate(FindRev(r.GetAttribute("represents")), rev, "TC_Is_Represented_By");
                    }
                    Release(rev, r.GetAttribute("released"), owner);
                    foreach (XmlElement d in r.SelectNodes("dataset"))
                    {
                        SObj ds = NewDataset(d.GetAttribute("type"), d.GetAttribute("name"), owner);
                        Relate(rev, ds, d.GetAttribute("relation"));
                        string tmp = Path.Combine(Volume, d.GetAttribute("file"));
                        File.WriteAllText(tmp, d.InnerText);
                        PutFile(ds, tmp, d.GetAttribute("ref"), true, null);
                        File.Delete(tmp);
                        Release(ds, d.GetAttribute("released"), owner);
                    }
                }
            }
        }

        /// <summary>Gives the object the status "TCM Released" of that date (none when the date is empty).</summary>
        void Release(SObj o, string date, SObj owner)
        {
            if (date == "") return;
            SObj st = New("ReleaseStatus", "ReleaseStatus", "TCM Released", owner);
            o.L("release_status_list").Add(st);
            o.P["date_released"] = st.P["date_released"] = DateTime.Parse(date);
        }

        static string DataFile()
        {
            foreach (string dir in new[] { Path.GetDirectoryName(typeof(Db).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory })
                if (!string.IsNullOrEmpty(dir) && File.Exists(Path.Combine(dir, "TcServerData.xml"))) return Path.Combine(dir, "TcServerData.xml");
            throw new FileNotFoundException("TcServerData.xml not found next to the TcSoaClient assembly or in the application base folder");
        }
        static string[] Words(string s) { return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }

        // ---- objects ----
        public SObj New(string cls, string type, string name, SObj owner, bool save = true)
        {
            var o = new SObj { Cls = cls, Saved = save };
            o.P["object_type"] = type;
            if (IsWso(cls))
            {
                o.P["object_name"] = name ?? "";
                o.P["object_desc"] = "";
                o.P["owning_user"] = owner;
                o.P["creation_date"] = o.P["last_mod_date"] = DateTime.Now;
                o.P["checked_out"] = "";
                o.P["checked_out_user"] = null;
                o.P["date_released"] = DateTime.MinValue;
                o.L("release_status_list");
            }
            if (save) All.Add(o);
            return o;
        }

        public SObj FindUser(string id) { return All.FirstOrDefault(o => o.Cls == "User" && o.S("user_id") == id); }
        public IEnumerable<SObj> FindItems(string id) { return All.Where(o => o.Cls == "Item" && o.S("item_id") == id).ToList(); }
        /// <summary>A revision named "item id/revision id".</summary>
        SObj FindRev(string idRev) { string[] ir = idRev.Split('/'); return FindItems(ir[0]).First().L("revision_list").First(x => x.S("item_revision_id") == ir[1]); }
        public bool IsDba(SObj user) { string[] c; return user != null && creds.TryGetValue(user.S("user_id"), out c) && c[1] == "dba"; }

        public SObj Login(string user, string password, string group, string role)
        {
            string[] c;
            SObj u = FindUser(user);
            // A wrong user ID or password throws ServiceException in this stub, unlike Teamcenter,
            // whose login throws InvalidCredentialsException.
            if (u == null || !creds.TryGetValue(user, out c) || c[0] != password) throw new ServiceException("Invalid user ID or password: " + user);
            if (!string.IsNullOrEmpty(group) && group != c[1]) throw new ServiceException("User " + user + " is not a member of group " + group);
            if (!string.IsNullOrEmpty(role) && role != c[2]) throw new ServiceException("User " + user + " has no role " + role + " in group " + c[1]);
            return u;
        }

        public SObj[] CreateItem(string id, string revId, string type, string name, string desc, SObj owner, SObj folder)
        {
            string[] it;
            if (!ItemTypes.TryGetValue(type, out it)) throw new Err("Unknown item type " + type);
            if (FindItems(id).Any()) throw new Err("The item ID " + id + " is already in use");
            SObj item = New("Item", type, name, owner);
            item.P["item_id"] = id;
            item.P["object_desc"] = desc ?? "";
            item.L("revision_list"); item.L("bom_view_tags");
            Relate(item, New("Form", it[1], id, owner), "IMAN_master_form");
            SObj rev = NewRev(item, revId, owner);
            if (folder != null) folder.L("contents").Add(item);
            return new[] { item, rev };
        }

        public SObj NewRev(SObj item, string revId, SObj owner)
        {
            string[] it = ItemTypes[item.Type];
            SObj rev = New("ItemRevision", it[0], item.S("object_name"), owner);
            rev.P["item_revision_id"] = revId;
            rev.P["items_tag"] = item;
            rev.L("structure_revisions");
            item.L("revision_list").Add(rev);
            Relate(rev, New("Form", it[2], item.S("item_id") + "/" + revId, owner), "IMAN_master_form_rev");
            return rev;
        }

        public SObj NewDataset(string type, string name, SObj owner)
        {
            string cls;
            if (type == null || !TypeCls.TryGetValue(type, out cls) || cls != "Dataset") throw new Err("Unknown dataset type " + type);
            SObj ds = New("Dataset", type, name, owner);
            ds.Refs = new List<KeyValuePair<string, SObj>>();
            return ds;
        }

        public void Relate(SObj p, SObj s, string rel)
        {
            if (p == null || s == null) throw new Err("A relation needs a primary and a secondary object");
            if (!RelNames.Contains(rel ?? "")) throw new Err("Unknown relation type " + rel);
            if (!Rels.Any(r => r.P == p && r.S == s && r.N == rel)) Rels.Add(new Rel { P = p, S = s, N = rel });
        }

        public List<SObj> Secondaries(SObj p, string rel) { return Rels.Where(r => r.P == p && r.N == rel).Select(r => r.S).ToList(); }

        public string NewItemId()
        {
            string id;
            do id = (++nextId).ToString("D6"); while (FindItems(id).Any());
            return id;
        }
        public string Ticket(SObj f) { return "tkt-" + f.Uid + "-" + (++nextTicket); }

        // ---- properties ----
        public bool Modifiable(SObj o, Sess s)
        {
            // is_modifiable comes from this fixed rule, not from Teamcenter's access rules. The
            // rule is: a bypass session may change anything; after that, a released or
            // foreign-checked-out object is refused; otherwise only the owner or a dba-group user
            // may change it.
            if (o == null || !IsWso(o.Cls) || s == null) return false;
            if (s.Bypass) return true;
            if (o.L("release_status_list").Count > 0) return false;
            if (o.S("checked_out") == "Y" && o.R("checked_out_user") != s.User) return false;
            return o.R("owning_user") == s.User || s.Bypass || IsDba(s.User);
        }

        public string Str(SObj o)
        {
            switch (o.Cls)
            {
                case "Item": return o.S("item_id") + "-" + o.S("object_name");
                case "ItemRevision": return o.R("items_tag").S("item_id") + "/" + o.S("item_revision_id") + "-" + o.S("object_name");
                case "User": return o.S("user_name") + " (" + o.S("user_id") + ")";
                case "ImanFile": return o.S("original_file_name");
                case "BOMLine": return Str(o.Rev);
                default: return o.P.ContainsKey("object_name") ? o.S("object_name") : o.Type;
            }
        }

        /// <summary>The value of a property (string, bool, DateTime, SObj or List of SObj); false if the object has no such property.</summary>
        public bool TryGet(SObj o, string n, Sess s, out object v)
        {
            v = null;
            if (o == null || n == null) return false;
            if (n == "object_type") { v = o.Type; return true; }
            if (n == "object_string") { v = Str(o); return true; }
            if (o.Cls == "BOMLine") return Line(o, n, out v);
            if (IsWso(o.Cls))
            {
                if (n == "is_modifiable") { v = Modifiable(o, s); return true; }
                if (Array.IndexOf(WsoProps, n) >= 0) { o.P.TryGetValue(n, out v); return true; }
                if (n == "IMAN_master_form_rev" && o.Cls == "ItemRevision") { v = Secondaries(o, n).Concat(Secondaries(o, "IMAN_master_form")).ToList(); return true; }
                if (RelNames.Contains(n)) { v = Secondaries(o, n); return true; }
            }
            switch (o.Cls + "." + n)
            {
                case "ItemRevision.item_id": v = o.R("items_tag").S("item_id"); return true;
                case "ItemRevision.representation_for": v = Rels.Where(r => r.S == o && r.N == "TC_Is_Represented_By").Select(r => r.P).ToList(); return true;
                case "Dataset.ref_list": v = o.Refs.Select(k => k.Value).ToList(); return true;
            }
            string[] own;
            if (Own.TryGetValue(o.Cls, out own) && own.Contains(n)) { o.P.TryGetValue(n, out v); return true; }
            if (HasAttr(o, n)) { v = o.S(n); return true; }
            return false;
        }

        /// <summary>An attribute declared for the object's type, or for its class (e.g. type ItemRevision covers every revision type).</summary>
        bool HasAttr(SObj o, string n)
        {
            HashSet<string> a, b;
            return (Attrs.TryGetValue(o.Type, out a) && a.Contains(n)) || (Attrs.TryGetValue(o.Cls, out b) && b.Contains(n));
        }

        public void Set(SObj o, string n, string value, Sess s)
        {
            bool ok = (IsWso(o.Cls) && (n == "object_name" || n == "object_desc")) || HasAttr(o, n);
            if (!ok) throw new Err("The property " + n + " cannot be set on " + o.Type + " " + Str(o));
            if (!Modifiable(o, s)) throw new Err(Str(o) + " is not modifiable by " + s.User.S("user_id"));
            o.P[n] = value ?? "";
            o.P["last_mod_date"] = DateTime.Now;
        }

        // ---- files ----
        public void PutFile(SObj ds, string file, string refName, bool replace, Sess s)
        {
            string[] refs;
            if (ds == null || ds.Cls != "Dataset") throw new Err("No dataset given");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) throw new Err("File not found: " + file);
            if (!DsRefs.TryGetValue(ds.Type, out refs) || !refs.Contains(refName)) throw new Err("Named reference " + refName + " is not defined for " + ds.Type);
            if (s != null && !Modifiable(ds, s)) throw new Err(Str(ds) + " is not modifiable");
            string name = file.Substring(Math.Max(file.LastIndexOf('/'), file.LastIndexOf('\\')) + 1);
            SObj f = New("ImanFile", "ImanFile", null, null);
            string dir = Path.Combine(Volume, f.Uid);
            Directory.CreateDirectory(dir);
            f.FilePath = Path.Combine(dir, name);
            File.Copy(file, f.FilePath);
            f.P["original_file_name"] = name;
            f.P["relative_directory_path"] = f.Uid;
            if (replace) ds.Refs.RemoveAll(k => k.Key == refName);
            ds.Refs.Add(new KeyValuePair<string, SObj>(refName, f));
        }

        // ---- queries ----
        public List<SObj> Run(SObj q, string[] entries, string[] values, Sess s)
        {
            var res = new List<SObj>();
            if (q == null) return res;
            foreach (SObj o in All.Where(x => x.Cls == q.QCls).ToList())
            {
                bool ok = true;
                for (int i = 0; ok && entries != null && i < entries.Length; i++)
                {
                    string prop, val = values != null && i < values.Length ? values[i] : null;
                    if (string.IsNullOrEmpty(val) || entries[i] == null || !q.QE.TryGetValue(entries[i], out prop) || prop == "") continue;
                    ok = Like(PathValue(o, prop, s), val);
                }
                if (ok) res.Add(o);
            }
            return res;
        }

        string PathValue(SObj o, string path, Sess s)
        {
            object v = o;
            foreach (string part in path.Split('.'))
                if (!(v is SObj) || !TryGet((SObj)v, part, s, out v)) return "";
            return v is SObj ? Str((SObj)v) : Convert.ToString(v);
        }

        static bool Like(string v, string pattern)
        {
            string re = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(v ?? "", re, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        // ---- structure ----
        public SObj NewLine(SObj win, SObj rev, Occ occ)
        {
            SObj l = New("BOMLine", "BOMLine", null, null, false);
            l.Win = win; l.Rev = rev; l.Occ = occ;
            return l;
        }

        /// <summary>The revision an occurrence shows under the window's rule: for "Latest Working" the newest unreleased revision (else the newest).</summary>
        SObj Configure(SObj win, Occ occ)
        {
            if (win.S("rule") != "Latest Working") return occ.Rev;
            List<SObj> revs = occ.Rev.R("items_tag").L("revision_list");
            return revs.LastOrDefault(r => r.L("release_status_list").Count == 0) ?? revs.Last();
        }

        bool Line(SObj l, string n, out object v)
        {
            v = null;
            if (l.Win.P.ContainsKey("closed")) return false;
            SObj rev = l.Rev, item = rev.R("items_tag");
            switch (n)
            {
                case "bl_child_lines":
                case "bl_all_child_lines":
                    if (l.Kids == null)
                    {
                        SObj bvr = rev.L("structure_revisions").FirstOrDefault();
                        l.Kids = bvr == null ? new List<SObj>() : bvr.Occs.Select(oc => NewLine(l.Win, Configure(l.Win, oc), oc)).ToList();
                    }
                    v = new List<SObj>(l.Kids); return true;
                case "bl_item": v = item; return true;
                case "bl_revision": case "bl_line_object": v = rev; return true;
                case "bl_item_item_id": v = item.S("item_id"); return true;
                case "bl_item_object_name": v = item.S("object_name"); return true;
                case "bl_rev_item_revision_id": v = rev.S("item_revision_id"); return true;
                case "bl_rev_object_name": v = rev.S("object_name"); return true;
            }
            if (HasAttr(l, n))
            {
                string s = "";
                if (l.Occ != null) l.Occ.A.TryGetValue(n, out s);
                v = s ?? ""; return true;
            }
            return false;
        }

        /// <summary>The parent revision's BOM view revision, created with a BOM view on the item when there is none.</summary>
        public SObj Bvr(SObj rev, string viewType, Sess s)
        {
            SObj bvr = rev.L("structure_revisions").FirstOrDefault();
            if (bvr != null) return bvr;
            SObj item = rev.R("items_tag");
            string vt = string.IsNullOrEmpty(viewType) ? "view" : viewType;
            if (item.L("bom_view_tags").Count == 0) item.L("bom_view_tags").Add(New("PSBOMView", "PSBOMView", item.S("item_id") + "-" + vt, s.User));
            bvr = New("PSBOMViewRevision", "PSBOMViewRevision", item.S("item_id") + "/" + rev.S("item_revision_id") + "-" + vt, s.User);
            bvr.Occs = new List<Occ>();
            rev.L("structure_revisions").Add(bvr);
            return bvr;
        }
    }
}
