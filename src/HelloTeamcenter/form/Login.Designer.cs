namespace HelloTeamcenter.form
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Login
    {
        public Label label1;
        public Label label2;
        public Label label3;
        public Label label4;
        public Label label5;
        public TextBox textBox1;
        public TextBox textBox2;
        public TextBox textBox3;
        public TextBox textBox4;
        public TextBox textBox5;
        public Button button1;
        public Button button2;

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.textBox1 = new TextBox();
            this.textBox2 = new TextBox();
            this.textBox3 = new TextBox();
            this.textBox4 = new TextBox();
            this.textBox5 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Text = "服务器地址：";
            this.textBox1.Location = new Point(90, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(220, 20);
            this.textBox1.TabIndex = 0;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 46);
            this.label2.Name = "label2";
            this.label2.Text = "用户名：";
            this.textBox2.Location = new Point(90, 42);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(220, 20);
            this.textBox2.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 76);
            this.label3.Name = "label3";
            this.label3.Text = "密码：";
            this.textBox3.Location = new Point(90, 72);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(220, 20);
            this.textBox3.TabIndex = 2;
            this.textBox3.PasswordChar = '*';
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 106);
            this.label4.Name = "label4";
            this.label4.Text = "组：";
            this.textBox4.Location = new Point(90, 102);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new Size(220, 20);
            this.textBox4.TabIndex = 3;
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 136);
            this.label5.Name = "label5";
            this.label5.Text = "角色：";
            this.textBox5.Location = new Point(90, 132);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new Size(220, 20);
            this.textBox5.TabIndex = 4;
            this.button1.Location = new Point(154, 165);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 25);
            this.button1.TabIndex = 5;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button2.Location = new Point(235, 165);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 25);
            this.button2.TabIndex = 6;
            this.button2.Text = "取消";
            this.button2.UseVisualStyleBackColor = true;
            base.AcceptButton = this.button1;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(324, 202);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.textBox5);
            base.Controls.Add(this.textBox4);
            base.Controls.Add(this.textBox3);
            base.Controls.Add(this.textBox2);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Login";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "登录";
            base.TopMost = true;
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
