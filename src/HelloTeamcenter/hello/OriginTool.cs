/*
 * Reads and writes attribute values on named block references in the active ZwCAD drawing, lays
 * out parts-list rows as new block references, and calls Teamcenter through the SOA client session
 * for saved queries, site preferences and dataset downloads. The title-block and parts-list
 * readers load configured tables from OriginReadXml, then overwrite entries with tag values found
 * on matching references in the current space. getItemType resets the instance field itemtype and
 * lets the recursive rule walk overwrite it before returning it. Most drawing work opens its own
 * transaction and disposes it in finally, so a thrown exception commits nothing from that
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using Teamcenter.Services.Strong.Query;
using Teamcenter.Schemas.Soa._2006_03.Exceptions;
using Teamcenter.ClientX;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using System.IO;

namespace HelloTeamcenter.hello
{
    /// <summary>
    /// Each public method works on the drawing or Teamcenter session that is current when it runs.
    /// The only per-instance state is the editor captured at construction and the itemtype slot
    /// used by the rule walk.
    /// </summary>
    class OriginTool
    {
        /// <summary>
        /// Captured once when the instance is built, so messages keep going to that document's
        /// command line even if another document becomes active later. If no document is active at
        /// construction, reading Editor from a null document throws.
        /// </summary>
        private Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Result slot for getItemType. It is set to the rule's default type, then overwritten by
        /// getTypeByRule whenever the walk reaches a position with a non-empty type. It keeps its
        /// last value between calls.
        /// </summary>
        private string itemtype = "";

        /// <summary>
        /// Static, so the same user is seen through every OriginTool instance and outlives any
        /// single instance.
        /// </summary>
        private static Teamcenter.Soa.Client.Model.Strong.User loginuser;

        public static Teamcenter.Soa.Client.Model.Strong.User Loginuser
        {
            get { return OriginTool.loginuser; }
            set { OriginTool.loginuser = value; }
        }

        /// <summary>
        /// 获取标题栏中的属性信息
        /// </summary>
        public OriginBTL GetTitleInfo(String filepath,String btlname)
        {
            OriginBTL btlinfo = new OriginBTL();
            OriginReadXml originreadxml = new OriginReadXml();

            // Loads the configured title-block tables for btlname from the XML at filepath. A null
            // result ends the method before any transaction is opened.
            btlinfo=originreadxml.OriginReadBTL(filepath, btlname);

            if (btlinfo == null) return null;

            // Reads HostApplicationServices.WorkingDatabase, which need not be the database of the
            // document whose editor ed was taken from.
            Database database = HostApplicationServices.WorkingDatabase;
            Transaction transaction = database.TransactionManager.StartTransaction();
            try
            {
                BlockTable blocktable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;

                // Without a definition named btlname there can be no references to it, so the scan
                // is skipped and the configured tables come back unchanged.
                if (blocktable.Has(btlname))
                {
                    // Only the current space is scanned. A title block placed in another layout,
                    // or in model space while a layout is current, is not read.
                    BlockTableRecord record = transaction.GetObject(database.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext();)
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)transaction.GetObject(entid, OpenMode.ForRead);

                        // Compares the runtime type name exactly, so an entity whose class derives
                        // from BlockReference reports its own name and is skipped.
                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == btlname)
                            {
                                ed.WriteMessage("块名称：" + br.Name + "\n");
                                
                                if (br.AttributeCollection.Count != 0)
                                {
                                    IEnumerator attcol = br.AttributeCollection.GetEnumerator();
                                    while (attcol.MoveNext())
                                    {
                                        ObjectId attId = (ObjectId)attcol.Current;
                                        AttributeReference attref = (AttributeReference)transaction.GetObject(attId, OpenMode.ForRead);

                                        // Btldatatable only takes values for tags it already lists
                                        // from the XML, while Btlinfotable collects every tag.
                                        // When several references of the block exist, the later
                                        // one in space order wins: two references carrying tag X
                                        // with values A then B leave B.
                                        if (btlinfo.Btldatatable.ContainsKey(attref.Tag))
                                        {
                                            btlinfo.Btldatatable = TableHasKey(btlinfo.Btldatatable, attref.Tag, attref.TextString);
                                        }
                                        btlinfo.Btlinfotable = TableHasKey(btlinfo.Btlinfotable, attref.Tag, attref.TextString);
                                    }
                                }
                            }
                        }

                    }
                }

                // Committing a read-only transaction changes nothing in the drawing. The finally
                // below disposes it whether or not an exception was thrown.
                transaction.Commit();
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
            return btlinfo;
        }

        /// <summary>
        /// 根据配置表文本属性值，修改图框对应属性的值
        /// </summary>
        public void SetTitleInfo(String btlname, Hashtable tempvaluetable)
        {
            Database database = HostApplicationServices.WorkingDatabase;
            Transaction transaction = database.TransactionManager.StartTransaction();

            try
            {
                // The block table and current space are opened for write, and each entity in the
                // space is then opened for write as it is visited, whether or not it turns out to
                // be a matching reference.
                BlockTable blocktable = transaction.GetObject(database.BlockTableId, OpenMode.ForWrite) as BlockTable;

                if (blocktable.Has(btlname))
                {
                    BlockTableRecord record = transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext();)
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)transaction.GetObject(entid, OpenMode.ForWrite) as Entity;

                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == btlname)
                            {
                                ed.WriteMessage("块名称：" + br.Name + "\n");

                                if (br.AttributeCollection.Count != 0)
                                {
                                    IEnumerator attcol = br.AttributeCollection.GetEnumerator();
                                    while (attcol.MoveNext())
                                    {
                                        ObjectId attId = (ObjectId)attcol.Current;
                                        AttributeReference attref = (AttributeReference)transaction.GetObject(attId, OpenMode.ForWrite);

                                        // Matching is by exact tag string against the table keys.
                                        // Tags with no key keep their text, and keys with no tag
                                        // are ignored.
                                        if (tempvaluetable.Contains(attref.Tag.ToString()))
                                        {
                                                // A key that is present with a null value throws on
                                                // ToString here. The finally then disposes the
                                                // uncommitted transaction, so none of this call's
                                                // changes are kept.
                                                ed.WriteMessage("设置" + attref.Tag.ToString() + "\t" + tempvaluetable[attref.Tag.ToString()].ToString() + "\n");
                                                attref.TextString = tempvaluetable[attref.Tag.ToString()].ToString();
                                        } 
                                            
                                    }
                                    
                                }
                            }
                        }

                    }
                    // The modal box appears only when the block definition exists, and it appears
                    // before Commit. The changes are therefore committed only after the user
                    // closes it.
                    System.Windows.Forms.MessageBox.Show("属性同步结束！", "提示");
                }

                // Commit makes the TextString assignments permanent. Without it, disposing the
                // transaction would discard every change made above.
                transaction.Commit();
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
        }

        /// <summary>
        /// Same tag-for-tag update as SetTitleInfo, but with no message box at the end, so no user
        /// interaction is needed.
        /// </summary>
        public void SetTitleInfo_v1(String btlname, Hashtable tempvaluetable)
        {
            Database database = HostApplicationServices.WorkingDatabase;
            Transaction transaction = database.TransactionManager.StartTransaction();

            try
            {
                BlockTable blocktable = transaction.GetObject(database.BlockTableId, OpenMode.ForWrite) as BlockTable;

                if (blocktable.Has(btlname))
                {
                    BlockTableRecord record = transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext(); )
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)transaction.GetObject(entid, OpenMode.ForWrite) as Entity;

                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == btlname)
                            {
                                ed.WriteMessage("块名称：" + br.Name + "\n");

                                if (br.AttributeCollection.Count != 0)
                                {
                                    IEnumerator attcol = br.AttributeCollection.GetEnumerator();
                                    while (attcol.MoveNext())
                                    {
                                        ObjectId attId = (ObjectId)attcol.Current;
                                        AttributeReference attref = (AttributeReference)transaction.GetObject(attId, OpenMode.ForWrite);

                                        if (tempvaluetable.Contains(attref.Tag.ToString()))
                                        {
                                            ed.WriteMessage("设置" + attref.Tag.ToString() + "\t" + tempvaluetable[attref.Tag.ToString()].ToString() + "\n");
                                            attref.TextString = tempvaluetable[attref.Tag.ToString()].ToString();



                                        }

                                    }

                                }
                            }
                        }

                    }
                }

                transaction.Commit();
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
        }

        /// <summary>
        /// 替换hashtable中存在的key
        /// </summary>
        public Hashtable TableHasKey(Hashtable target, object key, object value)
        {
            // Hashtable.Add throws on an existing key, so the old entry is removed first.
            if (target.Contains(key))
            {
                target.Remove(key);
            }
            target.Add(key, value);

            return target;


        }
       
        /// <summary>
        /// 获取明细栏信息 返回 列表
        /// </summary>
        public List<OriginMXL> GetMXLInfo(String filepath, String mxlname)
        {
            // Collects one OriginMXL per matching reference that has attributes. A missing block
            // definition or no matching reference gives an empty list, never null.
            List<OriginMXL> mxlinfolist = new List<OriginMXL>();

            Database database = HostApplicationServices.WorkingDatabase;
            Transaction transaction = database.TransactionManager.StartTransaction();
            try
            {
                BlockTable blocktable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;

                if (blocktable.Has(mxlname))
                {
                    BlockTableRecord record = transaction.GetObject(database.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext(); )
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)transaction.GetObject(entid, OpenMode.ForRead) as Entity;

                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == mxlname)
                            {
                                ed.WriteMessage("块名称：" + br.Name + "\n");

                                if (br.AttributeCollection.Count != 0)
                                {
                                    IEnumerator attcol = br.AttributeCollection.GetEnumerator();
                                    OriginMXL mxlinfo = new OriginMXL();
                                    OriginReadXml originreadxml = new OriginReadXml();

                                    // The XML is read again for each reference. Every list entry
                                    // therefore gets its own tables, instead of sharing one set
                                    // that later references would overwrite.
                                    mxlinfo = originreadxml.OriginReadMXL(filepath);

                                    while (attcol.MoveNext())
                                    {
                                        ObjectId attId = (ObjectId)attcol.Current;
                                        AttributeReference attref = (AttributeReference)transaction.GetObject(attId, OpenMode.ForRead);

                                        // As in GetTitleInfo, the data table only takes configured
                                        // tags, and the info table takes every tag of this
                                        // reference.
                                        if (mxlinfo.Mxldatatable.ContainsKey(attref.Tag))
                                        {
                                            mxlinfo.Mxldatatable = TableHasKey(mxlinfo.Mxldatatable, attref.Tag, attref.TextString);
                                        }

                                        mxlinfo.Mxlinfotable = TableHasKey(mxlinfo.Mxlinfotable, attref.Tag, attref.TextString);
                                    }
                                    // References without attributes never reach this point and
                                    // contribute no entry.
                                    mxlinfolist.Add(mxlinfo);
                                }
                            }
                        }
                        
                    }
                }

                transaction.Commit();
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
            return mxlinfolist;
        }

        /// <summary>
        /// 插入标准明细栏
        /// </summary>
        /// <param name="bomMsgBeanList">明细栏行数据</param>
        public bool insertBomMXL(List<BomMsgBean> bomMsgBeanList)
        {
            // Returns true only after every page has been filled. A cancelled point pick returns
            // false, but rows committed on earlier pages stay in the drawing.
            bool flag = false;
            // Row block name; each BOM line becomes one reference to it.
            String mxl_01 = "1-明细栏填写内容";
            // Header block name; one reference is placed for each page that needs a new insertion
            // point.
            String mxl_02 = "1-明细栏表头";
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // This local editor shadows the field, so prompts and messages go to the document
            // active when this method runs.
            Editor ed = doc.Editor;

            List<Point3d> p3dlist = new List<Point3d>();
            Transaction tran = db.TransactionManager.StartTransaction();
            try
            {
                ed.WriteMessage("删除明细栏 mxl \n");
                // A one-entry filter on DXF group 2, the block name, selects the references to the
                // named block. The same array is reused below with the header name in slot 0.
                TypedValue[] typevalue = new TypedValue[1];
                typevalue.SetValue(new TypedValue((int)DxfCode.BlockName, mxl_01), 0);
                SelectionFilter sf = new SelectionFilter(typevalue);
                PromptSelectionResult psr = ed.SelectAll(sf);
                // When nothing matches, SelectAll's status is not OK and the erase loop is
                // skipped.
                if (psr.Status == PromptStatus.OK)
                {
                    SelectionSet ss = psr.Value;
                    ObjectId[] ids = ss.GetObjectIds();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        ObjectId objId = ids[i];
                        Entity ent = tran.GetObject(objId, OpenMode.ForWrite) as Entity;
                        ent.Erase();
                    }
                }
                

                typevalue.SetValue(new TypedValue((int)DxfCode.BlockName, mxl_02), 0);
                sf = new SelectionFilter(typevalue);
                psr = ed.SelectAll(sf);
                if (psr.Status == PromptStatus.OK)
                {
                    SelectionSet ss = psr.Value;
                    ObjectId[] ids = ss.GetObjectIds();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        ObjectId objId = ids[i];
                        Entity ent = tran.GetObject(objId, OpenMode.ForWrite) as Entity;
                        ent.Erase();
                    }
                }


                tran.Commit();
            }
            finally
            {
                if (tran != null) tran.Dispose();
            }

            tran = db.TransactionManager.StartTransaction();
            try
            {

                BlockTable blocktable = tran.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                ed.WriteMessage("获取明细栏 mxn \n");
                // Collects the insertion point of each header reference the current-space scan
                // still finds after the erase step. Each stored point becomes one page of rows
                // before the user is asked for a new point.
                if (blocktable.Has(mxl_02))
                {
                    BlockTableRecord record = tran.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext(); )
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)tran.GetObject(entid, OpenMode.ForRead) as Entity;
                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == mxl_02)
                            {
                                Point3d inspot = br.Position;

                                p3dlist.Add(inspot);

                                ed.WriteMessage("X="+inspot.X+" | Y="+inspot.Y+" | Z="+inspot.Z+"\n");

                            }
                        }

                    }
                }

                tran.Commit();
            }
            finally
            {
                if (tran != null) tran.Dispose();

            }

            // The lock is held for the whole insertion phase and released in finally, including on
            // the early return after a cancelled pick.
            DocumentLock doclock = doc.LockDocument();

            try
            {
                // index tracks the last BOM row placed and count the number of pages started.
                int index = 0;
                // The loop always runs one page, then continues while rows remain after index.
                // With 30 rows, page 0 places rows 0 to 28 and stops at 29 rows; 28 < 29
                // continues, page 1 places row 29, and 29 < 29 ends it. With an empty list the
                // first page still prompts and inserts a header, then 0 < -1 ends the loop.
                int count = 0;
                //循环行
                while (count == 0 || index < bomMsgBeanList.Count - 1)
                {
                    Point3d insertPoint = new Point3d(0,0,0);
                    //判断循环是第几页，灭页29行
                    if (count >= p3dlist.Count)
                    {
                        // Pages beyond the stored header positions need a new point. The user
                        // picks it, and a fresh header reference is inserted there with its
                        // definition's default attribute texts.
                        PromptPointResult jeget = null;
                        PromptPointOptions jeopt = new PromptPointOptions("");

                        jeopt.Message = "选取插入的点:";
                        //获取第一个点
                        jeget = ed.GetPoint(jeopt);
                        // A cancelled pick ends the insertion; no header or row is placed for it.
                        if (jeget.Status != PromptStatus.OK)
                            return flag;
                        insertPoint = jeget.Value;
                        ed.WriteMessage(" x="+ insertPoint.X + " y="+insertPoint.Y+" z="+insertPoint.Z);
                        tran = db.TransactionManager.StartTransaction();
                        try
                        {
                            BlockTable blocktable = tran.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                            // Without the header definition no header is drawn, but rows are still
                            // placed relative to the picked point.
                            if (blocktable.Has(mxl_02))
                            {
                                Point3d inspot = insertPoint;
                                BlockTableRecord space = tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false) as BlockTableRecord;
                                BlockTableRecord mydef = tran.GetObject(blocktable[mxl_02], OpenMode.ForRead, false) as BlockTableRecord;   

                                BlockReference mybr = new BlockReference(inspot, mydef.ObjectId);

                                        space.AppendEntity(mybr);
                                        tran.AddNewlyCreatedDBObject(mybr, true);

                                        // Passing null makes insertAttri copy each attribute
                                        // definition's own text, so the header shows its defaults.
                                        insertAttri(mybr, tran, db, null);

                                ed.Regen();
                                tran.Commit();
                            }
                        }
                        finally
                        {
                            if (tran != null) tran.Dispose();
                        }

                    }

                    else
                    {
                        // Reused header positions only receive rows; no new header is inserted at
                        // them.
                        insertPoint = p3dlist[count];
                    }
                    // i1 counts rows on the current page and drives both the vertical offset and
                    // the 29-row page break.
                    int i1 = 0;
                    // The first page starts at row 0. Later pages resume just after index, the
                    // last row placed.
                    for (int i = (index == 0 ? 0 : index +1); i < bomMsgBeanList.Count; i++)
                    {
                        index = i;

                        // Each row gets its own transaction and commit, so rows placed before a
                        // later failure stay in the drawing.
                        tran = db.TransactionManager.StartTransaction();
                        try
                        {
                            BlockTable blocktable = tran.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                            // When the row definition is missing, i1 never grows, so no page break
                            // happens and the loop runs index to the last row without drawing
                            // anything.
                            if (blocktable.Has(mxl_01))
                            {
                                i1++;
                                // Offsets are fixed. X gets 33.1/1000 = 0.0331, and Y gets
                                // 1400/100 (integer division, 14) minus 0.0224 plus 7 for each
                                // earlier row on the page. Example: a header at (0,0,0) puts row 1
                                // at (0.0331, 13.9776) and row 3 at (0.0331, 27.9776).
                                Point3d inspot = new Point3d(insertPoint.X + 33.1 / 1000, insertPoint.Y + 1400 / 100 - 22.4 / 1000+(i1-1) *(7.0), insertPoint.Z);
                                BlockTableRecord space = tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false) as BlockTableRecord;
                                BlockTableRecord mydef = tran.GetObject(blocktable[mxl_01], OpenMode.ForRead, false) as BlockTableRecord;

                                BlockReference mybr = new BlockReference(inspot, mydef.ObjectId);

                                space.AppendEntity(mybr);
                                tran.AddNewlyCreatedDBObject(mybr, true);
                                
                                // The reference is appended to the space and registered with the
                                // transaction before insertAttri creates its attributes from the
                                // BOM entry at index.
                                insertAttri(mybr, tran, db, bomMsgBeanList[index]);

                                // Regen runs once per row, so redraw work grows with the BOM
                                // length.
                                ed.Regen();
                                tran.Commit();
                            }
                        }
                        finally
                        {
                            if (tran != null) tran.Dispose();
                        }

                        //判断i1等于29的时候循环到下一页
                        if (i1 == 29)
                        {
                            // Breaking at 29 rows ends the page. The outer loop then moves to the
                            // next stored header point or asks for a new one.
                            break;
                        }
                    }


                    count++;
                }

            }
            finally
            {
                if (doclock != null) doclock.Dispose();

            }
            // Reached only when the loop ends without a cancelled pick. An exception skips it and
            // propagates after the lock is released.
            flag = true;
            return flag;
        }

        /// <summary>
        /// Creates one attribute reference on br for each attribute definition in its block
        /// definition. br must already be in a database and in tran, since each new reference is
        /// appended to it and registered with tran.
        /// </summary>
        public void insertAttri(BlockReference br,Transaction tran,Database db,BomMsgBean bean)
        {
            // Opens the definition through the caller's transaction. A definition without
            // attribute definitions leaves br untouched.
            BlockTableRecord bd =(BlockTableRecord)tran.GetObject(br.BlockTableRecord, OpenMode.ForRead);
            
            if (bd.HasAttributeDefinitions)
            {
                // 获得块参照的属性集合   
                AttributeCollection attris = br.AttributeCollection;
                // Iterates every entity ID in the definition; only attribute definitions produce
                // references.
                foreach (ObjectId objid in bd)
                {
                    // ObjectId.GetObject works through the top transaction, which here is the
                    // caller's tran.
                    DBObject obj = objid.GetObject(OpenMode.ForRead);
                    if (obj is Entity)
                    {
                        Entity ent = obj as Entity;
                        if (ent is AttributeDefinition)
                        {
                            AttributeDefinition attriDef = ent as AttributeDefinition;
                            if (attriDef != null)
                            {
                                // 将属性定义转换为属性参照
                                AttributeReference attri = new AttributeReference();
                                attri.SetDatabaseDefaults();
                                // SetAttributeFromBlock copies the definition's properties
                                // transformed by the reference's block transform. The Position
                                // line below sets the transformed location explicitly as well.
                                attri.SetAttributeFromBlock(attriDef, br.BlockTransform);
                                attri.Position = attriDef.Position.TransformBy(br.BlockTransform);
                                attri.Tag = attriDef.Tag;
                                // With a BOM entry, tags are matched exactly against six column
                                // names. A tag that matches none keeps what SetAttributeFromBlock
                                // set.
                                if (bean!=null)
                                {
                                    if (attri.Tag.Equals("序号"))
                                    {
                                        attri.TextString = bean.Index;
                                    }
                                    else if (attri.Tag.Equals("代号"))
                                    {
                                        attri.TextString = bean.CodeNo;
                                    }
                                    else if (attri.Tag.Equals("名称"))
                                    {
                                        attri.TextString = bean.Name;
                                    }
                                    else if (attri.Tag.Equals("数量"))
                                    {
                                        // Removes a literal ".0000" anywhere in the quantity, so
                                        // "3.0000" shows as "3" while "2.5000" stays unchanged. A
                                        // null Quantity throws.
                                        attri.TextString = bean.Quantity.Replace(".0000","");
                                    }
                                    else if (attri.Tag.Equals("材料"))
                                    {
                                        attri.TextString = bean.Material;
                                    }
                                    else if (attri.Tag.Equals("备注"))
                                    {
                                        attri.TextString = bean.Note;
                                    }

                                }
                                else
                                {
                                    // Header rows, where bean is null, show the definition's own
                                    // text.
                                    attri.TextString = attriDef.TextString;
                                }

                                
                                // Recomputes the alignment point against the database, so
                                // non-left-justified text lands where the definition puts it.
                                attri.AdjustAlignment(db);
                                // Appending ties the attribute to br, and AddNewlyCreatedDBObject
                                // registers it with tran. Both steps are needed for the attribute
                                // to be kept when the transaction commits.
                                attris.AppendAttribute(attri);
                                tran.AddNewlyCreatedDBObject(attri, true);
                            }
                        }
                    }
                }
            }
            

        }

        /// <summary>
        /// Walks the given record through tran and writes the text style name of each attribute
        /// definition it finds to the command line. Objects are only opened for read, and no value
        /// is changed.
        /// </summary>
        public void setBlockRefAttribute(BlockTableRecord modelSpace,Transaction tran, BomMsgBean bean)
        {
            ed.WriteMessage("aaaaaa\n");
               
            foreach (ObjectId objectId in modelSpace)
            {
                // A non-entity object casts to null and fails the type test below, so it is
                // skipped.
                Entity ent = tran.GetObject(objectId, OpenMode.ForRead, false) as Entity;

                if (ent is AttributeDefinition)
                {
                    ed.WriteMessage("bbbbb\n");
                    // 下面这个语句是将获取的对象类型转换为 AttributeDefinition 
                    AttributeDefinition ad = ent as AttributeDefinition;
                    ed.WriteMessage("Name = " + ad.TextStyleName + "\n");
                }
            }
        }

        /// <summary>
        /// 获取指定块中指定属性的值
        /// </summary>
        public string GetValueByBlock(string blockname,string attributename)
        {
            // An empty result can mean the block definition, a matching reference or the tag was
            // not found, or that the tag's value is itself empty. Callers cannot tell these cases
            // apart.
            string returnvalue="";

            Database database = HostApplicationServices.WorkingDatabase;
            Transaction transaction = database.TransactionManager.StartTransaction();
            try
            {
                BlockTable blocktable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;

                if (blocktable.Has(blockname))
                {
                    BlockTableRecord record = transaction.GetObject(database.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                    for (BlockTableRecordEnumerator iter = record.GetEnumerator(); iter.MoveNext(); )
                    {
                        ObjectId entid = iter.Current;
                        Entity ent = (Entity)transaction.GetObject(entid, OpenMode.ForRead);

                        if (ent.GetType().Name == "BlockReference")
                        {
                            BlockReference br = (BlockReference)ent;

                            if (br.Name == blockname)
                            {
                                ed.WriteMessage("块名称：" + br.Name + "\n");

                                if (br.AttributeCollection.Count != 0)
                                {
                                    IEnumerator attcol = br.AttributeCollection.GetEnumerator();
                                    while (attcol.MoveNext())
                                    {
                                        ObjectId attId = (ObjectId)attcol.Current;
                                        AttributeReference attref = (AttributeReference)transaction.GetObject(attId, OpenMode.ForRead);

                                        // Exact tag comparison; the first matching tag of the
                                        // first matching reference in space order wins.
                                        if (attref.Tag.ToString() == attributename)
                                        {
                                            returnvalue=attref.TextString;
                                            // Returning inside try still runs the finally, which
                                            // disposes the uncommitted read-only transaction.
                                            return returnvalue;
                                        }


                                        
                                    }

                                }
                            }
                        }

                    }
                }

                transaction.Commit();
            }
            finally
            {
                if (transaction != null) transaction.Dispose();
            }
            return returnvalue;
        }

        /// <summary>
        /// 获取Dataset配置项的内容函数
        /// </summary>
        public OriginDataSet GetDataSetInfo(OriginDataSet dataset,OriginBTL btlinfo)
        {
            // The dataset name is built by concatenating, with no separator, one value per
            // configured entry in key order.
            String dsname = "";

            // Keys 1 through Count are read, so entries must be numbered from 1 with no gaps.
            for (int i = 1; i < dataset.Dsnametable.Count + 1; i++)
            {
                String _ds_name = dataset.Dsnametable[i].ToString();
                // Each entry has the form block.attribute. Text after a second dot is ignored, and
                // an entry without a dot throws on temp[1].
                string[] temp = _ds_name.Split('.');
                string temp_block = temp[0];
                string temp_Attribute = temp[1];

                // Attributes of the title block itself come from the already-read Btlinfotable;
                // any other block is looked up live through GetValueByBlock. Example: entries 1 =
                // "T.CODE" and 2 = "P.REV" with Btlname "T" take CODE from the table and REV from
                // block P, giving for instance "X100" + "A" = "X100A".
                if (temp_block == btlinfo.Btlname)
                {
                    // A tag missing from the table adds nothing, just as a missing tag adds an
                    // empty string through GetValueByBlock.
                    if (btlinfo.Btlinfotable.ContainsKey(temp_Attribute))
                    {
                        dsname = dsname + btlinfo.Btlinfotable[temp_Attribute].ToString();
                    }
                }
                else
                {
                    dsname = dsname + GetValueByBlock(temp_block,temp_Attribute);
                }
            }

            ed.WriteMessage(dsname + "\n");
            // The passed object is updated and returned, so caller and return value refer to the
            // same instance.
            dataset.Ds_name = dsname;
            return dataset;
        }

        /// <summary>
        /// 按序号顺序排序
        /// </summary>
        public List<OriginMXL> sortbomlist(List<OriginMXL> sortbomlist)
        {
            // Sorts in place with the SortMXL1 comparer. List.Sort is not stable, so entries that
            // compare equal may change order. The returned list is the argument itself.
            sortbomlist.Sort(new SortMXL1());
            return sortbomlist;

        }

        /// <summary>
        /// 通过itemId 和itemRev 搜索topItemRev
        /// </summary>
        public Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults
           getSearchItemRev(String itemId, String itemRev)
        {
            //定义变量
            Teamcenter.Soa.Client.Model.Strong.ImanQuery query = null;

            //1) 获取saved query manager
            SavedQueryService savedQueryService = SavedQueryService.getService(Session.getConnection());

            //2) 获取已经创建好的saved query列表
            try
            {
                // Fetches every saved query visible to the session and picks the one whose name
                // equals the expected string exactly.
                Teamcenter.Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse queries =
                    savedQueryService.GetSavedQueries();


                //3) 获取名字为 "OriginSearchItemRevID"
                if (queries.Queries.Length == 0)
                {
                    // An empty list only logs here. The null check after the try then logs again
                    // and returns null.
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int queryIndex = 0; queryIndex < queries.Queries.Length; queryIndex++)
                {
                    if (queries.Queries[queryIndex].Name.Equals("OriginSearchItemRevID"))
                    {
                        query = queries.Queries[queryIndex].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException se)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(se.Message);

                // Only ServiceException is caught; other exceptions propagate to the caller.
                return null;
            }

            // A missing query ends the search before the execute service is called.
            if (query == null)
            {
                ed.WriteMessage("There is not an 'OriginSearchItemRevID' query.\n");
                return null;
            }

            //4) 执行查询
            try
            {
                ed.WriteMessage(" 'OriginSearchItemRevID' Item ID =" + itemId +
                    " Item Rev = " + itemRev + ".\n");

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] queryInputs =
                    new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
                queryInputs[0] = new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
                queryInputs[0].Query = query;
                // Entries must match the saved query's clause names, and Values line up with them
                // by position; active_sqe is sent as "0".
                queryInputs[0].Entries = new string[] { "Item ID", "Revision ID", "active_sqe" };
                queryInputs[0].Values = new string[3];
                queryInputs[0].Values[0] = itemId;
                queryInputs[0].Values[1] = itemRev;
                queryInputs[0].Values[2] = "0";

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.ExecuteSavedQueriesResponse response =
                    savedQueryService.ExecuteSavedQueries(queryInputs);

                //5). 获取Item Rev
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults results =
                    response.ArrayOfResults[0];

                // One input gives one result set, so ArrayOfResults[0] is the only entry read. A
                // set with zero objects is still returned as a result, not as null.
                ed.WriteMessage("Found ItemRevs:" + results.NumOfObjects + "\n");

                return results;
            }

            catch (ServiceException se)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }
        }

        /// <summary>
        /// 通过itemID搜索item
        /// </summary>
        public Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults
            getSearchItem(String item_id)
        {
            //定义变量
            Teamcenter.Soa.Client.Model.Strong.ImanQuery query = null;

            //1) 获取saved query manager
            SavedQueryService savedQueryService = SavedQueryService.getService(Session.getConnection());

            //2) 获取已经创建好的saved query列表
            try
            {
                Teamcenter.Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse queries =
                    savedQueryService.GetSavedQueries();


                //3) 获取名字为 "OriginSearchItemID"
                if (queries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int queryIndex = 0; queryIndex < queries.Queries.Length; queryIndex++)
                {
                    // Same lookup as getSearchItemRev, but for the query named OriginSearchItemID,
                    // with Item ID as the only criterion.
                    if (queries.Queries[queryIndex].Name.Equals("OriginSearchItemID"))
                    {
                        query = queries.Queries[queryIndex].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException se)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }

            if (query == null)
            {
                ed.WriteMessage("There is not an 'OriginSearchItemID' query.\n");
                return null;
            }

            //4) 执行查询
            try
            {
                ed.WriteMessage(" 'OriginSearchItemID' Item ID =" + item_id + ".\n");

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] queryInputs =
                    new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
                queryInputs[0] = new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
                queryInputs[0].Query = query;
                queryInputs[0].Entries = new string[] { "Item ID" };
                queryInputs[0].Values = new string[1];
                // item_id is passed unchanged, so any wildcard characters in it reach the query as
                // typed.
                queryInputs[0].Values[0] = item_id;

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.ExecuteSavedQueriesResponse response =
                    savedQueryService.ExecuteSavedQueries(queryInputs);

                //5). 获取Item
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults results =
                    response.ArrayOfResults[0];

                ed.WriteMessage("Found Items:" + results.NumOfObjects + "\n");

                return results;
            }
            catch (ServiceException se)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }
        }

        /// <summary>
        /// 添加查询作为弹出搜索条件
        /// </summary>
        public Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults
            getSearchItem(String item_id,String name,String type,String owner)
        {
            //定义变量
            Teamcenter.Soa.Client.Model.Strong.ImanQuery query = null;

            //1) 获取saved query manager
            SavedQueryService savedQueryService = SavedQueryService.getService(Session.getConnection());

            //2) 获取已经创建好的saved query列表
            try
            {
                Teamcenter.Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse queries =
                    savedQueryService.GetSavedQueries();

                //3) 获取名字为 "OriginSearchForItem"
                if (queries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int queryIndex = 0; queryIndex < queries.Queries.Length; queryIndex++)
                {
                    if (queries.Queries[queryIndex].Name.Equals("OriginSearchForItem"))
                    {
                        query = queries.Queries[queryIndex].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException se)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }

            if (query == null)
            {
                ed.WriteMessage("There is not an 'OriginSearchForItem' query.\n");
                return null;
            }

            //4) 执行查询
            try
            {
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] queryInputs =
                    new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
                queryInputs[0] = new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
                queryInputs[0].Query = query;
                // Clause names are localized labels, so this input only fits a query whose clauses
                // carry these exact names. Values follow the same order: name, item ID, type,
                // owner.
                queryInputs[0].Entries = new string[] { "名称", "零组件 ID", "类型", "所有权用户" };
                queryInputs[0].Values = new string[4];
                queryInputs[0].Values[0] = name;
                queryInputs[0].Values[1] = item_id;
                queryInputs[0].Values[2] = type;
                queryInputs[0].Values[3] = owner;

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.ExecuteSavedQueriesResponse response =
                    savedQueryService.ExecuteSavedQueries(queryInputs);

                //5). 获取Item
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults results =
                    response.ArrayOfResults[0];

                ed.WriteMessage("Found Items:" + results.NumOfObjects + "\n");

                return results;
            }
            catch (ServiceException se)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }
        }

        /// <summary>
        /// 通过用户groupmember 的函数
        /// </summary>
        public Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults
           getSearchUser()
        {
            //定义变量
            Teamcenter.Soa.Client.Model.Strong.ImanQuery query = null;

            //1) 获取saved query manager
            SavedQueryService savedQueryService = SavedQueryService.getService(Session.getConnection());

            //2) 获取已经创建好的saved query列表
            try
            {
                Teamcenter.Services.Strong.Query._2006_03.SavedQuery.GetSavedQueriesResponse queries =
                    savedQueryService.GetSavedQueries();

                //3) 获取名字为 "OriginSearchForUser"
                if (queries.Queries.Length == 0)
                {
                    ed.WriteMessage("There are no saved queries in the system.\n");
                }
                for (int queryIndex = 0; queryIndex < queries.Queries.Length; queryIndex++)
                {
                    if (queries.Queries[queryIndex].Name.Equals("OriginSearchForUser"))
                    {
                        query = queries.Queries[queryIndex].Query;
                        break;
                    }
                }
            }
            catch (Teamcenter.Schemas.Soa._2006_03.Exceptions.ServiceException se)
            {
                ed.WriteMessage("GetSavedQueries service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }

            if (query == null)
            {
                ed.WriteMessage("There is not an 'OriginSearchForUser' query.\n");
                return null;
            }

            //4) 执行查询
            try
            {
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[] queryInputs =
                    new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput[1];
                queryInputs[0] = new Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryInput();
                queryInputs[0].Query = query;
                queryInputs[0].Entries = new string[] { "用户 ID" };
                queryInputs[0].Values = new string[1];
                // The "*" value asks the query for every user ID.
                queryInputs[0].Values[0] = "*";

                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.ExecuteSavedQueriesResponse response =
                    savedQueryService.ExecuteSavedQueries(queryInputs);

                //5). 获取User
                Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults results =
                    response.ArrayOfResults[0];

                ed.WriteMessage("Found Users:" + results.NumOfObjects + "\n");

                return results;
            }
            catch (ServiceException se)
            {
                ed.WriteMessage("ExecuteSavedQuery service request failed.\n");
                ed.WriteMessage(se.Message);

                return null;
            }
        }

        /// <summary>
        /// 通过选项的key，获取选项的值。 key：value(string或者list)
        /// </summary>
        public Hashtable getTCPreferences(String prefername)
        {
            // Always returns a one-entry table keyed by a preference name.
            Hashtable tempPreferencetable = new Hashtable();

            Teamcenter.Services.Strong.Core.SessionService sessionService = Teamcenter.Services.Strong.Core.SessionService.getService(Teamcenter.ClientX.Session.getConnection());

            Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames[] spn = new Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames[1];

            // Only the site scope is requested, so user or group values of the same preference are
            // not returned.
            spn[0] = new Teamcenter.Services.Strong.Core._2007_01.Session.ScopedPreferenceNames
            {
                Names = new string[] { prefername },
                Scope = "site"
            };

            Teamcenter.Services.Strong.Core._2007_01.Session.MultiPreferencesResponse multiPreferencesResponse = sessionService.GetPreferences(spn);
            Teamcenter.Services.Strong.Core._2007_01.Session.ReturnedPreferences[] returnedPreferences = multiPreferencesResponse.Preferences;

            // With no preference returned, prefername maps to an empty string array. Otherwise
            // only the first returned preference is kept, under the name the server reports.
            if (returnedPreferences.Length == 0)
                tempPreferencetable.Add(prefername, new string[0]);
            else
                tempPreferencetable.Add(returnedPreferences[0].Name, returnedPreferences[0].Values);

            return tempPreferencetable;
            
        }

        /// <summary>
        /// 检查路径是否正确
        /// </summary>
        public bool checkxml(String xmlpath)
        {
            //1 check 标题栏
            if (File.Exists(xmlpath + "标题栏.xml"))
            {
                // File names are appended straight to xmlpath, so xmlpath must end with a
                // directory separator. The five files are checked in fixed order, and the first
                // missing one ends the check, so only that file is reported.
                ed.WriteMessage("标题栏.xml准备就绪\n");
            }
            else
            {
                ed.WriteMessage("系统路径下不存在标题栏.xml文件\n");
                return false;
            }

            //2 check 明细表
            if (File.Exists(xmlpath + "明细表.xml"))
            {
                ed.WriteMessage("明细表.xml准备就绪\n");
            }
            else
            {
                ed.WriteMessage("系统路径下不存在明细表.xml文件\n");
                return false;
            }

            //3 Item类型.xml准备就绪
            if (File.Exists(xmlpath + "Item类型.xml"))
            {
                ed.WriteMessage("Item类型.xml准备就绪\n");
            }
            else
            {
                ed.WriteMessage("系统路径下不存在Item类型.xml文件\n");
                return false;
            }

            //4 数据集.xml
            if (File.Exists(xmlpath + "数据集.xml"))
            {
                ed.WriteMessage("数据集.xml准备就绪\n");
            }
            else
            {
                ed.WriteMessage("系统路径下不存在数据集.xml文件\n");
                return false;
            }

            //5 规则.xml
            if (File.Exists(xmlpath + "规则.xml"))
            {
                ed.WriteMessage("规则.xml准备就绪\n");
            }
            else
            {
                ed.WriteMessage("系统路径下不存在规则.xml文件\n");
                return false;
            }

            // True only when all five files exist.
            return true;
        }

        /// <summary>
        /// 通过hashtable的value 获取key.
        /// </summary>
        public object getKeyFromValue(Hashtable table, Object value)
        {
            // ContainsValue and the loop each scan the whole table, so a lookup is linear in its
            // size. With duplicate values, the first key the enumeration meets is returned, and
            // Hashtable order is unspecified.
            if (table.ContainsValue(value))
            {
                IDictionaryEnumerator et = table.GetEnumerator();

                while (et.MoveNext())
                {
                    DictionaryEntry de = (DictionaryEntry)et.Current;
                    // de.Value.Equals throws when the stored value is null, so a table holding
                    // null values can throw here.
                    if (de.Value.Equals(value))
                    {
                        return de.Key;
                    }
                }
            }
            // null means no entry holds the value; Hashtable keys cannot be null, so it never
            // stands for a real key.
            return null;
        }

        /// <summary>
        /// 通过rule文件获取零件类型，默认为原来方法。
        /// </summary>
        public string getItemType(OriginBTL btlinfo, OriginTypeRule origintyperule)
        {
            //读取POS 1

            if (origintyperule == null)
            {
                // Without a rule set the type is "Item", and the itemtype field is left as it was.
                return "Item";
            }
            itemtype = origintyperule.Defaulttype.ToString();
            // The walk starts at position "1" with an empty carried value. Its result lands in
            // itemtype, not in a return value.
            getTypeByRule(btlinfo.Btlinfotable, origintyperule, "1","");
            return itemtype;
        }

        /// <summary>
        /// 通过mxl中获取itemtype
        /// </summary>
        public string getItemType(OriginMXL mxlinfo, OriginTypeRule origintyperule)
        {
            //读取POS 1

            if (origintyperule == null)
            {
                return "Item";
            }
            itemtype = origintyperule.Defaulttype.ToString();
            // Same walk as the title-block overload, driven by the parts-list info table.
            getTypeByRule(mxlinfo.Mxlinfotable, origintyperule, "1","");
            return itemtype;
        }

        /// <summary>
        /// 迭代函数
        /// </summary>
        private void getTypeByRule(Hashtable infotable,OriginTypeRule origintyperule,String pos,String usestringvalue)
        {
            // Each position pos indexes parallel tables: source, type, start, end, contain, equal,
            // true and false. A non-empty type ends the walk. Otherwise the first non-empty test
            // among start, end, contain and equal is applied, and the walk moves to the true or
            // false position. An empty next position stops the walk with itemtype unchanged.
            ed.WriteMessage("当前source"+usestringvalue+"\n");
            ed.WriteMessage("当前pos"+pos+"\n");
            // A position missing from any table reads null and ToString throws, so every position
            // named in a true or false column must exist in all tables.
            String strsource = origintyperule.Sourcetable[pos].ToString();
            String stringvalue="";

            // An empty source reuses the value tested at the calling position, so chained
            // positions can test one attribute several times. At position "1" the carried value is
            // empty.
            if (strsource == "")
            {
                stringvalue = usestringvalue;
            }
            else
            {
                ed.WriteMessage("source值：" + strsource + "\n");
                // A source naming a tag that is absent from infotable reads null and throws here.
                stringvalue = infotable[strsource].ToString();
            }

            // Example: position 1 has source CODE, start "GB", true "2" and false "3"; position 2
            // has type "Std" and position 3 type "Part". CODE "GB123" goes to 2 and sets "Std";
            // CODE "X1" goes to 3 and sets "Part".
            String strtype = origintyperule.Typetable[pos].ToString();

            if (strtype != "")
            {
                itemtype=strtype;
            }
            else
            {
                // Only the first non-empty of these four tests is used; the others are ignored for
                // this position.
                String strstart = origintyperule.Starttable[pos].ToString();

                String strend = origintyperule.Endtable[pos].ToString();

                String strcontain = origintyperule.Containtable[pos].ToString();

                String strequal = origintyperule.Equaltable[pos].ToString();

                //启始
                if (strstart != "")
                {
                    // StartsWith and EndsWith with a string argument compare using the current
                    // culture, while Contains and Equals below compare ordinally.
                    if (stringvalue.StartsWith(strstart))
                    {
                        String strtrue = origintyperule.Truetable[pos].ToString();

                        if (strtrue != "")
                        {
                            // Recursion has no depth limit. A true or false chain that returns to
                            // an earlier position recurses until the stack overflows.
                            getTypeByRule(infotable, origintyperule, strtrue,stringvalue);
                        }
                    }
                    else
                    {
                        String strfalse = origintyperule.Falsetable[pos].ToString();

                        if (strfalse != "")
                        {
                            getTypeByRule(infotable, origintyperule, strfalse,stringvalue);
                        }
                    }
                }
                else if (strend != "")
                {
                    //结尾
                    if (stringvalue.EndsWith(strend))
                    {
                        String strtrue = origintyperule.Truetable[pos].ToString();

                        if (strtrue != "")
                        {
                            getTypeByRule(infotable, origintyperule, strtrue, stringvalue);
                        }
                    }
                    else
                    {
                        String strfalse = origintyperule.Falsetable[pos].ToString();

                        if (strfalse != "")
                        {
                            getTypeByRule(infotable, origintyperule, strfalse, stringvalue);
                        }
                    }
                }
                else if (strcontain != "")
                {
                    //包含
                    if (stringvalue.Contains(strcontain))
                    {
                        String strtrue = origintyperule.Truetable[pos].ToString();

                        if (strtrue != "")
                        {
                            getTypeByRule(infotable, origintyperule, strtrue, stringvalue);
                        }
                    }
                    else
                    {
                        String strfalse = origintyperule.Falsetable[pos].ToString();

                        if (strfalse != "")
                        {
                            getTypeByRule(infotable, origintyperule, strfalse, stringvalue);
                        }
                    }
                }
                else if (strequal != "")
                {
                    //相等
                    if (stringvalue.Equals(strequal))
                    {
                        String strtrue = origintyperule.Truetable[pos].ToString();

                        if (strtrue != "")
                        {
                            getTypeByRule(infotable, origintyperule, strtrue, stringvalue);
                        }
                    }
                    else
                    {
                        String strfalse = origintyperule.Falsetable[pos].ToString();

                        if (strfalse != "")
                        {
                            getTypeByRule(infotable, origintyperule, strfalse, stringvalue);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// 获取对应关系。
        /// </summary>
        public List<string> getCorrespondItemID(String[] tempprevalues)
        {
            List<string> corresponidlist = new List<string>();
            Hashtable temptable = new Hashtable();
            String stringItemID;

            for (int i = 0; i < tempprevalues.Length; i++)
            {
                stringItemID = tempprevalues[i];

                // Keeps the text after the first "=" of each value, up to any second "=". For
                // example, "A=B" gives "B" and "A=B=C" gives "B". A value without "=" throws on
                // navigate[1]. Output order follows input order.
                string[] navigate = stringItemID.Split('=');

                corresponidlist.Add(navigate[1].ToString());
            }

            return corresponidlist;
        }

        /// <summary>
        /// Downloads the file behind each Text dataset attached by IMAN_specification to the item's
        /// last listed revision, copying it into xmlpath and overwriting any file of that name.
        /// Returns true once at least one copy is made; a null item or no usable dataset gives
        /// false.
        /// </summary>
        public bool downloadfile(Teamcenter.Soa.Client.Model.Strong.Item DMTItem,String xmlpath)
        {
            bool flag = false;

            //1 打开默认的 data mgmt service
            Teamcenter.Services.Strong.Core.DataManagementService dmService =
                Teamcenter.Services.Strong.Core.DataManagementService.getService(Session.getConnection());

            //2 打开cad编辑器
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Local editor shadowing the field, so messages go to the document active at call
            // time.
            Editor ed = doc.Editor;

            Teamcenter.Soa.Client.Model.ModelObject[] objects;

            if (DMTItem != null)
            {
                //3 刷新item的属性及latest itemrev

                Teamcenter.Soa.Client.Model.ModelObject[] objfromitem = { DMTItem };
                string[] attrforitemrev = { "revision_list" };
                // Refresh followed by GetProperties loads revision_list into the client model, so
                // Revision_list below is populated.
                dmService.RefreshObjects(objfromitem);
                dmService.GetProperties(objfromitem,attrforitemrev);

                
                //4 获取latest item_rev
                objects = DMTItem.Revision_list;
                // The last element of revision_list is taken as the latest revision. An empty list
                // makes the index -1 and throws.
                Teamcenter.Soa.Client.Model.Strong.ItemRevision latestItemRev = (Teamcenter.Soa.Client.Model.Strong.ItemRevision)objects[objects.Length - 1];
                ed.WriteMessage("获得的对象名称为：" + latestItemRev + "\n");
                //用 expand to get dataset
                Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsPref expandPreference =
                    new Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsPref();
                Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2 filter =
                    new Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2();

                // Only objects related by IMAN_specification and of type Text are requested.
                filter.RelationName = "IMAN_specification";
                filter.ObjectTypeNames = new string[1] { "Text" };

                //////显示指定类型，如果ExpItemRev false , 显示名为filter.RelationName的relation下filter.ObjectTypeNames的类型
                //////如果ExpItemRev true, 显示名第一个为filter.RelationName的relation, 第二个filter.ObjectTypeNames为类型
                //////如果ExpItemRev true, filter.RelationName错误，或filter.ObjectTypeNames错误的话，传输对象为空
                expandPreference.ExpItemRev = false;
                expandPreference.Info = new Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2[] { filter };

                Teamcenter.Soa.Client.Model.ModelObject[] latestRev = { latestItemRev };
                Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsResponse relationtResponse =
                    dmService.ExpandGRMRelationsForPrimary(latestRev, expandPreference);


                //将返回的relations返回到Output数组
                Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsOutput[] output = relationtResponse.Output;

                // Three nested levels: one output per primary object, one data block per relation
                // filter, and the related objects within each block.
                for (int relCounter = 0; relCounter < output.Length; relCounter++)
                {
                    Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsOutput relOut =
                      output[relCounter];

                    for (int relDataCounter = 0; relDataCounter < relOut.OtherSideObjData.Length; relDataCounter++)
                    {
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsData relData =
                         relOut.OtherSideObjData[relDataCounter];

                        for (int objCounter = 0; objCounter < relData.OtherSideObjects.Length; objCounter++)
                        {
                            Type relObjType = relData.OtherSideObjects[objCounter].GetType();
                            string typeName = relObjType.Name;

                            // Compares the client-side class name the SOA client created for the
                            // related object.
                            if (typeName == "Text")
                            {
                                Teamcenter.Soa.Client.Model.Strong.Dataset dataset =
                                    relData.OtherSideObjects[objCounter] as Teamcenter.Soa.Client.Model.Strong.Dataset;
                                Teamcenter.Soa.Client.Model.ModelObject[] datasetarray = { dataset };
                                string[] prop = { "is_modifiable", "checked_out", "ref_list" };
                                dmService.RefreshObjects(datasetarray);
                                // ref_list is loaded here so that Ref_list can be read on the next
                                // line.
                                dmService.GetProperties(datasetarray, prop);

                                Teamcenter.Soa.Client.Model.ModelObject[] arrides = dataset.Ref_list;
                                // Only the first named reference is inspected, and its original
                                // file name decides the copy target. A dataset with no references
                                // throws on arrides[0].
                                Teamcenter.Soa.Client.Model.Strong.ImanFile ddd = (Teamcenter.Soa.Client.Model.Strong.ImanFile)arrides[0];
                                Teamcenter.Soa.Client.Model.ModelObject[] tempMO = { ddd };
                                string[] refprop = { "relative_directory_path", "original_file_name" };
                                dmService.RefreshObjects(tempMO);
                                dmService.GetProperties(tempMO, refprop);

                                String _file_name = ddd.Original_file_name;

                                ed.WriteMessage("Original_file_name : " + _file_name + "\n");

                                // Rejects empty names, any name with directory parts, and "." or
                                // "..", so the copy target stays directly inside xmlpath. For
                                // example, "sub\\a.xml" differs from its GetFileName "a.xml" and
                                // is skipped.
                                if (String.IsNullOrEmpty(_file_name) || _file_name != Path.GetFileName(_file_name)
                                    || _file_name == "." || _file_name == "..")
                                {
                                    ed.WriteMessage("文件名无效：" + _file_name + "\n");
                                    // continue moves on to the next related object, so other
                                    // datasets can still set the result.
                                    continue;
                                }

                                //下载路径
                                Teamcenter.Soa.Client.FileManagementUtility fileUtility = new Teamcenter.Soa.Client.FileManagementUtility(Session.getConnection());
                                // GetFiles receives every named reference of the dataset, but only
                                // the first local file it returns is copied.
                                Teamcenter.Soa.Client.GetFileResponse gfr = fileUtility.GetFiles(arrides);

                                FileInfo[] fileinfos = gfr.GetFiles();

                                FileInfo fileinfo = fileinfos[0];
                                String copupath = xmlpath + _file_name;
                                ed.WriteMessage("拷贝路径：" + copupath + "\n");
                                // Overwrite is enabled, so a later Text dataset with the same
                                // original file name replaces the earlier copy.
                                File.Copy(fileinfo.FullName, copupath, true);
                                // 取消文件的只读属性
                                File.SetAttributes(copupath, FileAttributes.Normal);
                                //将下载模板的结果返回为成功！
                                if (copupath != "")
                                {
                                    // copupath always contains the non-empty file name here, so
                                    // reaching this point marks success.
                                    flag = true;
                                }


                            }
                        }
                    }
                }
            }

            // flag stays false when no Text dataset yields a copied file.
            return flag;
        }
 
    }
}
