/*
 * Tests pulling server values into the open drawing: UPDATE_FROM_TC fills the title block and U8
 * code block, and UPDATE_BOM_FROM_TC draws a parts-list header and one row per BOM line at a point
 * read from the console. Each test opens a copy of the sample drawing retargeted to a seeded item,
 * so the drawing's item id decides what is read. Console.SetIn supplies the point answers before
 * the command runs.
 */
using System;
using System.IO;
using System.Linq;
using Teamcenter.Hello;
using Teamcenter.Soa.Client.Model.Strong;
using Xunit;
using CadApplication = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace HelloTeamcenter.Tests
{
    /// <summary>UPDATE_FROM_TC and UPDATE_BOM_FROM_TC against the seeded items HT-4001/A (two BOM lines), HT-2001/A (one) and DR-1000/A (released).</summary>
    public class UpdateFromTcTests
    {
        /// <summary>Opens a copy of the sample drawing whose title block names another item.</summary>
        static void OpenDrawingOf(Cad cad, string itemId)
        {
            string path = cad.Folder + "/" + itemId + ".dwg";
            // A plain text replace of every quoted "HT-1001", so the sample file must hold the id
            // in that quoted form.
            File.WriteAllText(path, File.ReadAllText(cad.Folder + "/sample.dwg").Replace("\"HT-1001\"", "\"" + itemId + "\""));
            // The second argument false opens the copy for writing, which the commands need to
            // change its blocks.
            CadApplication.DocumentManager.Open(path, false);
        }

        /// <summary>The rows of the parts list UPDATE_BOM_FROM_TC wrote (序号 代号 名称 数量 备注).</summary>
        static string[] Rows(Cad cad) =>
            cad.Blocks("1-明细栏填写内容").Select(r => string.Join(" ", r["序号"], r["代号"], r["名称"], r["数量"], r["备注"])).ToArray();

        [Fact]
        public void Update_from_tc_writes_the_item_revision_and_form_values_into_the_title_block()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login();
                OpenDrawingOf(cad, "HT-4001");
                cad.Hello.updateFromTc();
                // A successful sync shows exactly one box.
                Assert.Equal(new[] { "属性同步结束！" }, boxes.Texts);
                var title = cad.Blocks("标题栏").Single();
                Assert.Equal(new[] { "HT-4001", "A", "支架组件", "李四", "Q345", "3.2" },
                    new[] { title["图号"], title["版本"], title["名称"], title["设计"], title["材料"], title["重量"] });
                // The U8 code lands in its own block, separate from the title block.
                Assert.Equal("U8-4001", cad.Blocks("1-U8编码栏").Single()["U8编码"]);
            }
        }

        [Fact]
        public void Update_from_tc_refuses_a_released_revision_and_leaves_the_title_block()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login();
                OpenDrawingOf(cad, "DR-1000");
                cad.Hello.updateFromTc();
                Assert.Equal(new[] { "Item ID为DR-1000的最新版本已发布！" }, boxes.Texts);
                // The sample's name survives, so nothing was written after the refusal.
                Assert.Equal("支架总成", cad.Blocks("标题栏").Single()["名称"]);
            }
        }

        [Fact]
        public void Update_bom_from_tc_replaces_the_parts_list_with_a_header_and_the_bom_lines_that_save_to_tc_reads()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK", "OK", "Yes", "No", "No", "Yes"))
            {
                cad.Login();
                OpenDrawingOf(cad, "HT-4001");
                // One point per run: 0,0 for the first and 10,20 for the second.
                Console.SetIn(new StringReader("0,0\n10,20\n"));
                cad.Hello.updateBomFromTc();
                // A second run must leave one header and two rows, so it replaces the earlier
                // parts list rather than adding to it.
                cad.Hello.updateBomFromTc();
                Assert.Equal(new[] { "明细表结构创建完毕，BOM更新完成！", "明细表结构创建完毕，BOM更新完成！" }, boxes.Texts);
                Assert.Equal("序号 代号 名称 数量 材料 备注", string.Join(" ", cad.Blocks("1-明细栏表头").Single().Values));
                // Rows are numbered from 1 in BOM order, with code, name, quantity and remark from
                // each line.
                Assert.Equal(new[] { "1 HT-4002 底板 2 焊接", "2 HT-4003 立柱 4 无" }, Rows(cad));

                // SAVE_TO_TC counts the rows UPDATE_BOM_FROM_TC wrote, and its BOM refresh keeps them.
                cad.Hello.savetotc();
                // The BOM question is the last box SAVE_TO_TC shows here.
                Assert.Equal("是否刷新BOM", boxes.Texts.Last());
                Assert.Contains("明细栏个数为:2", cad.Output);
                // Saving the rows back reproduces the same two BOM lines.
                Assert.Equal(new[] { "HT-4002×2×焊接", "HT-4003×4×无" }, SaveToTCTests.Children((ItemRevision)Query.queryItemRevByID("HT-4001", "A")));
            }
        }

        [Fact]
        public void Update_bom_from_tc_writes_a_one_line_bom()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login();
                OpenDrawingOf(cad, "HT-2001");
                // A single point, as this item has one BOM line.
                Console.SetIn(new StringReader("0,0\n"));
                cad.Hello.updateBomFromTc();
                Assert.Single(cad.Blocks("1-明细栏表头"));
                Assert.Equal(new[] { "1 HT-4003 立柱 1 外购" }, Rows(cad));
            }
        }

        [Fact]
        public void Update_bom_from_tc_with_the_point_prompt_cancelled_places_no_header_or_rows_and_reports_no_update()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes())
            {
                cad.Login();
                OpenDrawingOf(cad, "HT-2001");
                // An empty line cancels the point prompt.
                Console.SetIn(new StringReader("\n"));
                cad.Hello.updateBomFromTc();
                // Cancelling shows no box at all, not even the completion message.
                Assert.Empty(boxes.Texts);
                Assert.Empty(cad.Blocks("1-明细栏表头"));
                Assert.Empty(Rows(cad));
            }
        }
    }
}
