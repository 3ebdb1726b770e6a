// Stands in for the Teamcenter SOA client and server (not the maker's code).
// This file holds the services the plug-in calls and their input/output types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TcStub;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;
using Teamcenter.Soa.Client;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;

namespace Teamcenter.Services.Strong.Core
{
    public class SessionService
    {
        const string N = "Core-2006-03-Session";
        readonly Connection c;
        SessionService(Connection c) { this.c = c; }
        public static SessionService getService(Connection connection) { return new SessionService(connection); }

        /// <summary>Checks the user against the server's users; throws ServiceException when refused.</summary>
        public _2006_03.Session.LoginResponse Login(string user, string password, string group, string role)
        {
            return c.Call(N, "login", (db, s, sd) =>
            {
                if (Connection.Norm(c.Address) != Connection.Norm(db.Address))
                    throw new ServiceException("Cannot reach a Teamcenter server at " + c.Address);
                SObj u = db.Login(user, password, group, role);
                c.Sess = new Sess { Db = db, User = u };
                var r = new _2006_03.Session.LoginResponse { User = (User)c.ModelManager.Get(u), ServiceData = sd };
                c.ModelManager.Load(r.User, "home_folder");
                return r;
            }, false);
        }

        /// <summary>Ends the session; later calls on this connection need a new Login.</summary>
        public ServiceData Logout()
        {
            return c.Call(N, "logout", (db, s, sd) => { c.Sess = null; return sd; });
        }

        /// <summary>One entry per requested name; an unknown name comes back with empty Values.</summary>
        public _2007_01.Session.MultiPreferencesResponse GetPreferences(_2007_01.Session.ScopedPreferenceNames[] names)
        {
            return c.Call(N, "getPreferences", (db, s, sd) =>
            {
                var list = new List<_2007_01.Session.ReturnedPreferences>();
                foreach (var spn in names ?? new _2007_01.Session.ScopedPreferenceNames[0])
                    foreach (string n in (spn == null ? null : spn.Names) ?? new string[0])
                    {
                        string[] v;
                        list.Add(new _2007_01.Session.ReturnedPreferences { Name = n, Values = db.Prefs.TryGetValue(n ?? "", out v) ? (string[])v.Clone() : new string[0] });
                    }
                return new _2007_01.Session.MultiPreferencesResponse { Preferences = list.ToArray() };
            });
        }
    }

    public class DataManagementService
    {
        const string N = "Core-2006-03-DataManagement";
        readonly Connection c;
        DataManagementService(Connection c) { this.c = c; }
        public static DataManagementService getService(Connection connection) { return new DataManagementService(connection); }

        static IEnumerable<T> Each<T>(T[] a) { return (a ?? new T[0]).Where(x => x != null); }

        public ServiceData RefreshObjects(ModelObject[] objs)
        {
            return c.Call(N, "refreshObjects", (db, s, sd) => { foreach (ModelObject m in Each(objs)) c.ModelManager.Sync(m); return sd; });
        }

        /// <summary>Loads the named properties; an unknown name is a partial error.</summary>
        public ServiceData GetProperties(ModelObject[] objs, string[] propNames)
        {
            return c.Call(N, "getProperties", (db, s, sd) =>
            {
                foreach (ModelObject m in Each(objs))
                    foreach (string n in propNames ?? new string[0])
                        if (!c.ModelManager.Load(m, n)) sd.Errors.Add("The property " + n + " is not defined on " + m.Src.Type);
                return sd;
            });
        }

        public ServiceData SetDisplayProperties(ModelObject[] objs, Hashtable nameToValue)
        {
            return c.Call(N, "setDisplayProperties", (db, s, sd) =>
            {
                foreach (ModelObject m in Each(objs))
                {
                    foreach (DictionaryEntry e in nameToValue ?? new Hashtable())
                    {
                        try { db.Set(m.Src, Convert.ToString(e.Key), Value(e.Value), s); }
                        catch (Err x) { sd.Errors.Add(x.Message); }
                    }
                    sd.Upd(m.Src);
                }
                return sd;
            });
        }

        /// <summary>
        /// Only the first element of a string array is stored, and an empty array stores an empty
        /// string, whereas the real service can set every value of an array property.
        /// </summary>
        static string Value(object v)
        {
            var a = v as string[];
            return a != null ? (a.Length > 0 ? a[0] : "") : Convert.ToString(v);
        }

        public _2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsResponse GenerateItemIdsAndInitialRevisionIds(_2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsProperties[] properties)
        {
            return c.Call(N, "generateItemIdsAndInitialRevisionIds", (db, s, sd) =>
            {
                var r = new _2006_03.DataManagement.GenerateItemIdsAndInitialRevisionIdsResponse { OutputItemIdsAndInitialRevisionIds = new Hashtable(), ServiceData = sd };
                for (int i = 0; properties != null && i < properties.Length; i++)
                {
                    var p = properties[i];
                    if (p == null) continue;
                    if (!string.IsNullOrEmpty(p.ItemType) && !db.ItemTypes.ContainsKey(p.ItemType)) { sd.Errors.Add("Unknown item type " + p.ItemType); continue; }
                    // Every generated revision ID is the fixed "A" in this stub, while the real
                    // server derives initial revision IDs from the item type's naming rules.
                    r.OutputItemIdsAndInitialRevisionIds[i] = Enumerable.Range(0, Math.Max(p.Count, 0))
                        .Select(k => new _2006_03.DataManagement.ItemIdsAndInitialRevisionIds { NewItemId = db.NewItemId(), NewRevId = "A" }).ToArray();
                }
                return r;
            });
        }

        public _2007_01.DataManagement.GetItemCreationRelatedInfoResponse GetItemCreationRelatedInfo(string typeName, ModelObject parent)
        {
            return c.Call(N, "getItemCreationRelatedInfo", (db, s, sd) =>
            {
                string[] it;
                var r = new _2007_01.DataManagement.GetItemCreationRelatedInfoResponse { FormAttrs = new _2007_01.DataManagement.FormAttributesInfo[0] };
                if (db.ItemTypes.TryGetValue(typeName ?? "", out it))
                    r.FormAttrs = new[] { it[1], it[2] }.Select(f => new _2007_01.DataManagement.FormAttributesInfo { FormType = f }).ToArray();
                else sd.Errors.Add("Unknown item type " + typeName);
                return r;
            });
        }

        /// <summary>Creates items with their first revision and master forms, in the folder given (else the user's Newstuff folder).</summary>
        public _2006_03.DataManagement.CreateItemsResponse CreateItems(_2006_03.DataManagement.ItemProperties[] props, ModelObject container, string relationType)
        {
            return c.Call(N, "createItems", (db, s, sd) =>
            {
                var outs = new List<_2006_03.DataManagement.CreateItemsOutput>();
                SObj folder = container != null ? container.Src
                    : s.User.R("home_folder").L("contents").FirstOrDefault(f => f.Type == "Newstuff Folder");
                foreach (var p in Each(props))
                {
                    try
                    {
                        if (folder != null && (folder.Cls != "Folder" || !db.Modifiable(folder, s))) throw new Err("Cannot put items into " + db.Str(folder));
                        SObj[] ir = db.CreateItem(string.IsNullOrEmpty(p.ItemId) ? db.NewItemId() : p.ItemId, string.IsNullOrEmpty(p.RevId) ? "A" : p.RevId,
                            string.IsNullOrEmpty(p.Type) ? "Item" : p.Type, p.Name, p.Description, s.User, folder);
                        if (folder != null) sd.Upd(folder);
                        outs.Add(new _2006_03.DataManagement.CreateItemsOutput { Item = (Item)c.ModelManager.Get(ir[0]), ItemRev = (ItemRevision)c.ModelManager.Get(ir[1]) });
                    }
                    catch (Err e) { sd.Errors.Add(e.Message); }
                }
                return new _2006_03.DataManagement.CreateItemsResponse { Output = outs.ToArray() };
            });
        }

        /// <summary>Updates the given forms, or creates forms of FormType when FormObject is null (kept client-side only when SaveDB is false).</summary>
        public _2007_01.DataManagement.CreateOrUpdateFormsResponse CreateOrUpdateForms(_2007_01.DataManagement.FormInfo[] infos)
        {
            return c.Call(N, "createOrUpdateForms", (db, s, sd) =>
            {
                var outs = new List<_2007_01.DataManagement.CreateOrUpdateFormsOutput>();
                foreach (var fi in Each(infos))
                {
                    try
                    {
                        SObj f;
                        if (fi.FormObject != null)
                        {
                            f = fi.FormObject.Src;
                            if (!db.Modifiable(f, s)) throw new Err(db.Str(f) + " is not modifiable");
                        }
                        else
                        {
                            string cls;
                            if (fi.FormType == null || !db.TypeCls.TryGetValue(fi.FormType, out cls) || cls != "Form") throw new Err("Unknown form type " + fi.FormType);
                            f = db.New("Form", fi.FormType, fi.Name, s.User, fi.SaveDB);
                            f.P["object_desc"] = fi.Description ?? "";
                            if (fi.SaveDB && fi.ParentObject != null && !string.IsNullOrEmpty(fi.RelationName)) db.Relate(fi.ParentObject.Src, f, fi.RelationName);
                        }
                        foreach (DictionaryEntry e in fi.AttributesMap ?? new Hashtable())
                        {
                            try { db.Set(f, Convert.ToString(e.Key), Value(e.Value), s); }
                            catch (Err x) { sd.Errors.Add(x.Message); }
                        }
                        sd.Upd(f);
                        outs.Add(new _2007_01.DataManagement.CreateOrUpdateFormsOutput { ClientId = fi.ClientId, Form = (Form)c.ModelManager.Get(f) });
                    }
                    catch (Err e) { sd.Errors.Add(e.Message); }
                }
                return new _2007_01.DataManagement.CreateOrUpdateFormsResponse { Outputs = outs.ToArray(), ServiceData = sd };
            });
        }

        public _2006_03.DataManagement.CreateDatasetsResponse CreateDatasets(_2006_03.DataManagement.DatasetProperties[] props)
        {
            return c.Call(N, "createDatasets", (db, s, sd) =>
            {
                var outs = new List<_2006_03.DataManagement.CreateDatasetsOutput>();
                foreach (var p in Each(props))
                {
                    try
                    {
                        SObj ds = db.NewDataset(p.Type, p.Name, s.User);
                        ds.P["object_desc"] = p.Description ?? "";
                        if (p.Container != null && p.Container.Src.Cls == "Folder") { p.Container.Src.L("contents").Add(ds); sd.Upd(p.Container.Src); }
                        outs.Add(new _2006_03.DataManagement.CreateDatasetsOutput { Dataset = (Dataset)c.ModelManager.Get(ds) });
                    }
                    catch (Err e) { sd.Errors.Add(e.Message); }
                }
                return new _2006_03.DataManagement.CreateDatasetsResponse { Output = outs.ToArray() };
            });
        }

        public _2006_03.DataManagement.CreateRelationsResponse CreateRelations(_2006_03.DataManagement.Relationship[] rels)
        {
            return c.Call(N, "createRelations", (db, s, sd) =>
            {
                foreach (var r in Each(rels))
                {
                    try
                    {
                        if (r.PrimaryObject != null && !db.Modifiable(r.PrimaryObject.Src, s)) throw new Err(db.Str(r.PrimaryObject.Src) + " is not modifiable");
                        db.Relate(r.PrimaryObject == null ? null : r.PrimaryObject.Src, r.SecondaryObject == null ? null : r.SecondaryObject.Src, r.RelationType);
                        sd.Upd(r.PrimaryObject.Src);
                    }
                    catch (Err e) { sd.Errors.Add(e.Message); }
                }
                return new _2006_03.DataManagement.CreateRelationsResponse();
            });
        }

        /// <summary>Per primary, per filter: the secondaries under that relation whose type is one of the filter's types.</summary>
        public _2007_06.DataManagement.ExpandGRMRelationsResponse ExpandGRMRelationsForPrimary(ModelObject[] primaries, _2007_06.DataManagement.ExpandGRMRelationsPref pref)
        {
            return c.Call(N, "expandGRMRelationsForPrimary", (db, s, sd) =>
            {
                var filters = pref == null || pref.Info == null || pref.Info.Length == 0 ? new _2007_06.DataManagement.RelationAndTypesFilter2[] { null } : pref.Info;
                var outs = Each(primaries).Select(m => new _2007_06.DataManagement.ExpandGRMRelationsOutput
                {
                    OtherSideObjData = filters.Select(f => new _2007_06.DataManagement.ExpandGRMRelationsData
                    {
                        OtherSideObjects = db.Rels.Where(r => r.P == m.Src && (f == null || f.RelationName == null || r.N == f.RelationName)
                                && (f == null || f.ObjectTypeNames == null || f.ObjectTypeNames.Length == 0 || f.ObjectTypeNames.Contains(r.S.Type) || f.ObjectTypeNames.Contains(r.S.Cls)))
                            .Select(r => c.ModelManager.Get(r.S)).ToArray()
                    }).ToArray()
                });
                return new _2007_06.DataManagement.ExpandGRMRelationsResponse { Output = outs.ToArray() };
            });
        }

        /// <summary>
        /// nRev and pref are ignored here and each output carries only the item, while the real
        /// service also returns up to nRev revisions of each found item.
        /// </summary>
        public _2007_01.DataManagement.GetItemFromIdResponse GetItemFromId(_2007_01.DataManagement.GetItemFromIdInfo[] infos, int nRev, _2007_01.DataManagement.GetItemFromIdPref pref)
        {
            return c.Call(N, "getItemFromId", (db, s, sd) =>
            {
                var outs = new List<_2007_01.DataManagement.GetItemFromIdOutput>();
                foreach (var info in Each(infos))
                {
                    var found = db.FindItems(info.ItemId).ToList();
                    if (found.Count == 0) sd.Errors.Add("No item with ID " + info.ItemId);
                    outs.AddRange(found.Select(i => new _2007_01.DataManagement.GetItemFromIdOutput { Item = (Item)c.ModelManager.Get(i) }));
                }
                return new _2007_01.DataManagement.GetItemFromIdResponse { Output = outs.ToArray() };
            });
        }

        /// <summary>The saved objects that reference each input (e.g. the folders containing an item).</summary>
        public _2007_01.DataManagement.WhereReferencedResponse WhereReferenced(WorkspaceObject[] objs, int numLevels)
        {
            // numLevels is ignored, so only objects that reference the input directly come back,
            // while the real service follows referencers up the requested number of levels.
            return c.Call(N, "whereReferenced", (db, s, sd) =>
            {
                var outs = Each(objs).Select(m => new _2007_01.DataManagement.WhereReferencedOutput
                {
                    Info = db.All.Where(o => Db.IsWso(o.Cls) && o.P.Values.Any(v => v == m.Src || (v is List<SObj> && ((List<SObj>)v).Contains(m.Src))))
                        .Select(o => new _2007_01.DataManagement.WhereReferencedInfo { Referencer = (WorkspaceObject)c.ModelManager.Get(o) }).ToArray()
                });
                return new _2007_01.DataManagement.WhereReferencedResponse { Output = outs.ToArray() };
            });
        }
    }

    public class FileManagementService
    {
        readonly Connection c;
        FileManagementService(Connection c) { this.c = c; }
        public static FileManagementService getService(Connection connection) { return new FileManagementService(connection); }

        public _2006_03.FileManagement.FileTicketsResponse GetFileReadTickets(ImanFile[] files)
        {
            return c.Call("Core-2006-03-FileManagement", "getFileReadTickets", (db, s, sd) =>
            {
                var t = new Hashtable();
                foreach (ImanFile f in (files ?? new ImanFile[0]).Where(f => f != null)) t[f] = db.Ticket(f.Src);
                return new _2006_03.FileManagement.FileTicketsResponse { Tickets = t };
            });
        }
    }

    public class ReservationService : _2006_03.Reservation.Reservation
    {
        const string N = "Core-2006-03-Reservation";
        readonly Connection c;
        ReservationService(Connection c) { this.c = c; }
        public static ReservationService getService(Connection connection) { return new ReservationService(connection); }

        /// <summary>
        /// The comment and changeId arguments are ignored in this stub, while the real service
        /// records them with the checkout.
        /// </summary>
        public ServiceData Checkout(ModelObject[] objs, string comment, string changeId)
        {
            return c.Call(N, "checkout", (db, s, sd) =>
            {
                foreach (ModelObject m in (objs ?? new ModelObject[0]).Where(x => x != null))
                {
                    SObj o = m.Src;
                    if (o.S("checked_out") == "Y") sd.Errors.Add(db.Str(o) + " is already checked out");
                    else if (!db.Modifiable(o, s)) sd.Errors.Add(db.Str(o) + " cannot be checked out by " + s.User.S("user_id"));
                    else { o.P["checked_out"] = "Y"; o.P["checked_out_user"] = s.User; sd.Upd(o); }
                }
                return sd;
            });
        }

        public ServiceData Checkin(ModelObject[] objs)
        {
            return c.Call(N, "checkin", (db, s, sd) =>
            {
                foreach (ModelObject m in (objs ?? new ModelObject[0]).Where(x => x != null))
                {
                    SObj o = m.Src;
                    if (o.S("checked_out") != "Y") sd.Errors.Add(db.Str(o) + " is not checked out");
                    else if (o.R("checked_out_user") != s.User && !s.Bypass && !db.IsDba(s.User)) sd.Errors.Add(db.Str(o) + " is checked out by another user");
                    else { o.P["checked_out"] = ""; o.P["checked_out_user"] = null; sd.Upd(o); }
                }
                return sd;
            });
        }
    }
}

namespace Teamcenter.Services.Strong.Core._2006_03.Reservation
{
    public interface Reservation
    {
        ServiceData Checkout(ModelObject[] objs, string comment, string changeId);
        ServiceData Checkin(ModelObject[] objs);
    }
}

namespace Teamcenter.Services.Strong.Core._2006_03.Session
{
    public class LoginResponse { public User User; public ServiceData ServiceData; }
}

namespace Teamcenter.Services.Strong.Core._2007_01.Session
{
    public class ScopedPreferenceNames { public string[] Names; public string Scope; }
    public class MultiPreferencesResponse { public ReturnedPreferences[] Preferences; }
    public class ReturnedPreferences { public string Name; public string[] Values; }
}

namespace Teamcenter.Services.Strong.Core._2006_03.DataManagement
{
    public class DatasetProperties { public string ClientId, Type, Name, Description; public ModelObject Container; }
    public class CreateDatasetsResponse { public CreateDatasetsOutput[] Output; }
    public class CreateDatasetsOutput { public Dataset Dataset; }
    public class Relationship { public string ClientId, RelationType; public ModelObject PrimaryObject, SecondaryObject; public object UserData; }
    /// <summary>
    /// Empty in this stub, unlike the real response, which carries the created relations and
    /// ServiceData.
    /// </summary>
    public class CreateRelationsResponse { }
    public class ItemProperties { public string ClientId, ItemId, RevId, Name, Type, Description, Uom; }
    /// <summary>
    /// Has no ServiceData in this stub, while the real response returns one beside the output.
    /// </summary>
    public class CreateItemsResponse { public CreateItemsOutput[] Output = new CreateItemsOutput[0]; }
    public class CreateItemsOutput { public Item Item; public ItemRevision ItemRev; }
    public class ItemIdsAndInitialRevisionIds { public string NewItemId, NewRevId; }
    public class GenerateItemIdsAndInitialRevisionIdsProperties { public int Count; public string ItemType; public Item Item; }
    /// <summary>OutputItemIdsAndInitialRevisionIds: input index (int) -> ItemIdsAndInitialRevisionIds[].</summary>
    public class GenerateItemIdsAndInitialRevisionIdsResponse { public Hashtable OutputItemIdsAndInitialRevisionIds; public ServiceData ServiceData; }
}

namespace Teamcenter.Services.Strong.Core._2006_03.FileManagement
{
    public class FileTicketsResponse { public Hashtable Tickets; }
}

namespace Teamcenter.Services.Strong.Core._2007_01.DataManagement
{
    public class GetItemFromIdInfo { public string ItemId; }
    public class GetItemFromIdPref { }
    public class GetItemFromIdResponse { public GetItemFromIdOutput[] Output; }
    public class GetItemFromIdOutput { public Item Item; }
    public class FormInfo
    {
        public Hashtable AttributesMap;
        public string ClientId, Description, Name, RelationName, FormType;
        public Form FormObject;
        public ModelObject ParentObject;
        public bool SaveDB;
    }
    public class CreateOrUpdateFormsResponse { public CreateOrUpdateFormsOutput[] Outputs; public ServiceData ServiceData; }
    public class CreateOrUpdateFormsOutput { public string ClientId; public Form Form; }
    public class GetItemCreationRelatedInfoResponse { public FormAttributesInfo[] FormAttrs; }
    public class FormAttributesInfo { public string FormType; }
    public class WhereReferencedResponse { public WhereReferencedOutput[] Output; }
    public class WhereReferencedOutput { public WhereReferencedInfo[] Info; }
    public class WhereReferencedInfo { public WorkspaceObject Referencer; }
}

namespace Teamcenter.Services.Strong.Core._2007_06.DataManagement
{
    public class ExpandGRMRelationsPref { public bool ExpItemRev; public RelationAndTypesFilter2[] Info; }
    public class RelationAndTypesFilter2 { public string RelationName; public string[] ObjectTypeNames; }
    public class ExpandGRMRelationsResponse { public ExpandGRMRelationsOutput[] Output; }
    public class ExpandGRMRelationsOutput { public ExpandGRMRelationsData[] OtherSideObjData; }
    public class ExpandGRMRelationsData { public ModelObject[] OtherSideObjects; }
}

namespace Teamcenter.Services.Strong.Core._2010_04.DataManagement
{
    /// <summary>Only makes the namespace exist (imported by the plug-in, nothing used).</summary>
    public class __NsAnchor { }
}

namespace Teamcenter.Services.Loose.Core._2006_03.FileManagement
{
    public class DatasetFileInfo { public string FileName, NamedReferencedName; public bool AllowReplace, IsText; }
    public class GetDatasetWriteTicketsInputData { public Dataset Dataset; public bool CreateNewVersion; public DatasetFileInfo[] DatasetFileInfos; }
}

namespace Teamcenter.Services.Strong.Query
{
    public class SavedQueryService
    {
        const string N = "Query-2006-03-SavedQuery";
        readonly Connection c;
        SavedQueryService(Connection c) { this.c = c; }
        public static SavedQueryService getService(Connection connection) { return new SavedQueryService(connection); }

        public _2006_03.SavedQuery.GetSavedQueriesResponse GetSavedQueries()
        {
            return c.Call(N, "getSavedQueries", (db, s, sd) => new _2006_03.SavedQuery.GetSavedQueriesResponse
            {
                Queries = db.Queries.Select(q => new _2006_03.SavedQuery.SavedQueryObject { Name = q.S("object_name"), Query = (ImanQuery)c.ModelManager.Get(q) }).ToArray()
            });
        }

        /// <summary>Matches each entry's value against the property the query maps it to ("*" wildcard, empty = any); a null query finds nothing.</summary>
        public _2007_06.SavedQuery.ExecuteSavedQueriesResponse ExecuteSavedQueries(_2007_06.SavedQuery.SavedQueryInput[] inputs)
        {
            return c.Call("Query-2007-06-SavedQuery", "executeSavedQueries", (db, s, sd) => new _2007_06.SavedQuery.ExecuteSavedQueriesResponse
            {
                ArrayOfResults = (inputs ?? new _2007_06.SavedQuery.SavedQueryInput[0]).Select(i =>
                {
                    IEnumerable<SObj> found = i == null || i.Query == null ? new List<SObj>() : db.Run(i.Query.Src, i.Entries, i.Values, s);
                    if (i != null && i.LimitListCount > 0 && i.LimitList != null) found = found.Where(o => i.LimitList.Any(m => m != null && m.Src == o));
                    if (i != null && i.MaxNumToReturn > 0) found = found.Take(i.MaxNumToReturn);
                    ModelObject[] objs = found.Select(o => c.ModelManager.Get(o)).ToArray();
                    return new _2007_06.SavedQuery.SavedQueryResults { NumOfObjects = objs.Length, Objects = objs };
                }).ToArray()
            });
        }
    }
}

namespace Teamcenter.Services.Strong.Query._2006_03.SavedQuery
{
    public class GetSavedQueriesResponse { public SavedQueryObject[] Queries = new SavedQueryObject[0]; }
    public class SavedQueryObject { public string Name; public ImanQuery Query; }
}

namespace Teamcenter.Services.Strong.Query._2007_06.SavedQuery
{
    public class SavedQueryInput
    {
        public ImanQuery Query;
        public int MaxNumToReturn, LimitListCount, MaxNumToInflate;
        public ModelObject[] LimitList;
        public string[] Entries, Values;
    }
    public class ExecuteSavedQueriesResponse { public SavedQueryResults[] ArrayOfResults; }
    public class SavedQueryResults { public int NumOfObjects; public ModelObject[] Objects = new ModelObject[0]; }
}

namespace Teamcenter.Services.Strong.Cad
{
    using Teamcenter.Services.Strong.Cad._2007_01.StructureManagement;

    public class StructureManagementService
    {
        const string N = "Cad-2007-01-StructureManagement";
        readonly Connection c;
        StructureManagementService(Connection c) { this.c = c; }
        public static StructureManagementService getService(Connection connection) { return new StructureManagementService(connection); }

        public GetRevisionRulesResponse GetRevisionRules()
        {
            return c.Call(N, "getRevisionRules", (db, s, sd) => new GetRevisionRulesResponse
            {
                Output = db.Rules.Select(r => new RevisionRuleInfo { RevRule = (RevisionRule)c.ModelManager.Get(r) }).ToArray()
            });
        }

        /// <summary>Opens a window per input on its revision (or the item's configured one); BomLine is the top line.</summary>
        public CreateBOMWindowsResponse CreateBOMWindows(CreateBOMWindowsInfo[] infos)
        {
            // The revision rule is only stored by name on the window, and the opened revision is
            // always the given one or else the last in revision_list. The real service configures
            // the revision through the rule and its entry properties, which are ignored here, as
            // are BomView and ObjectForConfigure.
            return c.Call(N, "createBOMWindows", (db, s, sd) =>
            {
                var outs = new List<CreateBOMWindowsOutput>();
                foreach (var info in (infos ?? new CreateBOMWindowsInfo[0]).Where(x => x != null))
                {
                    RevisionRule rule = info.RevRuleConfigInfo == null ? null : info.RevRuleConfigInfo.RevRule;
                    SObj rev = info.ItemRev != null ? info.ItemRev.Src
                        : info.Item != null ? info.Item.Src.L("revision_list").LastOrDefault() : null;
                    if (rev == null) { sd.Errors.Add("No revision to open a BOM window on"); continue; }
                    SObj win = db.New("BOMWindow", "BOMWindow", null, null, false);
                    win.P["rule"] = rule == null ? "Latest Working" : rule.Src.S("object_name");
                    outs.Add(new CreateBOMWindowsOutput { BomWindow = (BOMWindow)c.ModelManager.Get(win), BomLine = (BOMLine)c.ModelManager.Get(db.NewLine(win, rev, null)) });
                }
                return new CreateBOMWindowsResponse { Output = outs.ToArray() };
            });
        }

        public ServiceData CloseBOMWindows(BOMWindow[] windows)
        {
            // Closing only sets a flag on the window object here, while the real service releases
            // the window on the server.
            return c.Call(N, "closeBOMWindows", (db, s, sd) =>
            {
                foreach (BOMWindow w in (windows ?? new BOMWindow[0]).Where(x => x != null)) w.Src.P["closed"] = true;
                return sd;
            });
        }

        /// <summary>Stores the children (with their occurrence attributes) in the parent revision's BOM view revision,
        /// creating it and the item's BOM view if needed. An occurrence of the same child item is updated, not doubled;
        /// when complete is true, occurrences not among the inputs are removed.</summary>
        public CreateOrUpdateRelativeStructureResponse CreateOrUpdateRelativeStructure(_2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2[] infos,
            string bomViewTypeName, bool complete, _2007_12.StructureManagement.CreateOrUpdateRelativeStructurePref2 pref)
        {
            // pref and each input's Precise flag are ignored here, while the real service uses
            // Precise to choose a precise or an imprecise structure.
            return c.Call(N, "createOrUpdateRelativeStructure", (db, s, sd) =>
            {
                HashSet<string> occAttrs;
                db.Attrs.TryGetValue("BOMLine", out occAttrs);
                foreach (var info in (infos ?? new _2007_12.StructureManagement.CreateOrUpdateRelativeStructureInfo2[0]).Where(x => x != null))
                {
                    SObj parent = info.Parent == null ? null : info.Parent.Src;
                    if (parent == null || parent.Cls != "ItemRevision") { sd.Errors.Add("The parent must be an item revision"); continue; }
                    SObj old = parent.L("structure_revisions").FirstOrDefault();
                    if (!db.Modifiable(old ?? parent, s)) { sd.Errors.Add(db.Str(old ?? parent) + " is not modifiable"); continue; }
                    SObj bvr = db.Bvr(parent, bomViewTypeName, s);
                    var used = new HashSet<Occ>();
                    foreach (var ci in (info.ChildInfo ?? new RelativeStructureChildInfo[0]))
                    {
                        SObj child = ci == null || ci.Child == null ? null : ci.Child.Src;
                        if (child == null || child.Cls != "ItemRevision") { sd.Errors.Add("A child is missing or not an item revision"); continue; }
                        Occ occ = bvr.Occs.FirstOrDefault(x => !used.Contains(x) && x.Rev.R("items_tag") == child.R("items_tag"));
                        if (occ == null) bvr.Occs.Add(occ = new Occ());
                        occ.Rev = child;
                        used.Add(occ);
                        foreach (var a in (ci.OccInfo == null ? null : ci.OccInfo.AttrsToSet) ?? new AttributesInfo[0])
                        {
                            if (a == null) continue;
                            if (occAttrs == null || !occAttrs.Contains(a.Name ?? "")) sd.Errors.Add("Unknown occurrence attribute " + a.Name);
                            else occ.A[a.Name] = a.Value ?? "";
                        }
                    }
                    if (complete) bvr.Occs.RemoveAll(x => !used.Contains(x));
                    bvr.P["last_mod_date"] = DateTime.Now;
                    sd.Upd(bvr); sd.Upd(parent); sd.Upd(parent.R("items_tag"));
                }
                return new CreateOrUpdateRelativeStructureResponse();
            });
        }
    }
}

namespace Teamcenter.Services.Strong.Cad._2007_01.StructureManagement
{
    public class GetRevisionRulesResponse { public RevisionRuleInfo[] Output; }
    public class RevisionRuleInfo { public RevisionRule RevRule; }
    public class CreateBOMWindowsInfo
    {
        public ModelObject ActiveAssemblyArrangement, ObjectForConfigure;
        public PSBOMView BomView;
        public Item Item;
        public ItemRevision ItemRev;
        public RevisionRuleConfigInfo RevRuleConfigInfo = new RevisionRuleConfigInfo();
    }
    public class RevisionRuleConfigInfo { public RevisionRuleEntryProps Props = new RevisionRuleEntryProps(); public RevisionRule RevRule; }
    public class RevisionRuleEntryProps
    {
        public DateTime Date;
        public ModelObject EndItem, EndItemRevision;
        public OverrideInfo[] OverrideFolders;
        public bool Today;
        public int UnitNo;
    }
    public class OverrideInfo { public ModelObject Folder, RuleEntry; }
    public class CreateBOMWindowsResponse { public CreateBOMWindowsOutput[] Output; }
    public class CreateBOMWindowsOutput { public BOMWindow BomWindow; public BOMLine BomLine; }
    public class RelativeStructureChildInfo { public ModelObject Child; public RelOccInfo OccInfo; }
    public class RelOccInfo { public AttributesInfo[] AttrsToSet; }
    public class AttributesInfo { public string Name, Value; }
    public class CreateOrUpdateRelativeStructureResponse { }
}

namespace Teamcenter.Services.Strong.Cad._2007_12.StructureManagement
{
    public class CreateOrUpdateRelativeStructureInfo2
    {
        public Teamcenter.Services.Strong.Cad._2007_01.StructureManagement.RelativeStructureChildInfo[] ChildInfo;
        public ModelObject Parent;
        public bool Precise;
    }
    public class CreateOrUpdateRelativeStructurePref2 { }
}

namespace Teamcenter.Services.Strong.Cad._2008_06.StructureManagement
{
    /// <summary>Only makes the namespace exist (imported by the plug-in, nothing used).</summary>
    public class __NsAnchor { }
}

namespace S8.Services.Strong.Bypass
{
    /// <summary>The session's bypass flag: while on (dba users only), the session may change any object, released ones too.</summary>
    public class S8SoaBypassServiceService
    {
        readonly Connection c;
        S8SoaBypassServiceService(Connection c) { this.c = c; }
        public static S8SoaBypassServiceService getService(Connection connection) { return new S8SoaBypassServiceService(connection); }

        public bool AskBypass()
        {
            try { return c.Call("S8-Bypass", "askBypass", (db, s, sd) => s != null && s.Bypass, false); }
            catch (Exception) { return false; }
        }

        public ServiceData SetBypass(bool on)
        {
            return c.Call("S8-Bypass", "setBypass", (db, s, sd) =>
            {
                if (on && !db.IsDba(s.User)) sd.Errors.Add(s.User.S("user_id") + " may not use bypass");
                else s.Bypass = on;
                return sd;
            });
        }
    }
}
