namespace HelloTeamcenter.form
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class OpenFromTC : Form
    {
        public ZwSoft.ZwCAD.ApplicationServices.Document appodc;
        public Teamcenter.Soa.Client.Model.Strong.User user;
        private ZwSoft.ZwCAD.EditorInput.Editor ed;
        public List<ALLOBJECT> alllist = new List<ALLOBJECT>();
        public List<ALLOBJECT> folderlist = new List<ALLOBJECT>();
        public List<ALLOBJECT> itemlist = new List<ALLOBJECT>();
        public List<ALLOBJECT> itemvisionlist = new List<ALLOBJECT>();
        public List<ALLOBJECT> datasetlist = new List<ALLOBJECT>();
        public Boolean first = true;
        public Teamcenter.Soa.Client.Model.Strong.Folder home = null;
        public Label label1;
        public TextBox textBox1;
        public Button button1;
        public Button button2;
        public ImageList imageList1;
        public TreeView treeView1;
        private IContainer components = null;

        public OpenFromTC()
        {
            this.InitializeComponent();
        }

        private void OpenFromTC_Load(object sender, EventArgs e)
        {
            this.ed = this.appodc.Editor;
            this.treeView1.Nodes.Clear();
            TreeNode node = new TreeNode("Home", 7, 7);
            this.treeView1.Nodes.Add(node);
            Teamcenter.Soa.Client.Model.Strong.WorkspaceObject[] workspaceObjectArray = null;
            Teamcenter.Services.Strong.Core.DataManagementService service = Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection());
            try
            {
                this.home = this.user.Home_folder;
            }
            catch (Teamcenter.Soa.Exceptions.NotLoadedException exception)
            {
                this.ed.WriteMessage(exception.Message);
                return;
            }
            try
            {
                Teamcenter.Soa.Client.Model.ModelObject[] objArray = new Teamcenter.Soa.Client.Model.ModelObject[] { this.home };
                string[] attributes = new string[] { "contents" };
                service.RefreshObjects(objArray);
                service.GetProperties(objArray, attributes);
                workspaceObjectArray = this.home.Contents;
            }
            catch (Teamcenter.Soa.Exceptions.NotLoadedException exception2)
            {
                this.ed.WriteMessage(exception2.Message);
                return;
            }
            for (int i = 0; i < workspaceObjectArray.Length; i++)
            {
                Teamcenter.Soa.Client.Model.Strong.WorkspaceObject object2 = workspaceObjectArray[i];
                Teamcenter.Soa.Client.Model.ModelObject[] objArray2 = new Teamcenter.Soa.Client.Model.ModelObject[] { object2 };
                string[] strArray2 = new string[] { "object_string", "object_type" };
                service.RefreshObjects(objArray2);
                service.GetProperties(objArray2, strArray2);
                string object_string = object2.Object_string;
                string object_type = object2.Object_type;
                if ((object_type == "Folder") || (object_type == "Newstuff Folder") || (object_type == "Mail Folder"))
                {
                    ALLOBJECT item = new ALLOBJECT {
                        workobject = object2
                    };
                    Teamcenter.Soa.Client.Model.Strong.Folder folder = object2 as Teamcenter.Soa.Client.Model.Strong.Folder;
                    if (object_type == "Folder")
                    {
                        TreeNode node2 = new TreeNode(object_string, 1, 1);
                        item.treenode = node2;
                        item.name = object_string;
                        item.uid = object2.Uid;
                        node.Nodes.Add(node2);
                    }
                    else if (object_type == "Newstuff Folder")
                    {
                        TreeNode node3 = new TreeNode(object_string, 6, 6);
                        item.treenode = node3;
                        item.name = object_string;
                        item.uid = object2.Uid;
                        node.Nodes.Add(node3);
                    }
                    else if (object_type == "Mail Folder")
                    {
                        TreeNode node4 = new TreeNode(object_string, 5, 5);
                        item.treenode = node4;
                        item.name = object_string;
                        item.uid = object2.Uid;
                        node.Nodes.Add(node4);
                    }
                    this.alllist.Add(item);
                    this.folderlist.Add(item);
                }
                else if ((((object_type == "Item") || (object_type == "D5Product")) || ((object_type == "D5AsmPart") || (object_type == "D5Part"))) || ((object_type == "D5StdFasteners") || (object_type == "D5CommonParts")))
                {
                    ALLOBJECT item = new ALLOBJECT {
                        workobject = object2
                    };
                    Teamcenter.Soa.Client.Model.Strong.Item item2 = object2 as Teamcenter.Soa.Client.Model.Strong.Item;
                    TreeNode node5 = new TreeNode(object_string, 3, 3);
                    item.treenode = node5;
                    item.name = object_string;
                    item.uid = object2.Uid;
                    node.Nodes.Add(node5);
                    this.alllist.Add(item);
                    this.itemlist.Add(item);
                }
            }
            foreach (TreeNode node6 in node.Nodes)
            {
                node6.EnsureVisible();
            }
        }

        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode selectedNode = this.treeView1.SelectedNode;
            this.getChild(selectedNode);
            foreach (TreeNode node2 in selectedNode.Nodes)
            {
                node2.EnsureVisible();
            }
        }

        private void getChild(TreeNode nownode)
        {
            nownode.Nodes.Clear();
            Teamcenter.Services.Strong.Core.DataManagementService service = Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection());
            Teamcenter.Soa.Client.Model.Strong.WorkspaceObject[] workspaceObjectArray = null;
            int selectedImageIndex = nownode.SelectedImageIndex;
            string strA = nownode.Text;
            List<ALLOBJECT> list = new List<ALLOBJECT>();
            if (selectedImageIndex == 1)
            {
                foreach (ALLOBJECT allobject in this.folderlist)
                {
                    int num2;
                    if (allobject.treenode.Equals(nownode))
                    {
                        Teamcenter.Soa.Client.Model.Strong.Folder folder = allobject.workobject as Teamcenter.Soa.Client.Model.Strong.Folder;
                        Teamcenter.Soa.Client.Model.ModelObject[] objArray = new Teamcenter.Soa.Client.Model.ModelObject[] { folder };
                        string[] attributes = new string[] { "contents" };
                        service.RefreshObjects(objArray);
                        service.GetProperties(objArray, attributes);
                        workspaceObjectArray = folder.Contents;
                        for (num2 = 0; num2 < workspaceObjectArray.Length; num2++)
                        {
                            Teamcenter.Soa.Client.Model.Strong.WorkspaceObject object2 = workspaceObjectArray[num2];
                            Teamcenter.Soa.Client.Model.ModelObject[] objArray3 = new Teamcenter.Soa.Client.Model.ModelObject[] { object2 };
                            string[] strArray2 = new string[] { "object_string", "object_type" };
                            service.RefreshObjects(objArray3);
                            service.GetProperties(objArray3, strArray2);
                            string object_string = object2.Object_string;
                            string object_type = object2.Object_type;
                            if ((object_type == "Folder") || (object_type == "Newstuff Folder") || (object_type == "Mail Folder"))
                            {
                                ALLOBJECT item = new ALLOBJECT {
                                    workobject = object2
                                };
                                Teamcenter.Soa.Client.Model.Strong.Folder folder2 = object2 as Teamcenter.Soa.Client.Model.Strong.Folder;
                                if (object_type == "Folder")
                                {
                                    TreeNode node2 = new TreeNode(object_string, 1, 1);
                                    item.treenode = node2;
                                    nownode.Nodes.Add(node2);
                                }
                                else if (object_type == "Newstuff Folder")
                                {
                                    TreeNode node3 = new TreeNode(object_string, 6, 6);
                                    item.treenode = node3;
                                    nownode.Nodes.Add(node3);
                                }
                                else if (object_type == "Mail Folder")
                                {
                                    TreeNode node4 = new TreeNode(object_string, 5, 5);
                                    item.treenode = node4;
                                    nownode.Nodes.Add(node4);
                                }
                                list.Add(item);
                                this.folderlist.Add(item);
                            }
                            else if ((((object_type == "Item") || (object_type == "D5Product")) || ((object_type == "D5AsmPart") || (object_type == "D5Part"))) || ((object_type == "D5StdFasteners") || (object_type == "D5CommonParts")))
                            {
                                ALLOBJECT item = new ALLOBJECT {
                                    workobject = object2
                                };
                                Teamcenter.Soa.Client.Model.Strong.Item item2 = object2 as Teamcenter.Soa.Client.Model.Strong.Item;
                                TreeNode node5 = new TreeNode(object_string, 3, 3);
                                item.treenode = node5;
                                nownode.Nodes.Add(node5);
                                list.Add(item);
                                this.itemlist.Add(item);
                            }
                        }
                        break;
                    }
                }
                if ((list.Count > 0) && (list != null))
                {
                    this.alllist.AddRange(list);
                    list.Clear();
                }
            }
            else if (selectedImageIndex == 3)
            {
                foreach (ALLOBJECT allobject in this.itemlist)
                {
                    int num3;
                    if (allobject.treenode.Equals(nownode))
                    {
                        Teamcenter.Soa.Client.Model.Strong.Item item3 = allobject.workobject as Teamcenter.Soa.Client.Model.Strong.Item;
                        Teamcenter.Soa.Client.Model.Strong.WorkspaceObject[] objArray4 = null;
                        Teamcenter.Soa.Client.Model.ModelObject[] objArray = new Teamcenter.Soa.Client.Model.ModelObject[] { item3 };
                        string[] strArray3 = new string[] { "revision_list" };
                        service.RefreshObjects(objArray);
                        service.GetProperties(objArray, strArray3);
                        objArray4 = item3.Revision_list;
                        for (num3 = 0; num3 < objArray4.Length; num3++)
                        {
                            Teamcenter.Soa.Client.Model.Strong.ItemRevision revision = objArray4[num3] as Teamcenter.Soa.Client.Model.Strong.ItemRevision;
                            Teamcenter.Soa.Client.Model.ModelObject[] objArray5 = new Teamcenter.Soa.Client.Model.ModelObject[] { revision };
                            string[] strArray4 = new string[] { "object_string", "object_type" };
                            service.RefreshObjects(objArray5);
                            service.GetProperties(objArray5, strArray4);
                            string object_string = revision.Object_string;
                            string object_type = revision.Object_type;
                            ALLOBJECT item = new ALLOBJECT {
                                workobject = revision
                            };
                            TreeNode node6 = new TreeNode(object_string, 4, 4);
                            item.treenode = node6;
                            nownode.Nodes.Add(node6);
                            list.Add(item);
                            this.itemvisionlist.Add(item);
                        }
                        break;
                    }
                }
                if ((list.Count > 0) && (list != null))
                {
                    this.alllist.AddRange(list);
                    list.Clear();
                }
            }
            else if (selectedImageIndex == 4)
            {
                foreach (ALLOBJECT allobject in this.itemvisionlist)
                {
                    int num4;
                    int num5;
                    int num6;
                    if (allobject.treenode.Equals(nownode))
                    {
                        Teamcenter.Soa.Client.Model.Strong.ItemRevision rev = allobject.workobject as Teamcenter.Soa.Client.Model.Strong.ItemRevision;
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsPref expPref = new Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsPref();
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2 filter = new Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2 {
                            RelationName = "IMAN_specification",
                            ObjectTypeNames = new string[] { "D5DWG", "Folder" }
                        };
                        expPref.ExpItemRev = false;
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2[] filterArray1 = new Teamcenter.Services.Strong.Core._2007_06.DataManagement.RelationAndTypesFilter2[] { filter };
                        expPref.Info = filterArray1;
                        Teamcenter.Soa.Client.Model.ModelObject[] primaryObjects = new Teamcenter.Soa.Client.Model.ModelObject[] { rev };
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsResponse response = service.ExpandGRMRelationsForPrimary(primaryObjects, expPref);
                        Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsOutput[] output = response.Output;
                        for (num4 = 0; num4 < output.Length; num4++)
                        {
                            Teamcenter.Services.Strong.Core._2007_06.DataManagement.ExpandGRMRelationsData[] otherSideObjData = output[num4].OtherSideObjData;
                            for (num5 = 0; num5 < otherSideObjData.Length; num5++)
                            {
                                for (num6 = 0; num6 < otherSideObjData[num5].OtherSideObjects.Length; num6++)
                                {
                                    string typename = otherSideObjData[num5].OtherSideObjects[num6].GetType().Name;
                                    if (typename == "Folder")
                                    {
                                        Teamcenter.Soa.Client.Model.Strong.Folder obj = otherSideObjData[num5].OtherSideObjects[num6] as Teamcenter.Soa.Client.Model.Strong.Folder;
                                        Teamcenter.Soa.Client.Model.ModelObject[] objArray7 = new Teamcenter.Soa.Client.Model.ModelObject[] { obj };
                                        string[] strArray5 = new string[] { "object_string", "object_type" };
                                        service.RefreshObjects(objArray7);
                                        service.GetProperties(objArray7, strArray5);
                                        string object_string = obj.Object_string;
                                        string object_type = obj.Object_type;
                                        ALLOBJECT item = new ALLOBJECT {
                                            workobject = obj
                                        };
                                        TreeNode node7 = new TreeNode(object_string, 1, 1);
                                        item.treenode = node7;
                                        nownode.Nodes.Add(node7);
                                        list.Add(item);
                                        this.folderlist.Add(item);
                                    }
                                    else
                                    {
                                        Teamcenter.Soa.Client.Model.Strong.Dataset dataset = otherSideObjData[num5].OtherSideObjects[num6] as Teamcenter.Soa.Client.Model.Strong.Dataset;
                                        Teamcenter.Soa.Client.Model.ModelObject[] objArray8 = new Teamcenter.Soa.Client.Model.ModelObject[] { dataset };
                                        string[] strArray6 = new string[] { "object_string" };
                                        service.RefreshObjects(objArray8);
                                        service.GetProperties(objArray8, strArray6);
                                        string object_string = dataset.Object_string;
                                        ALLOBJECT item = new ALLOBJECT {
                                            workobject = dataset,
                                            name = object_string
                                        };
                                        TreeNode node8 = new TreeNode(object_string, 0, 0);
                                        item.treenode = node8;
                                        nownode.Nodes.Add(node8);
                                        list.Add(item);
                                        this.datasetlist.Add(item);
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                if ((list.Count > 0) && (list != null))
                {
                    this.alllist.AddRange(list);
                    list.Clear();
                }
            }
            else if (selectedImageIndex == 6)
            {
                return;
            }
            else if (selectedImageIndex == 7)
            {
                this.alllist.Clear();
                this.folderlist.Clear();
                this.itemlist.Clear();
                this.itemvisionlist.Clear();
                this.datasetlist.Clear();
                try
                {
                    Teamcenter.Soa.Client.Model.ModelObject[] objArray9 = new Teamcenter.Soa.Client.Model.ModelObject[] { this.home };
                    string[] strArray7 = new string[] { "contents" };
                    service.RefreshObjects(objArray9);
                    service.GetProperties(objArray9, strArray7);
                    workspaceObjectArray = this.home.Contents;
                }
                catch (Teamcenter.Soa.Exceptions.NotLoadedException exception3)
                {
                    this.ed.WriteMessage(exception3.Message);
                    return;
                }
                for (int num7 = 0; num7 < workspaceObjectArray.Length; num7++)
                {
                    Teamcenter.Soa.Client.Model.Strong.WorkspaceObject object6 = workspaceObjectArray[num7];
                    Teamcenter.Soa.Client.Model.ModelObject[] objArray10 = new Teamcenter.Soa.Client.Model.ModelObject[] { object6 };
                    string[] strArray8 = new string[] { "object_string", "object_type" };
                    service.RefreshObjects(objArray10);
                    service.GetProperties(objArray10, strArray8);
                    string object_string = object6.Object_string;
                    string object_type = object6.Object_type;
                    if ((object_type == "Folder") || (object_type == "Newstuff Folder") || (object_type == "Mail Folder"))
                    {
                        ALLOBJECT item = new ALLOBJECT {
                            workobject = object6
                        };
                        Teamcenter.Soa.Client.Model.Strong.Folder folder3 = object6 as Teamcenter.Soa.Client.Model.Strong.Folder;
                        if (object_type == "Folder")
                        {
                            TreeNode node10 = new TreeNode(object_string, 1, 1);
                            item.treenode = node10;
                            item.name = object_string;
                            item.uid = object6.Uid;
                            nownode.Nodes.Add(node10);
                        }
                        else if (object_type == "Newstuff Folder")
                        {
                            TreeNode node11 = new TreeNode(object_string, 6, 6);
                            item.treenode = node11;
                            item.name = object_string;
                            item.uid = object6.Uid;
                            nownode.Nodes.Add(node11);
                        }
                        else if (object_type == "Mail Folder")
                        {
                            TreeNode node12 = new TreeNode(object_string, 5, 5);
                            item.treenode = node12;
                            item.name = object_string;
                            item.uid = object6.Uid;
                            nownode.Nodes.Add(node12);
                        }
                        this.alllist.Add(item);
                        this.folderlist.Add(item);
                    }
                    else if ((((object_type == "Item") || (object_type == "D5Product")) || ((object_type == "D5AsmPart") || (object_type == "D5Part"))) || ((object_type == "D5StdFasteners") || (object_type == "D5CommonParts")))
                    {
                        ALLOBJECT item = new ALLOBJECT {
                            workobject = object6
                        };
                        Teamcenter.Soa.Client.Model.Strong.Item item2 = object6 as Teamcenter.Soa.Client.Model.Strong.Item;
                        TreeNode node13 = new TreeNode(object_string, 3, 3);
                        item.treenode = node13;
                        item.name = object_string;
                        item.uid = object6.Uid;
                        nownode.Nodes.Add(node13);
                        this.alllist.Add(item);
                        this.itemlist.Add(item);
                    }
                }
                foreach (TreeNode node14 in nownode.Nodes)
                {
                    node14.EnsureVisible();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelloTeamcenter.form.OpenFromTC));
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.treeView1 = new System.Windows.Forms.TreeView();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 0x14d);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x4f, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "数据集名称：";
            this.textBox1.Location = new System.Drawing.Point(0x69, 0x149);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(0xc5, 20);
            this.textBox1.TabIndex = 2;
            this.textBox1.TabStop = false;
            this.button1.Location = new System.Drawing.Point(0x1be, 0x144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(0x4b, 0x19);
            this.button1.TabIndex = 3;
            this.button1.Tag = "";
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button2.Location = new System.Drawing.Point(0x1be, 0x163);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(0x4b, 0x19);
            this.button2.TabIndex = 4;
            this.button2.Text = "查找->";
            this.button2.UseVisualStyleBackColor = true;
            this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer) resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "autocad_01.ico");
            this.imageList1.Images.SetKeyName(1, "FOLDER.ICO");
            this.imageList1.Images.SetKeyName(2, "FOLDEROP.ICO");
            this.imageList1.Images.SetKeyName(3, "item.ico");
            this.imageList1.Images.SetKeyName(4, "itemrev.ico");
            this.imageList1.Images.SetKeyName(5, "mail.ico");
            this.imageList1.Images.SetKeyName(6, "Newstuff_Folder.png");
            this.imageList1.Images.SetKeyName(7, "tai.ico");
            this.treeView1.ImageIndex = 7;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(14, 13);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 7;
            this.treeView1.Size = new System.Drawing.Size(0x1fd, 0x130);
            this.treeView1.TabIndex = 5;
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x21a, 0x182);
            base.Controls.Add(this.treeView1);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "OpenFromTC";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打开";
            base.TopMost = true;
            base.Load += new System.EventHandler(this.OpenFromTC_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
