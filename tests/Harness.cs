using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZwSoft.ZwCAD.ApplicationServices;
using CadApplication = ZwSoft.ZwCAD.ApplicationServices.Application;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HelloTeamcenter.Tests
{
    /// <summary>
    /// What the host does for a test: a fresh server and a fresh copy of the sample drawing as the
    /// active document, the plug-in's command object, and the console output the commands write.
    /// </summary>
    public class Cad : IDisposable
    {
        public readonly Teamcenter.Hello.Hello Hello = new Teamcenter.Hello.Hello();
        public readonly string Folder;
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public Cad()
        {
            Teamcenter.Soa.Client.Server.Reset();
            foreach (Document open in CadApplication.DocumentManager.Cast<Document>().ToList())
                open.CloseAndDiscard();
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Folder = Environment.GetEnvironmentVariable("TEMP") + "/" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Folder);
            File.Copy(Base + "sample.dwg", Folder + "/sample.dwg");
            CadApplication.DocumentManager.Open(Folder + "/sample.dwg", false);
            Console.SetOut(output);
        }

        /// <summary>The test assembly's folder, where the config files lie, as the host's folder ends: with a separator.</summary>
        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        public Document Document => CadApplication.DocumentManager.MdiActiveDocument;

        public string Output => output.ToString();

        public static T OpenForm<T>() where T : Form =>
            System.Windows.Forms.Application.OpenForms.OfType<T>().LastOrDefault(f => !f.IsDisposed);

        /// <summary>LOGIN, then the dialog's boxes filled and OK pressed.</summary>
        public void Login(string user = "zhangsan", string password = "123456", string group = "dba", string role = "DBA")
        {
            Hello.login();
            var login = OpenForm<form.Login>();
            login.textBox1.Text = "http://localhost:7001/tc";
            login.textBox2.Text = user;
            login.textBox3.Text = password;
            login.textBox4.Text = group;
            login.textBox5.Text = role;
            login.button1.PerformClick();
            // The test runner's ApplicationBase lacks the trailing separator that a host's has.
            typeof(Teamcenter.Hello.Hello).GetField("xmlpath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Base);
        }

        /// <summary>The attribute values of the model-space references of a block, one table per reference.</summary>
        public List<Dictionary<string, string>> Blocks(string name)
        {
            var db = Document.Database;
            var found = new List<Dictionary<string, string>>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord)tr.GetObject(db.CurrentSpaceId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in space)
                {
                    var br = tr.GetObject(id, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.BlockReference;
                    if (br == null || br.Name != name)
                        continue;
                    var values = new Dictionary<string, string>();
                    foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId att in br.AttributeCollection)
                    {
                        var a = (ZwSoft.ZwCAD.DatabaseServices.AttributeReference)tr.GetObject(att, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                        values[a.Tag] = a.TextString;
                    }
                    found.Add(values);
                }
            }
            return found;
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }
    }

    /// <summary>
    /// Answers the message boxes the code shows, in order, by clicking the named button, and keeps
    /// their texts. Boxes beyond the answers given are closed with their first button.
    /// </summary>
    public class MessageBoxes : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        readonly Queue<string> answers;
        readonly Timer timer = new Timer { Interval = 50 };

        public MessageBoxes(params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            timer.Tick += delegate
            {
                Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box == null)
                    return;
                Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                List<Button> buttons = box.Controls.OfType<Button>().ToList();
                string answer = this.answers.Count > 0 ? this.answers.Dequeue() : buttons[0].Text;
                Button button = buttons.First(b => b.Text == answer);
                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
