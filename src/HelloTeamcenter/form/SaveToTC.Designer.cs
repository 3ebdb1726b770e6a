namespace HelloTeamcenter.form
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class SaveToTC
    {
        public TreeView treeView1;
        public ImageList imageList1;
        public Label label1;
        public ComboBox comboBox1;
        public Button button1;
        public Button button2;
        private IContainer components = null;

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
            this.components = new Container();
            // 与“打开”对话框共用图标：1 文件夹，5 邮件，6 Newstuff，7 Home
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OpenFromTC));
            this.treeView1 = new TreeView();
            this.imageList1 = new ImageList(this.components);
            this.label1 = new Label();
            this.comboBox1 = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            base.SuspendLayout();
            this.imageList1.ImageStream = (ImageListStreamer) resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.treeView1.ImageIndex = 7;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new Point(14, 13);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 7;
            this.treeView1.Size = new Size(509, 304);
            this.treeView1.TabIndex = 0;
            this.treeView1.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 333);
            this.label1.Name = "label1";
            this.label1.Text = "零组件类型：";
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new Point(105, 329);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(197, 21);
            this.comboBox1.TabIndex = 1;
            this.button1.Location = new Point(367, 328);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 25);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button2.Location = new Point(448, 328);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 25);
            this.button2.TabIndex = 3;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(538, 366);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.comboBox1);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.treeView1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "SaveToTC";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "保存到Teamcenter";
            base.TopMost = true;
            base.Load += new System.EventHandler(this.SaveToTC_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
