/*
 * Lets the user choose a Teamcenter folder and an item type. On load, the type list is filled from
 * the keys read from the file at xmlpath, sorted. The folder tree starts at a Home node holding
 * the user's home folder's subfolders. Double-clicking a plain folder fetches its subfolders on
 * demand. folderlist links each plain-folder tree node to its folder object, and it is the only
 * way a node is mapped back to Teamcenter. user and xmlpath must be set before the form loads.
 */
namespace HelloTeamcenter.form
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using HelloTeamcenter.hello;
    using TC = Teamcenter.Soa.Client.Model.Strong;
    using ModelObject = Teamcenter.Soa.Client.Model.ModelObject;

    /// <summary>
    /// 新建零组件时选择保存的文件夹和零组件类型；确定按钮的处理函数由 Hello 挂上。
    /// </summary>
    public partial class SaveToTC : Form
    {
        public ZwSoft.ZwCAD.ApplicationServices.Document appdoc;
        public TC.User user;
        public OriginBTL btlinfo;
        public List<OriginMXL> bomlist;
        public string xmlpath;
        public List<ALLOBJECT> folderlist = new List<ALLOBJECT>();

        public SaveToTC()
        {
            this.InitializeComponent();
        }

        private void SaveToTC_Load(object sender, EventArgs e)
        {
            OriginItemType types = new OriginItemType();
            types.getType(this.xmlpath);
            ArrayList names = new ArrayList(types.Itemtypetable.Keys);
            // The types are sorted alphabetically, and index 0 is then selected, so a type is
            // always chosen whenever the list is not empty.
            names.Sort();
            this.comboBox1.Items.AddRange(names.ToArray());
            if (this.comboBox1.Items.Count > 0)
            {
                this.comboBox1.SelectedIndex = 0;
            }

            TreeNode home = new TreeNode("Home", 7, 7);
            this.treeView1.Nodes.Add(home);
            // home_folder has to be loaded before Home_folder is read below, because an unloaded
            // property raises NotLoadedException.
            Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection())
                .GetProperties(new ModelObject[] { this.user }, new string[] { "home_folder" });
            this.addFolders(home, this.user.Home_folder);
            home.Expand();
        }

        // 双击普通文件夹时加载它的子文件夹
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Nodes are matched by reference. Home, mail and Newstuff nodes are not in folderlist,
            // so double-clicking them does nothing.
            ALLOBJECT folder = this.folderlist.Find(o => o.treenode == e.Node);
            // A node that already has children is not reloaded. A folder without subfolders is
            // queried again on each double-click.
            if (folder != null && e.Node.Nodes.Count == 0)
            {
                this.addFolders(e.Node, folder.workobject as TC.Folder);
                e.Node.Expand();
            }
        }

        /// <summary>
        /// 把文件夹下的文件夹挂到节点下：普通文件夹图标 1 并记入 folderlist，邮件 5、Newstuff 6 不可选。
        /// </summary>
        private void addFolders(TreeNode parent, TC.Folder folder)
        {
            Teamcenter.Services.Strong.Core.DataManagementService service =
                Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection());
            ModelObject[] objs = new ModelObject[] { folder };
            // The folder is refreshed first, so its contents list reflects the server's current
            // state.
            service.RefreshObjects(objs);
            service.GetProperties(objs, new string[] { "contents" });
            TC.WorkspaceObject[] contents = folder.Contents;
            // Both display properties are loaded for all children in one call before the loop
            // reads them.
            service.GetProperties(contents, new string[] { "object_string", "object_type" });
            foreach (TC.WorkspaceObject obj in contents)
            {
                string type = obj.Object_type;
                // For example "Folder" gives 1, "Mail Folder" gives 5, and an "Item" gives -1 and
                // is skipped. A matching type that is not a TC.Folder is skipped too.
                int image = type == "Folder" ? 1 : type == "Mail Folder" ? 5 : type == "Newstuff Folder" ? 6 : -1;
                if (image < 0 || !(obj is TC.Folder))
                {
                    continue;
                }
                TreeNode node = new TreeNode(obj.Object_string, image, image);
                parent.Nodes.Add(node);
                // Only plain folders are recorded, so mail and Newstuff nodes can be neither
                // expanded nor picked.
                if (image == 1)
                {
                    this.folderlist.Add(new ALLOBJECT { workobject = obj, treenode = node, name = obj.Object_string, uid = obj.Uid });
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
