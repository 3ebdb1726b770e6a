/*
 * Reads title-block, signature-block and parts-list attributes from block references in the
 * current ZwCAD drawing, and looks up related data in Teamcenter through saved queries and site
 * preferences. getBTL, getQZL and getMXL each open a transaction on the working database and scan
 * the current space for references to a named block. They copy attribute text, keyed by tag, into
 * a BTLClass, a flag string or a list of MXLClass rows. sortbomlist then gives each row an item
 * type through initItemType, which getLOVProductType turns into a code string together with the
 * flag from getQZL. The getSearch methods find a saved query by name and run it with fixed field
 * labels, while getTCPreferences and getCorrespondItemID read a site preference and pick a value
 * from its key=value entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teamcenter.ClientX;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Services.Strong.Core._2010_04.DataManagement;
using Teamcenter.Schemas.Soa;

using Teamcenter.Soa.Exceptions;
using Teamcenter.Services.Strong.Query;
using Teamcenter.Services.Strong.Query._2006_03.SavedQuery;
using Teamcenter.Services.Strong.Query._2007_06.SavedQuery;
using System.Security.Cryptography;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ImanQuery = Teamcenter.Soa.Client.Model.Strong.ImanQuery;
using ZwSoft.ZwCAD.ApplicationServices;

namespace HelloTeamcenter.hello
{
    /// <summary>
    /// Instance state is the editor, the reused BOM list and the last title block read; the static
    /// loginuser is shared by every instance.
    /// </summary>
    class Tool
    {
        /// <summary>
        /// Cleared and refilled by each getMXL call and returned by reference, so a list a caller
        /// got earlier is emptied by the next call.
        /// </summary>
        private List<MXLClass> bomlist = new List<MXLClass>();
        /// <summary>
        /// Captured once when a Tool is constructed, so messages keep going to that document's
        /// command line even if another document becomes active later; construction reads
        /// MdiActiveDocument, so a document must be active at that moment.
        /// </summary>
        Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Holds the result of the latest getBTL call; getBTL replaces it with a fresh object
        /// before reading.
        /// </summary>
        BTLClass btlinfo;
        /// <summary>
        /// Static, so one user value is shared by every Tool instance and read or set through
        /// Loginuser.
        /// </summary>
        private static Teamcenter.Soa.Client.Model.Strong.User loginuser;
        //3. Get the BTL
        public BTLClass getBTL(string btlname)
        {
            // A fresh object per call, so values from a previous drawing never carry over; tags
            // absent from the block leave their fields at BTLClass's defaults.
            btlinfo = new BTLClass();
            //.................get BTL...................
            Database db = HostApplicationServices.WorkingDatabase;
            // Every object below is opened ForRead, so the transaction only reads the drawing.
            Transaction t = db.TransactionManager.StartTransaction();
            using (t)
            {
                //获取块表
                BlockTable bt = t.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                //如果包含指定的图块
                if (bt.Has(btlname))
                {
                    // Only the current space is scanned, so references placed in other spaces or
                    // layouts are not found.
                    BlockTableRecord space = t.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in space)
                    {
                        Entity entity = t.GetObject(id, OpenMode.ForRead) as Entity;
                        // Matches on the runtime type name, so only BlockReference itself passes,
                        // not types derived from it.
                        if (entity.GetType().Name == "BlockReference")
                        {
                            BlockReference block = (BlockReference)entity;
                            // If several references use the same block, each is read into the same
                            // btlinfo in scan order, so the last one's value wins for each tag it
                            // carries.
                            if (block.Name == btlname)
                            {
                                ed.WriteMessage("块名称：" + block.Name + "\n");
                                //判断图块是否有属性和不为空
                                if (block.AttributeCollection.Count != 0)
                                {
                                    foreach (ObjectId ids in block.AttributeCollection)
                                    {
                                        // AttributeReference derives from DBText, so the casts
                                        // below read its TextString.
                                        AttributeReference attribinfo = (AttributeReference)t.GetObject(ids, OpenMode.ForRead);
                                        if (attribinfo.Tag == "图号")
                                        {
                                            btlinfo.Item_id = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "零/部件名称")
                                        {
                                            btlinfo.Item_name = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "项目-产品名称")
                                        {
                                            btlinfo.Projectname = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "代号")
                                        {
                                            btlinfo.Partnumber = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "比例")//图纸专用不是件据专用
                                        {
                                            btlinfo.Proportion = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "图幅")
                                        {
                                            btlinfo.Mapsheet = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "版本")
                                        {
                                            btlinfo.Item_revision_id = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "重量")
                                        {
                                            btlinfo.Weight = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "材料牌号")
                                        {
                                            btlinfo.Materialgrade = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "共几页")//图纸专用不是件据专用
                                        {
                                            btlinfo.Allpage = ((DBText)attribinfo).TextString;
                                            // Only an empty string is replaced by "1"; whitespace
                                            // text is kept as it is.
                                            if (btlinfo.Allpage == "")
                                                btlinfo.Allpage = "1";
                                        }
                                        else if (attribinfo.Tag == "第几页")//图纸专用不是件据专用
                                        {
                                            btlinfo.Pagenumber = ((DBText)attribinfo).TextString;
                                            // Same rule as the page count: an unfilled block reads
                                            // as page 1 of 1.
                                            if (btlinfo.Pagenumber == "")
                                                btlinfo.Pagenumber = "1";
                                        }
                                    }
                                }
                            }//BLOCK
                        }//entity
                    }//foreach
                }
                // Committing ends the transaction; nothing was opened for write, so the drawing is
                // unchanged.
                t.Commit();
            }
            // A non-null object comes back even when the block is missing, so callers must check
            // its fields rather than test for null.
            return btlinfo;
        }
        //4.GET QZL
        public string getQZL(string qzlname)
        {
            // Stays empty unless a matching reference has an attribute tagged "校核"; the only other
            // value it can take is the "非核岛" string that getLOVProductType tests for its hedao
            // argument.
            string result = "";
            //新建数据库对象
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction t = db.TransactionManager.StartTransaction();
            using (t)
            {
                //获取块表
                BlockTable bt = t.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                //如果包含指定的图块
                if (bt.Has(qzlname))
                {
                    BlockTableRecord space = t.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                    // Same scan as getBTL, but only the presence of a tag matters here.
                    foreach (ObjectId id in space)
                    {
                        Entity entity = t.GetObject(id, OpenMode.ForRead) as Entity;
                        if (entity.GetType().Name == "BlockReference")
                        {
                            BlockReference block = (BlockReference)entity;
                            if (block.Name == qzlname)
                            {
                                ed.WriteMessage("块名称：" + block.Name + "\n");
                                //判断图块是否有属性和不为空
                                if (block.AttributeCollection.Count != 0)
                                {
                                    foreach (ObjectId ids in block.AttributeCollection)
                                    {
                                        AttributeReference attribinfo = (AttributeReference)t.GetObject(ids, OpenMode.ForRead);
                                        // The attribute's text is never read, and a second hit
                                        // just sets the same value again.
                                        if (attribinfo.Tag == "校核")
                                        {
                                            result = "非核岛";
                                        }
                                    }
                                }
                            }//if
                        }//if
                    }//foreach
                }
                t.Commit();
            }
            return result;
        }

        public List<MXLClass> getMXL(string mxlname)
        {
            // Reset once per call, so rows from every matching reference in this call accumulate
            // while rows from earlier calls are dropped.
            bomlist.Clear();
            //.................get BOM...................
            //新建数据库对象
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction t = db.TransactionManager.StartTransaction();
            using (t)
            {
                //获取块表
                BlockTable bt = t.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                //如果包含指定的图块
                if (bt.Has(mxlname))
                {
                    BlockTableRecord space = t.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in space)
                    {
                        Entity entity = t.GetObject(id, OpenMode.ForRead) as Entity;
                        // Unlike getBTL, each matching reference becomes its own row instead of
                        // overwriting one shared object.
                        if (entity.GetType().Name == "BlockReference")
                        {
                            BlockReference block = (BlockReference)entity;
                            if (block.Name == mxlname)
                            {
                                ed.WriteMessage("块名称：" + block.Name + "\n");
                                //判断图块是否有属性和不为空
                                if (block.AttributeCollection.Count != 0)
                                {
                                    //获取块参照的每一个关联属性的集合
                                    IEnumerator attColl = block.AttributeCollection.GetEnumerator();
                                    // One row per block reference: all attributes of that
                                    // reference fill this object, and it is added even if none of
                                    // its tags matched.
                                    MXLClass bominfo = new MXLClass();
                                    while (attColl.MoveNext())
                                    {
                                        ObjectId ids = (ObjectId)attColl.Current;
                                        AttributeReference attribinfo = (AttributeReference)t.GetObject(ids, OpenMode.ForRead);
                                        if (attribinfo.Tag == "序号")
                                        {
                                            bominfo.Index = ((DBText)attribinfo).TextString;
                                            // An empty or non-numeric 序号 leaves Index_num at 0, as
                                            // a row without that tag has, and the read goes on.
                                            int index_num;
                                            int.TryParse(bominfo.Index, out index_num);
                                            bominfo.Index_num = index_num;
                                        }
                                        else if (attribinfo.Tag == "图号")
                                        {
                                            bominfo.Item_id = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "代号")
                                        {
                                            bominfo.Partnumber = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "名称")
                                        {
                                            bominfo.Name = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "DESCRIPTION")
                                        {
                                            bominfo.Object_desc = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "数量")
                                        {
                                            bominfo.Count = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "材料")
                                        {
                                            bominfo.Material = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "单重")
                                        {
                                            bominfo.Perweight = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "总重")
                                        {
                                            bominfo.Tolweight = ((DBText)attribinfo).TextString;
                                        }
                                        else if (attribinfo.Tag == "备注")
                                        {
                                            bominfo.Memo = ((DBText)attribinfo).TextString;
                                        }
                                    }
                                    // Rows are appended in the order the current space yields the
                                    // references, not by 序号; sortbomlist reorders them.
                                    bomlist.Add(bominfo);
                                }
                            }//if
                        }//if
                    }//foreach
                }
                t.Commit();
            }
            // Returns the bomlist field itself, not a copy.
            return bomlist;
        }

        /// <summary>
        /// Mutates the list passed in: it sets every row's Itemtype, sorts the list in place with
        /// SortMXL and returns the same list object.
        /// </summary>
        public List<MXLClass> sortbomlist(List<MXLClass> sortbomlist)
        {
            for (int i = 0; i < sortbomlist.Count; i++)
            {
                // initItemType calls IndexOf on Item_id, so a row whose Item_id is null makes this
                // throw; Material may be any string.
                sortbomlist[i].Itemtype = initItemType(sortbomlist[i].Item_id, sortbomlist[i].Material);
            }
            // List.Sort is not stable, so rows that SortMXL ranks equal may change their relative
            // order.
            sortbomlist.Sort(new SortMXL());
            return sortbomlist;
        }

        //3.2 结合项目的具体情况判断传入对象的ItemType
        public string initItemType(string item_id, string material)
        {
            // Classifies an item ID. An ID containing "DR" is judged by the characters after its
            // first "DR", and any other ID by its leading prefix; "" is returned when no rule
            // matches.
            string result = "";
            // IndexOf finds the first "DR", so "ADR1DR8" gives pos 1 and sub "1DR8".
            int pos = item_id.IndexOf("DR"); ed.WriteMessage("pos: " + pos + "\n");
            if (pos >= 0)
            {
                string sub = item_id.Substring(pos + 2);
                ed.WriteMessage("sub :" + sub + "\n");
                char[] aaa = sub.ToCharArray();
                // A leading '8' after DR, with "CG-" anywhere in the ID, gives D5PruchasePart,
                // e.g. "CG-DR801". A leading '8' without "CG-" falls through to the scan below.
                if (aaa.Length > 0 && aaa[0].ToString() == "8")
                {
                    ed.WriteMessage("是否含有CG-：" + item_id.Contains("CG-").ToString());
                    if (item_id.Contains("CG-"))
                    {
                        result = "D5PruchasePart";
                        return result;
                    }
                }
                // Returns at the first character that is not '0': D5AsmPart when material is
                // "装配件", otherwise D5Part. E.g. sub "0030" stops at '3', and sub "8001" stops at
                // once on '8'; letters count as non-zero too.
                foreach (char chr in aaa)
                {
                    if (chr.ToString() == "0")
                        continue;
                    else
                    {
                        if (material == "装配件")
                        {
                            result = "D5AsmPart";
                            return result;
                        }
                        else
                        {
                            result = "D5Part";
                            return result;
                        }
                    }
                }
                // Reached only when sub is empty or all '0', e.g. "XDR000". With material "装配件"
                // the result is D5Product; with any other material it stays "".
                if (material == "装配件" && aaa.Length == sub.Length)
                {
                    result = "D5Product";
                }
            }
            else
            {
                // Without "DR", the prefixes "104" or "105" give D5StdFasteners, "TC" gives
                // D5CommonParts and anything else gives D5Part; the prefix checks are
                // case-sensitive.
                if (item_id.StartsWith("104") || item_id.StartsWith("105"))
                    result = "D5StdFasteners";//external standard
                else if (item_id.StartsWith("TC"))
                    result = "D5CommonParts"; //external common
                else
                    result = "D5Part";
            }
            return result;
        }

        public string getLOVProductType(string item_id, string itemtype, string hedao)
        {
            // Maps the item type plus the flag from getQZL to a code string. hedao equal to "非核岛"
            // selects the odd-numbered code of each pair (117, 115, 113), and any other value, ""
            // included, selects the even one. Unknown types return "".
            string result = "";
            if (itemtype == "D5Product")
            {
                if (hedao == "非核岛")
                    result = "117";
                else
                    result = "116";
            }
            else if (itemtype == "D5AsmPart")
            {
                if (hedao == "非核岛")
                    result = "115";
                else
                    result = "114";
            }
            else if (itemtype == "D5Part")
            {
                if (hedao == "非核岛")
                    result = "113";
                else
                    result = "112";
            }
            else if (itemtype == "D5StdFasteners")
            {
                // Only the "104" prefix is tested, so any other ID, including one starting with
                // "105", gets "105".
                if (item_id.StartsWith("104"))
                    result = "104";
                else
                    result = "105";
            }
            else if (itemtype == "D5CommonParts")
            {
                // Likewise, the "120" prefix gives "120" and every other ID gives "121".
                if (item_id.StartsWith("120"))
                    result = "120";
                else
                    result = "121";
            }
            return result;
        }

        /// <summary>
        /// Runs the saved query named "D5Item ID" with the ID as its only criterion and returns its
        /// result set. It returns null when the queries cannot be listed, the query is not found or
        /// it fails to run.
        /// </summary>
        public SavedQueryResults getSearchItem(string item_id)     //搜索条件组件ID
        {
            ImanQuery savedQuery = null;
            // Each call fetches the service again on the connection Session currently holds.
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());
            GetSavedQueriesResponse myqueries = new GetSavedQueriesResponse();
            try
            {
                // Retrieve the SavedQuery object for operation
                myqueries = queryService.GetSavedQueries();
                // An empty list only prints a message; the loop then finds nothing and the null
                // check below returns null.
                if (myqueries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int i = 0; i < myqueries.Queries.Length; i++)
                {
                    // The name match is exact and case-sensitive, and the first query with that
                    // name is used.
                    if (myqueries.Queries[i].Name.Equals("D5Item ID"))
                    {
                        savedQuery = myqueries.Queries[i].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }

            if (savedQuery == null)
            {
                ed.WriteMessage("There is not an 'D5Item ID' query.\n");
                return null;
            }
            SavedQueryResults results = new SavedQueryResults();
            try
            {

                SavedQueryInput[] savedQueryInput0 = new SavedQueryInput[1];
                savedQueryInput0[0] = new SavedQueryInput();
                savedQueryInput0[0].Query = savedQuery;
                // Entries and Values are parallel arrays: each value is matched to the field label
                // at the same position, so the labels must equal the saved query's field names on
                // the server.
                savedQueryInput0[0].Entries = new string[] { "零组件 ID" };
                savedQueryInput0[0].Values = new string[] { item_id };
                ExecuteSavedQueriesResponse results0;
                results0 = queryService.ExecuteSavedQueries(savedQueryInput0);
                // One input was sent, so its results are at index 0.
                results = results0.ArrayOfResults[0];
                ed.WriteMessage("Found Items:" + results.NumOfObjects + "\n");
                return results;
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Same steps as the single-ID overload, but with the "D5SearchForItem" query and four
        /// criteria.
        /// </summary>
        public SavedQueryResults getSearchItem(string item_id, string name, string type, string owner) //(1 item in MRT)搜索条件类型、所有权用户、零组件 ID、名称
        {
            ImanQuery savedQuery = null;
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());
            GetSavedQueriesResponse myqueries = new GetSavedQueriesResponse();
            try
            {
                // Retrieve the SavedQuery object for operation
                myqueries = queryService.GetSavedQueries();
                if (myqueries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int i = 0; i < myqueries.Queries.Length; i++)
                {
                    if (myqueries.Queries[i].Name.Equals("D5SearchForItem"))
                    {
                        savedQuery = myqueries.Queries[i].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }

            if (savedQuery == null)
            {
                ed.WriteMessage("There is not an 'D5SearchForItem' query.\n");
                return null;
            }
            //Execute the saved query
            SavedQueryResults results = new SavedQueryResults();
            try
            {
                SavedQueryInput[] savedQueryInput0 = new SavedQueryInput[1];
                savedQueryInput0[0] = new SavedQueryInput();
                savedQueryInput0[0].Query = savedQuery;
                savedQueryInput0[0].Entries = new String[] { "名称", "零组件 ID", "类型", "所有权用户" };
                // Values line up with the labels above: name, then ID, type and owner, which
                // differs from the parameter order.
                savedQueryInput0[0].Values = new String[] { name, item_id, type, owner };
                ExecuteSavedQueriesResponse results0;
                results0 = queryService.ExecuteSavedQueries(savedQueryInput0);
                results = results0.ArrayOfResults[0];
                ed.WriteMessage("Found Items:" + results.NumOfObjects + "\n");
                return results;
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Lists users through "D5SearchForUser" and takes no caller input.
        /// </summary>
        public SavedQueryResults getSearchUser()//搜索条件用户、登陆ID
        {
            ImanQuery savedQuery = null;
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());
            GetSavedQueriesResponse myqueries = new GetSavedQueriesResponse();
            try
            {
                // Retrieve the SavedQuery object for operation
                myqueries = queryService.GetSavedQueries();
                if (myqueries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int i = 0; i < myqueries.Queries.Length; i++)
                {
                    if (myqueries.Queries[i].Name.Equals("D5SearchForUser"))
                    {
                        savedQuery = myqueries.Queries[i].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }

            if (savedQuery == null)
            {
                ed.WriteMessage("There is not an 'D5SearchForUser' query.\n");
                return null;
            }
            //Execute the saved query and print the result
            SavedQueryResults results = new SavedQueryResults();
            try
            {

                SavedQueryInput[] savedQueryInput0 = new SavedQueryInput[1];
                savedQueryInput0[0] = new SavedQueryInput();
                savedQueryInput0[0].Query = savedQuery;
                savedQueryInput0[0].Entries = new String[] { "用户 ID" };
                // Passes "*" as a wildcard for the user ID field, so the query matches every user
                // ID.
                savedQueryInput0[0].Values = new String[] { "*" };
                ExecuteSavedQueriesResponse results0;
                results0 = queryService.ExecuteSavedQueries(savedQueryInput0);
                results = results0.ArrayOfResults[0];
                ed.WriteMessage("Found Users:" + results.NumOfObjects + "\n");
                return results;
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Looks up objects of type "D5MaterialGrade" whose name equals the given grade, using
        /// "D5SearchForType".
        /// </summary>
        public SavedQueryResults getSearchType(string d5MaterialGrades)    //(1 item in MRT)搜索条件名称
        {
            ImanQuery savedQuery = null;
            SavedQueryService queryService = SavedQueryService.getService(Session.getConnection());
            GetSavedQueriesResponse myqueries = new GetSavedQueriesResponse();
            try
            {
                // Retrieve the SavedQuery object for operation
                myqueries = queryService.GetSavedQueries();
                if (myqueries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int i = 0; i < myqueries.Queries.Length; i++)
                {
                    if (myqueries.Queries[i].Name.Equals("D5SearchForType"))
                    {
                        savedQuery = myqueries.Queries[i].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }

            if (savedQuery == null)
            {
                ed.WriteMessage("There is not an 'D5SearchForType' query.\n");
                return null;
            }
            //Execute the saved query
            SavedQueryResults results = new SavedQueryResults();
            try
            {

                SavedQueryInput[] savedQueryInput0 = new SavedQueryInput[1];
                savedQueryInput0[0] = new SavedQueryInput();
                savedQueryInput0[0].Query = savedQuery;
                savedQueryInput0[0].Entries = new String[] { "名称", "类型" };
                savedQueryInput0[0].Values = new String[] { d5MaterialGrades, "D5MaterialGrade" }; //类型名称
                ExecuteSavedQueriesResponse results0;
                results0 = queryService.ExecuteSavedQueries(savedQueryInput0);
                results = results0.ArrayOfResults[0];
                ed.WriteMessage("Found Type:" + results.NumOfObjects + "\n");
                return results;
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException e)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads one preference at site scope and returns a Hashtable with a single entry that maps
        /// the preference name to its string values.
        /// </summary>
        public Hashtable getTCPreferences(string prefername)
        {
            Hashtable ht = new Hashtable();
            SessionService ss = SessionService.getService(Session.getConnection());

            Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames[] snp = new Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames[1];

            Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames snp1 = new Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames();

            snp1.Names = new String[] { prefername };
            // Only the site scope is requested, so values of the same preference at other scopes
            // are not read.
            snp1.Scope = "site";
            snp[0] = snp1;
            Teamcenter.Services.Strong.Core._2007_01.Session.MultiPreferencesResponse mpr = ss.GetPreferences(snp);
            Teamcenter.Services.Strong.Core._2007_01.Session.ReturnedPreferences[] rpref = mpr.Preferences;
            // When nothing comes back, the requested name maps to an empty array. Otherwise the
            // key is the name the server returned, and only the first returned preference is kept.
            if (rpref.Length == 0)
                ht.Add(prefername, new String[0]);
            else
                ht.Add(rpref[0].Name,rpref[0].Values);
            return ht;
        }

        /// <summary>
        /// Treats each string as "key=value" and returns the value whose key equals type, or ""
        /// when the array is empty or has no such key. E.g. type "D5Part" with
        /// {"D5Part=ABC","D5AsmPart=XYZ"} gives "ABC".
        /// </summary>
        public string getCorrespondItemID(string type,string[] tempprevalues)
        {
            string result="";
            Hashtable htree = new Hashtable();
            for (int i = 0; i < tempprevalues.Length; i++)
            {
                string temp = tempprevalues[i];
                // Only the text up to the second '=' is kept as the value ("a=b=c" gives "b"), and
                // an entry with no '=' makes xx[1] throw IndexOutOfRangeException.
                string[] xx = temp.Split(new char[1] { '=' });
                // Hashtable.Add throws ArgumentException for a repeated key, so each key may
                // appear only once in the array; keys are compared case-sensitively.
                htree.Add(xx[0].ToString(),xx[1].ToString());
            }
            if (htree.Count<=0)
                result= "";
            else{
                if (htree.ContainsKey(type))
            {
              result= (string)htree[type];
            }
            }
            return result;
        }

        /// <summary>
        /// Static property over loginuser, so every Tool instance sees whichever user was stored
        /// last.
        /// </summary>
        public static Teamcenter.Soa.Client.Model.Strong.User Loginuser
        {
            get { return Tool.loginuser; }
            set { Tool.loginuser = value; }
        }
    }
}
