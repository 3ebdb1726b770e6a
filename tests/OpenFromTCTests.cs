/*
 * Drives the OPEN_FROM_TC tree dialog and its Search dialog against the seeded server. Browse
 * opens the dialog and raises double-clicks down a path of node texts. Each test then presses a
 * button and checks the active document, its read-only state, the title block's 版本 attribute and
 * the texts of the message boxes. MessageBoxes answers the boxes in the order they appear, so the
 * answers must be listed in that order.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HelloTeamcenter.Tests
{
    /// <summary>OPEN_FROM_TC and its Search dialog, on the seeded item DWG-2001 (rev A released, rev B working), each with a D5DWG drawing.</summary>
    public class OpenFromTCTests
    {
        /// <summary>OPEN_FROM_TC, then a double-click on each named node below Home in turn; the last one stays selected.</summary>
        static form.OpenFromTC Browse(Cad cad, params string[] path)
        {
            cad.Hello.openformtc();
            var dialog = Cad.OpenForm<form.OpenFromTC>();
            // Node 0 is the root, so path texts name its children and their descendants.
            TreeNode node = dialog.treeView1.Nodes[0];
            foreach (string text in path)
            {
                // Single throws unless exactly one child has the text, so a path that does not
                // match the seeded tree fails at the step that misses.
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
                dialog.treeView1.SelectedNode = node;
                // OnNodeMouseDoubleClick is protected, so reflection raises it. The node is
                // selected first so that SelectedNode is the clicked node, as after a real
                // double-click.
                typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dialog.treeView1, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            }
            return dialog;
        }

        [Fact]
        public void The_chosen_drawing_is_checked_out_downloaded_and_opened_and_a_second_check_out_is_refused()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                using (var boxes = new MessageBoxes("Yes", "Yes"))
                    Browse(cad, "图纸", "DWG-2001-底座", "DWG-2001/B-底座", "DWG-2001/B").button1.PerformClick();
                Assert.EndsWith("DWG-2001-B.dwg", cad.Document.Name);
                Assert.False(cad.Document.IsReadOnly);
                Assert.Equal("B", cad.Blocks("标题栏").Single()["版本"]);
                Assert.Contains("文件已签出", cad.Output);

                using (var boxes = new MessageBoxes("Yes", "Yes", "OK"))
                {
                    Browse(cad, "图纸", "DWG-2001-底座", "DWG-2001/B-底座", "DWG-2001/B").button1.PerformClick();
                    Assert.Equal("对不起，文件已签出！请确认文件签入后执行此操作", boxes.Texts.Last());
                }
            }
        }

        [Fact]
        public void A_drawing_the_user_cannot_modify_opens_read_only_when_asked()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes", "Yes"))
            {
                cad.Login();
                Browse(cad, "图纸", "DWG-2001-底座", "DWG-2001/A-底座", "DWG-2001/A").button1.PerformClick();
                // The last box asks whether to open read-only for revision A. Answering Yes is why
                // the document ends up read-only with A in the title block.
                Assert.Equal("您没有修改权限，是否以只读方式打开？", boxes.Texts.Last());
                Assert.True(cad.Document.IsReadOnly);
                Assert.Equal("A", cad.Blocks("标题栏").Single()["版本"]);
            }
        }

        [Fact]
        public void A_selection_that_is_not_a_dataset_is_refused()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login();
                // With only 图纸 browsed, the selected node is not a dataset, so a single box
                // appears and the harness's sample.dwg stays active.
                Browse(cad, "图纸").button1.PerformClick();
                Assert.Equal(new[] { "请选择正确的数据集类型" }, boxes.Texts);
                Assert.EndsWith("sample.dwg", cad.Document.Name);
            }
        }

        [Fact]
        public void Search_finds_an_item_by_id_and_opens_its_latest_drawing()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes", "No"))
            {
                cad.Login();
                // button2 of the tree dialog opens the Search form.
                Browse(cad).button2.PerformClick();
                var search = Cad.OpenForm<form.Search>();
                search.textBox1.Text = "DWG-2001";
                search.button1.PerformClick();
                // A result line is the item id, two spaces, then the item name.
                Assert.Equal(new object[] { "DWG-2001  底座" }, search.listBox1.Items.Cast<object>());
                search.listBox1.SelectedIndex = 0;
                search.button2.PerformClick();
                Assert.Equal(new[] { "您是否确定打开该图纸？", "是否签出？" }, boxes.Texts);
                Assert.Equal("B", cad.Blocks("标题栏").Single()["版本"]);
                Assert.False(cad.Document.IsReadOnly);
            }
        }
    }
}
