namespace HelloTeamcenter.form
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Search
    {
        public Label label1;
        public Label label2;
        public Label label3;
        public Label label4;
        public TextBox textBox1;
        public TextBox textBox2;
        public ComboBox comboBox1;
        public ComboBox comboBox2;
        public Button button1;
        public Button button2;
        public ListBox listBox1;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.textBox1 = new TextBox();
            this.textBox2 = new TextBox();
            this.comboBox1 = new ComboBox();
            this.comboBox2 = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.listBox1 = new ListBox();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Text = "零组件 ID：";
            this.textBox1.Location = new Point(90, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(160, 20);
            this.textBox1.TabIndex = 0;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(270, 16);
            this.label2.Name = "label2";
            this.label2.Text = "名称：";
            this.textBox2.Location = new Point(330, 12);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(160, 20);
            this.textBox2.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 46);
            this.label3.Name = "label3";
            this.label3.Text = "类型：";
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new Point(90, 42);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(160, 21);
            this.comboBox1.TabIndex = 2;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(270, 46);
            this.label4.Name = "label4";
            this.label4.Text = "所有者：";
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox2.Location = new Point(330, 42);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new Size(160, 21);
            this.comboBox2.TabIndex = 3;
            this.button1.Location = new Point(415, 72);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 25);
            this.button1.TabIndex = 4;
            this.button1.Text = "查找";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.listBox1.Location = new Point(15, 105);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new Size(475, 212);
            this.listBox1.TabIndex = 5;
            this.button2.Location = new Point(415, 328);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 25);
            this.button2.TabIndex = 6;
            this.button2.Text = "打开";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            base.AcceptButton = this.button1;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(504, 366);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.listBox1);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.comboBox2);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.comboBox1);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.textBox2);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Search";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "查找";
            base.TopMost = true;
            base.Load += new System.EventHandler(this.Search_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
