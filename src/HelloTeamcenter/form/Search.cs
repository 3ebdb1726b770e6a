/*
 * Searches for items and opens the chosen item's drawing in the CAD program. Search_Load fills the
 * type list from the file at xmlpath and the owner list from the user query, and each list gets a
 * leading blank entry. button1_Click runs the item query and keeps itemlist aligned index for
 * index with listBox1. button2_Click relies on that alignment to get the item. It then finds a
 * D5DWG dataset under the item's last revision, optionally checks it out, copies the file into
 * TEMP and opens it. xmlpath must be set before the form loads.
 */
namespace HelloTeamcenter.form
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using HelloTeamcenter.hello;
    using Teamcenter.Services.Strong.Core._2007_06.DataManagement;
    using TC = Teamcenter.Soa.Client.Model.Strong;
    using ModelObject = Teamcenter.Soa.Client.Model.ModelObject;

    /// <summary>
    /// 按 ID、名称、类型、所有者查找零组件，并像“打开”一样打开选中零组件最新版本的 D5DWG 图纸（只读或签出）。
    /// </summary>
    public partial class Search : Form
    {
        public ZwSoft.ZwCAD.ApplicationServices.Document appdoc;
        public TC.User user;
        public string xmlpath;
        public List<TC.Item> itemlist = new List<TC.Item>();

        public Search()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The service is fetched on each call from the connection of the last Session created.
        /// </summary>
        private static Teamcenter.Services.Strong.Core.DataManagementService service()
        {
            return Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection());
        }

        private void Search_Load(object sender, EventArgs e)
        {
            OriginItemType types = new OriginItemType();
            types.getType(this.xmlpath);
            ArrayList names = new ArrayList(types.Itemtypetable.Keys);
            names.Sort();
            // The blank entry at index 0 is selected by default, so the form opens with no type
            // chosen.
            this.comboBox1.Items.Add("");
            this.comboBox1.Items.AddRange(names.ToArray());
            this.comboBox1.SelectedIndex = 0;

            this.comboBox2.Items.Add("");
            Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults users = new OriginTool().getSearchUser();
            // If the query returns null or nothing, the owner list holds only the blank entry.
            if (users != null && users.NumOfObjects > 0)
            {
                // 查询条件“所有权用户”比较的是用户 ID
                service().GetProperties(users.Objects, new string[] { "user_id" });
                foreach (ModelObject obj in users.Objects)
                {
                    this.comboBox2.Items.Add(obj.GetProperty("user_id").StringValue);
                }
            }
            // Index 0 always exists because the blank entry was added first.
            this.comboBox2.SelectedIndex = 0;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Both lists are cleared together, so their indexes stay aligned for button2_Click.
            this.listBox1.Items.Clear();
            this.itemlist.Clear();
            Teamcenter.Services.Strong.Query._2007_06.SavedQuery.SavedQueryResults results = new OriginTool().getSearchItem(
                this.textBox1.Text.Trim(), this.textBox2.Text.Trim(), this.comboBox1.Text, this.comboBox2.Text); // 空条件不限制
            if (results == null || results.NumOfObjects == 0)
            {
                MessageBox.Show("没有找到符合条件的零组件");
                return;
            }
            // item_id and object_name are loaded for all results in one call, before the loop
            // reads them.
            service().GetProperties(results.Objects, new string[] { "item_id", "object_name" });
            foreach (ModelObject obj in results.Objects)
            {
                // Results that are not items are skipped in both lists. For example, the results
                // Item A, Folder F, Item B give listBox rows 0 and 1, mapped to A and B.
                TC.Item item = obj as TC.Item;
                if (item != null)
                {
                    this.itemlist.Add(item);
                    this.listBox1.Items.Add(item.Item_id + "  " + item.Object_name);
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no row is selected.
            if (this.listBox1.SelectedIndex < 0)
            {
                MessageBox.Show("请选择要打开的零组件");
                return;
            }
            Teamcenter.Services.Strong.Core.DataManagementService dmService = service();
            TC.Item item = this.itemlist[this.listBox1.SelectedIndex];
            ModelObject[] objs = new ModelObject[] { item };
            dmService.RefreshObjects(objs);
            dmService.GetProperties(objs, new string[] { "revision_list" });
            TC.WorkspaceObject[] revisions = item.Revision_list;

            // 最新版本的 IMAN_specification 下的 D5DWG 数据集
            TC.Dataset dataset = null;
            // An item with no revisions skips the lookup and gets the no-dataset message.
            if (revisions.Length > 0)
            {
                ExpandGRMRelationsPref pref = new ExpandGRMRelationsPref();
                pref.ExpItemRev = false;
                pref.Info = new RelationAndTypesFilter2[] { new RelationAndTypesFilter2 { RelationName = "IMAN_specification", ObjectTypeNames = new string[] { "D5DWG" } } };
                // Only the last entry of revision_list is expanded. For example, revisions A, B, C
                // expand C.
                ExpandGRMRelationsResponse response = dmService.ExpandGRMRelationsForPrimary(new ModelObject[] { revisions[revisions.Length - 1] }, pref);
                foreach (ExpandGRMRelationsOutput output in response.Output)
                {
                    foreach (ExpandGRMRelationsData data in output.OtherSideObjData)
                    {
                        foreach (ModelObject other in data.OtherSideObjects)
                        {
                            // The as cast binds tighter than ??, so this keeps the first Dataset
                            // found and ignores later ones.
                            dataset = dataset ?? other as TC.Dataset;
                        }
                    }
                }
            }
            if (dataset == null)
            {
                MessageBox.Show("该零组件的最新版本下没有图纸数据集");
                return;
            }
            if (MessageBox.Show("您是否确定打开该图纸？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            objs = new ModelObject[] { dataset };
            dmService.RefreshObjects(objs);
            // Refreshing before loading means the modify right and checked-out flag are current.
            dmService.GetProperties(objs, new string[] { "is_modifiable", "checked_out", "ref_list" });
            bool readOnly = !dataset.Is_modifiable;
            // Without modify rights, the user must agree to read-only opening or nothing happens.
            if (readOnly && MessageBox.Show("您没有修改权限，是否以只读方式打开？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // With modify rights, declining check-out still opens the file writable, without a
            // reservation.
            if (!readOnly && MessageBox.Show("是否签出？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The value "Y" means the dataset is already checked out, so opening stops here.
                if (dataset.Checked_out.Equals("Y"))
                {
                    MessageBox.Show("对不起，文件已签出！请确认文件签入后执行此操作");
                    return;
                }
                // objs now holds only the dataset, so only it is reserved.
                Teamcenter.Services.Strong.Core.ReservationService.getService(Teamcenter.ClientX.Session.getConnection()).Checkout(objs, "", "");
            }
            ModelObject[] refList = dataset.Ref_list;
            // The first reference is the one whose original name names the local copy.
            TC.ImanFile refer = refList[0] as TC.ImanFile;
            dmService.GetProperties(new ModelObject[] { refer }, new string[] { "original_file_name" });
            FileInfo cacheFile = new Teamcenter.Soa.Client.FileManagementUtility(Teamcenter.ClientX.Session.getConnection()).GetFiles(refList).GetFiles()[0];
            string dwgPath = System.Environment.GetEnvironmentVariable("TEMP") + "\\" + refer.Original_file_name;
            // The cached file is copied to TEMP. For example, part.dwg becomes %TEMP%\part.dwg,
            // and an existing file of that name is overwritten.
            File.Copy(cacheFile.FullName, dwgPath, true);
            File.SetAttributes(dwgPath, FileAttributes.Normal);//设置为可编辑

            // The dialog closes before the copy opens, read-only when the user lacks modify
            // rights.
            this.Close();
            ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.Open(dwgPath, readOnly);
        }
    }
}
