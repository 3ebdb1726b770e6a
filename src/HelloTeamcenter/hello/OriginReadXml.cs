/*
 * Reads the plugin's XML configuration files for title blocks, BOM tables, item types, data sets
 * and rules into objects whose tables are keyed per entry. Each method opens its file through an
 * XmlReader that skips comments and loads it into an XmlDocument. It then walks the children of
 * one fixed root element as XmlElements, and either passes attribute values to
 * OriginTool.TableHasKey, assigning the returned table back each time, or hands block names to
 * another OriginTool call. Most methods append a fixed file name, so their path argument must be a
 * folder ending with a separator. Messages go to the active drawing's command line, and an
 * exception ends the read with null, an empty or a partial result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Interop;
using ZwSoft.ZwCAD.Interop.Common;
using System.Xml;

namespace HelloTeamcenter.hello
{
    /// <summary>
    /// 使用XML配置文件来配置定制TC与模板的交换值
    /// </summary>
    class OriginReadXml
    {
        /// <summary>
        /// Captured once when the object is created, so a drawing must be active at construction,
        /// and later messages go to that drawing's editor even if another document becomes active.
        /// </summary>
        Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;


        /// <summary>
        /// 读取标题栏.xml文件的定制交互信息
        /// </summary>
        /// <param name="filepath">配置文件路径</param>
        /// <param name="btlname">标题栏块名</param>
        /// <returns>OriginBTL</returns>
        public OriginBTL OriginReadBTL(string filepath, string btlname)
        {
            // Returned filled only if no exception occurs and every Titles child has blockname; a
            // file with no matching block still yields this object, with nothing read into it.
            OriginBTL titleinfo = new OriginBTL();

            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;

            XmlDocument xmlDoc = null;
            XmlReader reader = null;

            // Any exception is written to the command line and the caller gets null, as for an
            // entry without blockname.
            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                // Comments are skipped at read time so that the XmlElement casts below never meet
                // a comment node, which would throw InvalidCastException and abort the whole read.
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList chilxd = xmlDoc.SelectSingleNode("Titles").ChildNodes;
                // A root other than Titles makes SelectSingleNode return null, so the ChildNodes
                // access above throws NullReferenceException and the catch returns null.
                OriginTool ort = new OriginTool();
                foreach (XmlNode BlockNode in chilxd)
                {
                    // Any child that is not an element, such as a text or CDATA node, fails this
                    // cast and sends control to the catch block.
                    XmlElement blocknode = (XmlElement)BlockNode;

                    //检测是否含有属性
                    if (blocknode.HasAttribute("blockname"))
                    {
                        ed.WriteMessage("标题栏块名称：" + blocknode.GetAttribute("blockname").ToString() + "\n");
                    }
                    else
                    {
                        ed.WriteMessage("请确认标题栏.xml文件配置含有blockname属性\n");
                        // One entry without blockname discards the whole result, even if the
                        // requested block was already read from an earlier entry.
                        return null;

                    }
                    //属性的值
                    string mblockname = blocknode.GetAttribute("blockname").ToString();
                    ed.WriteMessage("标题栏块名称：" + mblockname + "\n");

                    // The match is an exact, case-sensitive string comparison; if several entries
                    // share the name, all their rows go into the same tables.
                    if (mblockname == btlname)
                    {
                        XmlNodeList chil = blocknode.ChildNodes;
                        // Btlname is assigned only on a match, so with no matching entry it keeps
                        // the value OriginBTL gives it at construction.
                        titleinfo.Btlname = btlname;
                        foreach (XmlNode fromtcNode in chil)
                        {
                            // Each row is an element whose attributes default to empty strings
                            // when absent, so every row still feeds all six tables below.
                            XmlElement fromtc = (XmlElement)fromtcNode;
                            //参数的类型
                            string bltype = "";
                            //参数的CAD属性
                            string blcad = "";
                            //参数的TC属性
                            string bltc = "";
                            //是否可写
                            string blwrite = "";
                            //是否搜集
                            string blupdate = "";
                            //是否反向搜集
                            string blfromtc = "";

                            //检测是否含有属性
                            if (fromtc.HasAttribute("type"))
                            {
                                bltype = fromtc.GetAttribute("type").ToString();
                            }
                            if (fromtc.HasAttribute("cad"))
                            {
                                blcad = fromtc.GetAttribute("cad").ToString();
                                ed.WriteMessage("CAD ATTR =" + blcad + "\n");
                            }
                            if (fromtc.HasAttribute("tc"))
                            {
                                bltc = fromtc.GetAttribute("tc").ToString();
                            }


                            if (fromtc.HasAttribute("writeable"))
                            {
                                blwrite = fromtc.GetAttribute("writeable").ToString();
                            }
                            if (fromtc.HasAttribute("updateable"))
                            {
                                blupdate = fromtc.GetAttribute("updateable").ToString();
                            }
                            if (fromtc.HasAttribute("fromtc"))
                            {
                                blfromtc = fromtc.GetAttribute("fromtc").ToString();
                            }

                            //分析好字符串后，加载数据集
                            titleinfo.Btldatatable = ort.TableHasKey(titleinfo.Btldatatable, blcad, "");
                            // All six tables take the row's cad attribute as key, with
                            // Btldatatable getting an empty value; for a row with cad="A" tc="B"
                            // the key is A, with B for the tc table and empty strings for type,
                            // writeable, updateable and fromtc, and a row without cad is entered
                            // under the empty key.
                            titleinfo.Btltctable = ort.TableHasKey(titleinfo.Btltctable, blcad, bltc);
                            titleinfo.Btltypetable = ort.TableHasKey(titleinfo.Btltypetable, blcad, bltype);
                            titleinfo.Btlwritetable = ort.TableHasKey(titleinfo.Btlwritetable, blcad, blwrite);
                            titleinfo.Btlupdatetable = ort.TableHasKey(titleinfo.Btlupdatetable, blcad, blupdate);
                            titleinfo.Btlfromtctable = ort.TableHasKey(titleinfo.Btlfromtctable, blcad, blfromtc);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The reader is closed here and again in finally, which runs on every exit from
                // the try, including the early return of null above.
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");
                return null;
            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return titleinfo;
        }
        /// <summary>
        /// 读取所有标题栏配置
        /// </summary>
        /// <param name="filepath">路径加文件名</param>
        /// <returns>返回OriginBTL类型的集合</returns>
        public ArrayList OriginReadBTLXML(string filepath)
        {
            // Collects one OriginBTL per Titles entry for which GetTitleInfo returns non-null,
            // appended in file order.
            ArrayList titlelist = new ArrayList();

            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;
            XmlDocument xmlDoc = null;
            XmlReader reader = null;

            // The file name is appended directly, so filepath must end with a directory separator;
            // a folder path cfg\ becomes cfg\标题栏.xml.
            filepath += "标题栏.xml";

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");
                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList chilxd = xmlDoc.SelectSingleNode("Titles").ChildNodes;
                OriginTool ort = new OriginTool();
                foreach (XmlNode BlockNode in chilxd)
                {
                    XmlElement blocknode = (XmlElement)BlockNode;

                    //检测是否含有属性
                    if (blocknode.HasAttribute("blockname"))
                    {
                        ed.WriteMessage("标题栏块名称：" + blocknode.GetAttribute("blockname").ToString() + "\n");
                    }
                    else
                    {
                        ed.WriteMessage("请确认标题栏.xml文件配置含有blockname属性\n");
                        // Unlike OriginReadBTL, a missing blockname returns the entries gathered
                        // so far instead of null.
                        return titlelist;

                    }
                    //属性的值
                    string mblockname = blocknode.GetAttribute("blockname").ToString();
                    ed.WriteMessage("标题栏块名称：" + mblockname + "\n");

                    // The full path and block name are handed to OriginTool.GetTitleInfo, so each
                    // block's rows are read through that call rather than here; null results are
                    // skipped.
                    OriginBTL titleinfo = ort.GetTitleInfo(filepath, mblockname);
                    if (titleinfo != null)
                        titlelist.Add(titleinfo);

                }

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                // On an exception the list built before the failure is still returned, never null.
                ed.WriteMessage(ex.Message + "\n");
            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return titlelist;
        }
        /// <summary>
        /// 读取明细栏.xml文件的定制交互信息
        /// </summary>
        /// <param name="filepath">配置文件路径</param>
        /// <returns>返回一个mxlinfo对象</returns>
        public OriginMXL OriginReadMXL(string filepath)
        {

            // Only the last BomLines entry's name survives in Mxlname, while the tables gather
            // rows from all entries.
            OriginMXL mxlinfo = new OriginMXL();

            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;

            XmlDocument xmlDoc = null;
            XmlReader reader = null;

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList bomlines = xmlDoc.SelectSingleNode("BomLines").ChildNodes;
                // The root element must be BomLines; any other root makes the ChildNodes access
                // throw and the method returns mxlinfo as constructed.
                OriginTool ort = new OriginTool();

                foreach (XmlNode BlockNode in bomlines)
                {
                    XmlElement blocknode = (XmlElement)BlockNode;

                    //检测是否含有属性
                    if (blocknode.HasAttribute("blockname"))
                    {
                        ed.WriteMessage("明细栏块名称：" + blocknode.GetAttribute("blockname").ToString() + "\n");
                    }
                    else
                    {
                        ed.WriteMessage("请确认明细表.xml文件配置含有blockname属性\n");
                        // A single entry without blockname discards everything read so far and
                        // returns null, while an exception instead returns the partly filled
                        // mxlinfo.
                        return null;

                    }

                    // Rows of every block are merged into the same tables keyed by cad, so equal
                    // cad names in two blocks meet under one key.
                    XmlNodeList chil = blocknode.ChildNodes;
                    //记录块名
                    mxlinfo.Mxlname = blocknode.GetAttribute("blockname").ToString();
                    foreach (XmlNode cellnode in chil)
                    {
                        // Cells are keyed by their cad attribute; a missing attribute is stored as
                        // an empty string, so each cell feeds all five tables.
                        XmlElement mxlcell = (XmlElement)cellnode;
                        //参数的类型
                        string mxltype = "";
                        //参数的CAD属性
                        string mxlcad = "";
                        //参数的TC属性
                        string mxltc = "";
                        //是否为BOM行属性
                        string mxlisbom = "";
                        //是否覆盖
                        string mxlupdate = "";

                        //检测是否含有属性
                        if (mxlcell.HasAttribute("type"))
                        {
                            mxltype = mxlcell.GetAttribute("type").ToString();
                        }
                        if (mxlcell.HasAttribute("cad"))
                        {
                            mxlcad = mxlcell.GetAttribute("cad").ToString();
                        }
                        if (mxlcell.HasAttribute("tc"))
                        {
                            mxltc = mxlcell.GetAttribute("tc").ToString();
                        }
                        if (mxlcell.HasAttribute("is_bomline"))
                        {
                            mxlisbom = mxlcell.GetAttribute("is_bomline").ToString();
                        }
                        if (mxlcell.HasAttribute("overwrite"))
                        {
                            mxlupdate = mxlcell.GetAttribute("overwrite").ToString();
                            
                        }

                        //分析好字符串后，加载数据集
                        mxlinfo.Mxltypetable = ort.TableHasKey(mxlinfo.Mxltypetable, mxlcad, mxltype);
                        // Mxldatatable receives the cad key with an empty value, unlike the other
                        // tables, which take the parsed attribute.
                        mxlinfo.Mxldatatable = ort.TableHasKey(mxlinfo.Mxldatatable, mxlcad, "");
                        mxlinfo.Mxltctable = ort.TableHasKey(mxlinfo.Mxltctable, mxlcad, mxltc);
                        mxlinfo.Mxlisbomtable = ort.TableHasKey(mxlinfo.Mxlisbomtable, mxlcad, mxlisbom);
                        mxlinfo.Mxlupdatetable = ort.TableHasKey(mxlinfo.Mxlupdatetable, mxlcad, mxlupdate);

                        ed.WriteMessage("==================================\n");
                    }



                }

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");


            }
            finally
            {
                if (reader != null) reader.Close();
            }


            // Returned even after an exception, so callers may receive a partially filled object.
            return mxlinfo;

        }

        /// <summary>
        /// 读取明细表.xml文件，返回明细栏配置集合
        /// </summary>
        /// <param name="filepath">配置文件所在路径</param>
        /// <returns>返回OriginMXL类型的集合</returns>
        public List<OriginMXL> OriginReadMXLXML(string filepath)
        {

            // Stays empty unless GetMXLInfo returns; an exception before or inside that call
            // leaves this empty list as the result.
            List<OriginMXL> mxllist = new List<OriginMXL>();
            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;
            XmlDocument xmlDoc = null;
            XmlReader reader = null;
            filepath += "明细表.xml";

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList bomlines = xmlDoc.SelectSingleNode("BomLines").ChildNodes;
                OriginTool ort = new OriginTool();
                //记录块名
                string blockname = "";
                // The loop only checks that each entry has blockname and keeps the last one;
                // earlier names are overwritten and never used.
                foreach (XmlNode BlockNode in bomlines)
                {
                    XmlElement blocknode = (XmlElement)BlockNode;

                    //检测是否含有属性
                    if (blocknode.HasAttribute("blockname"))
                    {
                        ed.WriteMessage("明细栏块名称：" + blocknode.GetAttribute("blockname").ToString() + "\n");
                        blockname= blocknode.GetAttribute("blockname").ToString();
                    }
                    else
                    {
                        ed.WriteMessage("请确认明细表.xml文件配置含有blockname属性\n");
                        // A missing blockname returns null, whereas an exception returns an empty
                        // list.
                        return null;

                    }


                }
                // GetMXLInfo is called once with the last block name, or with an empty string if
                // BomLines has no children; entries named A then B pass only B.
                mxllist = ort.GetMXLInfo(filepath, blockname);

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return mxllist;

        }

        /// <summary>
        /// 读取item类型批量添加xml定制文件
        /// </summary>
        /// <param name="filepath">配置文件路径</param>
        /// <returns>返回一个类型Hashtable</returns>
        public Hashtable OriginReadTypeXML(string filepath , Hashtable itemtypetable)
        {

            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;

            XmlDocument xmlDoc = null;
            XmlReader reader = null;

            // Entries are added to the caller's itemtypetable rather than a fresh table, and the
            // result is the reference last returned by TableHasKey, so callers need the return
            // value.
            filepath += "Item类型.xml";

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList chilxd = xmlDoc.SelectSingleNode("ItemTypes").ChildNodes;
                OriginTool ort = new OriginTool();
                // ItemTypes holds group elements and only their item children are read, so
                // attributes on the group elements themselves are ignored.
                foreach (XmlNode DataSetNode in chilxd)
                {
                    //获得ItemTypes下的所有分组节点
                    XmlElement dataset = (XmlElement)DataSetNode;
                    XmlNodeList chil = dataset.ChildNodes;

                    //遍历集合
                    foreach (XmlNode itemNode in chil)
                    {
                        //获得所有元素节点item
                        //<item tc="operation"/> operation就是要批量添加的Item类型

                        XmlElement item = (XmlElement)itemNode;

                        //item的类型
                        string mytype = "";
                        //检测是否含有属性
                        if (item.HasAttribute("tc"))
                        {
                            mytype = item.GetAttribute("tc").ToString();

                        }
                        else
                        {
                            ed.WriteMessage("Item类型.xml文件配置不符合规范\n");
                            // An item without tc is reported and skipped; the rest of the file is
                            // still read.
                            continue;
                        }

                        // The tc value serves as both key and value, and itemtypetable is
                        // reassigned from each call so the next call works on the table the
                        // previous one returned.
                        itemtypetable=ort.TableHasKey(itemtypetable, mytype, mytype);

                    }


                }

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");

            }
            finally
            {
                if (reader != null) reader.Close();
            }

            // On an exception the table as built up to the failing element is returned.
            return itemtypetable;

        }

        /// <summary>
        /// 读取明细表数据集
        /// 加载DataSet对象的标题，顺序，类型对应表
        /// </summary>
        /// <param name="filepath">配置文件所在路径</param>
        /// <returns>返回OriginDataSet对象</returns>
        public OriginDataSet OriginReadDataSetXML(string filepath)
        {
            // Datatype, Refname and Separator are overwritten by each DataSet element, so with
            // several only the last one's values remain, while Dsnametable gathers data rows from
            // all of them.
            OriginDataSet myds = new OriginDataSet();
            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;
            XmlDocument xmlDoc = null;
            XmlReader reader = null;
            filepath += "数据集.xml";

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList chilxd = xmlDoc.SelectSingleNode("DataSets").ChildNodes;
                OriginTool ort = new OriginTool();
                foreach (XmlNode DataSetNode in chilxd)
                {
                    //获得所有数据集节点 <DataSet type="数据集类型">
                    XmlElement dataset = (XmlElement)DataSetNode;

                    //检测是否含有属性
                    if (dataset.HasAttribute("type")&& dataset.HasAttribute("refname")&&dataset.HasAttribute("separator"))
                    {
                        // All three attributes are required together; if any is missing, null is
                        // returned, discarding data sets read earlier.
                        myds.Datatype = dataset.GetAttribute("type").ToString();

                        myds.Refname = dataset.GetAttribute("refname").ToString();

                        myds.Separator = dataset.GetAttribute("separator").ToString(); 

                        ed.WriteMessage(myds.Datatype + "\t" + myds.Refname + "\t" + myds.Separator + "\n");

                    }
                    else
                    {
                        ed.WriteMessage("数据集.xml文件配置有误，请确认！\n");
                        //不能加载
                        return null;
                    }
                    //每一条数据<data seq="1111" from="222"/>
                    XmlNodeList chil = dataset.ChildNodes;

                    //遍历每一条数据，加载序号和标题的对应列表

                    foreach (XmlNode dsNode in chil)
                    {
                        XmlElement ds= (XmlElement)dsNode;
                        // Rows lacking seq or from are skipped silently.
                        if (ds.HasAttribute("seq")&& ds.HasAttribute("from"))
                        {
                            // seq must be an integer string: "3" and "03" both become key 3, while
                            // a value such as "3a" throws FormatException, which the catch reports
                            // before returning myds as filled so far.
                            int mseq =Convert.ToInt32(ds.GetAttribute("seq").ToString());
                            string mfrom = ds.GetAttribute("from").ToString();
                            myds.Dsnametable = ort.TableHasKey(myds.Dsnametable, mseq, mfrom);
                            ed.WriteMessage(mseq + "\t" + mfrom + "\n");

                        }
                    }


                }

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");

            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return myds;

        }
        /// <summary>
        /// 读取明细表类型规则
        /// 加载有规则的类型(除了默认类型Item)
        /// 加载DataType对象的表
        /// </summary>
        /// <param name="filepath">配置文件所在路径</param>
        /// <returns>返回OriginTypeRule对象</returns>
        public OriginTypeRule OriginReadRuleXML(string filepath)
        {
            // Defaulttype is reassigned by each Rule element, so the last one wins, falling back
            // to Item when that element has no default attribute.
            OriginTypeRule order = new OriginTypeRule();
            //XmlReaderSettings 类用于配置读取xml文件时的行为，
            //比如配置忽略xml中的注释、忽略空格等等。
            XmlReaderSettings set = null;
            XmlDocument xmlDoc = null;
            XmlReader reader = null;
            filepath += "规则.xml";

            try
            {
                ed.WriteMessage("XML路径：" + filepath + "\n");

                set = new XmlReaderSettings();
                //设置为忽略注释
                set.IgnoreComments = true;
                xmlDoc = new XmlDocument();
                reader = XmlReader.Create(filepath, set);
                xmlDoc.Load(reader);

                //选择单个节点
                XmlNodeList chilxd = xmlDoc.SelectSingleNode("Rules").ChildNodes;
                OriginTool ort = new OriginTool();

                foreach (XmlNode RuleNode in chilxd)
                {
                    //获得所有规则节点 <Rule default="默认类型">
                    XmlElement rules = (XmlElement)RuleNode;

                    //检测是否含有属性
                    if (rules.HasAttribute("default"))
                    {
                        order.Defaulttype=rules.GetAttribute("default").ToString();
                        ed.WriteMessage("默认类型：" + order.Defaulttype + "\n");

                    }
                    else
                    {
                        //默认类型存储
                        order.Defaulttype="Item";
                    }

                    //每一条数据<checkrule seq="1111" />
                    XmlNodeList chil = rules.ChildNodes;

                    foreach (XmlNode csNode in chil)
                    {
                        XmlElement cs = (XmlElement)csNode;
                        //属性seq一定要有
                        int mseq;
                        // seq is parsed only to require that it is numeric; mseq is otherwise used
                        // just in the message, and the tables use the raw string.
                        if (cs.HasAttribute("seq"))
                        {
                           mseq = Convert.ToInt32(cs.GetAttribute("seq").ToString());
                            ed.WriteMessage("序号"+mseq+"\n");

                        }
                        else
                        {
                            ed.WriteMessage("规则.xml文件中没有配置seq属性列，请检查配置\n");
                            // A checkrule without seq aborts the whole read and returns null,
                            // discarding rules already loaded.
                            return null;
                        }

                        // Keys are the attribute text, so "01" and "1" are different keys even
                        // though both parse to 1.
                        string seq = cs.GetAttribute("seq").ToString();
                        
                        // Every optional attribute falls back to an empty string, so each seq gets
                        // an entry in all eight tables; a checkrule with seq="2" and startwith="A"
                        // passes A to Starttable and an empty string to the other seven.
                        if (cs.HasAttribute("source"))
                        {
                            string source = cs.GetAttribute("source").ToString();
                            ed.WriteMessage("序号:"+seq+"要处理的对象：" + source + "\n");
                            order.Sourcetable = ort.TableHasKey(order.Sourcetable, seq, source);

                        }
                        else
                            order.Sourcetable = ort.TableHasKey(order.Sourcetable, seq, "");


                        if (cs.HasAttribute("startwith"))
                        {
                            string startwith = cs.GetAttribute("startwith").ToString();

                            ed.WriteMessage("序号:" + seq + "startwith：" + startwith + "\n");

                            order.Starttable = ort.TableHasKey(order.Starttable, seq, startwith);

                        }
                        else
                            order.Starttable = ort.TableHasKey(order.Starttable, seq, "");

                        if (cs.HasAttribute("endwith"))
                        {
                            string endwith = cs.GetAttribute("endwith").ToString();

                            ed.WriteMessage("序号:" + seq + "endwith：" + endwith + "\n");

                            order.Endtable = ort.TableHasKey(order.Endtable, seq, endwith);

                        }
                        else
                            order.Endtable = ort.TableHasKey(order.Endtable, seq, "");

                        if (cs.HasAttribute("contain"))
                        {
                            string contain = cs.GetAttribute("contain").ToString();

                            ed.WriteMessage("序号:" + seq + "contain：" + contain + "\n");
                            order.Containtable = ort.TableHasKey(order.Containtable, seq, contain);
                        }
                        else
                            order.Containtable = ort.TableHasKey(order.Containtable, seq, "");

                        if (cs.HasAttribute("equal"))
                        {
                            string equal = cs.GetAttribute("equal").ToString();

                            ed.WriteMessage("序号:" + seq + "equal：" + equal + "\n");

                            order.Equaltable = ort.TableHasKey(order.Equaltable, seq, equal);
                        }
                        else
                            order.Equaltable = ort.TableHasKey(order.Equaltable, seq, "");

                        if (cs.HasAttribute("type"))
                        {
                            string mytype = cs.GetAttribute("type").ToString();

                            ed.WriteMessage("序号:" + seq + "type：" + mytype + "\n");

                            order.Typetable = ort.TableHasKey(order.Typetable, seq, mytype);
                        }
                        else
                            order.Typetable = ort.TableHasKey(order.Typetable, seq, "");

                        if (cs.HasAttribute("true"))
                        {
                            string mytrue = cs.GetAttribute("true").ToString();

                            ed.WriteMessage("序号:" + seq + "true：" + mytrue + "\n");
                            order.Truetable = ort.TableHasKey(order.Truetable, seq, mytrue);

                        }
                        else
                            order.Truetable = ort.TableHasKey(order.Truetable, seq, "");

                        if (cs.HasAttribute("false"))
                        {
                            string myfalse = cs.GetAttribute("false").ToString();

                            ed.WriteMessage("序号:" + seq + "false：" + myfalse + "\n");
                            order.Falsetable = ort.TableHasKey(order.Falsetable, seq, myfalse);

                        }
                        else
                            order.Falsetable = ort.TableHasKey(order.Falsetable, seq, "");


                    }


                }

            }
            catch (Exception ex)
            {
                if (reader != null) reader.Close();
                ed.WriteMessage(ex.Message + "\n");

            }
            finally
            {
                if (reader != null) reader.Close();
            }

            // Returned after an exception too, holding whatever rules were loaded before it.
            return order;

        }

    }
}
