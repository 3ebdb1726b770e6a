/*
 * Builds the login dialog and pre-fills its five text boxes from login.ini in the TEMP folder when
 * that file exists; the public fields only hold values and are not read or written here.
 */
namespace HelloTeamcenter.form
{
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// 登录对话框：Hello 给两个按钮挂上处理函数，并把输入框的内容抄到这些字段里。
    /// </summary>
    public partial class Login : Form
    {
        public ZwSoft.ZwCAD.ApplicationServices.Document appodc;
        public string m_WebAddress;
        public string username;
        public string password;
        public string usergroup;
        public string userrole;

        public Login()
        {
            this.InitializeComponent();
            // 上次成功登录时 Hello 写下的 地址|用户||组|角色||（不存密码）
            string login_ini = System.Environment.GetEnvironmentVariable("TEMP") + "\\login.ini";
            if (File.Exists(login_ini))
            {
                // TrimEnd removes the trailing newline so the last field does not keep it. For
                // example "host|user1||grp|role||" splits into seven parts, and the empty third
                // part leaves the password box blank.
                string[] parts = File.ReadAllText(login_ini).TrimEnd('\r', '\n').Split('|');
                // A file with fewer than five parts is ignored and the boxes stay empty, so there
                // is no out-of-range indexing.
                if (parts.Length >= 5)
                {
                    this.textBox1.Text = parts[0];
                    this.textBox2.Text = parts[1];
                    this.textBox3.Text = parts[2];
                    this.textBox4.Text = parts[3];
                    this.textBox5.Text = parts[4];
                }
            }
        }
    }
}
