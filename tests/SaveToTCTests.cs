/*
 * Drives the SAVE_TO_TC and save-as flows of the plug-in on the sample drawing, then reads back
 * from the server what they created or changed. Retype edits title-block and parts-list attributes
 * in the open drawing, SaveNew runs a first save through the SaveToTC dialog, and Get and Children
 * read properties and BOM lines through the DataManagement and StructureManagement services.
 * Within a test, order matters: the update test needs SaveNew to create HT-1001 before its second
 * savetotc can find it. Each test asserts the exact sequence of message boxes recorded by the
 * MessageBoxes fixture.
 */
using System.IO;
using System.Linq;
using Teamcenter.ClientX;
using Teamcenter.Hello;
using Teamcenter.Services.Strong.Cad;
using Teamcenter.Services.Strong.Cad._2007_01.StructureManagement;
using Teamcenter.Services.Strong.Core;
using Teamcenter.Services.Strong.Core._2007_06.DataManagement;
using Teamcenter.Soa.Client;
using Teamcenter.Soa.Client.Model;
using Teamcenter.Soa.Client.Model.Strong;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;

namespace HelloTeamcenter.Tests
{
    public class SaveToTCTests
    {
        /// <summary>Changes an attribute of the block references that hold the old value, as a user editing the drawing would.</summary>
        static void Retype(Cad cad, string block, string tag, string from, string to)
        {
            var db = cad.Document.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Every entity of the current space is opened for write, but only references to
                // the named block with an attribute of that tag holding exactly the old text
                // change; a value the drawing does not hold is silently skipped.
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForWrite) is BlockReference br && br.Name == block)
                        foreach (ObjectId att in br.AttributeCollection)
                            if (tr.GetObject(att, OpenMode.ForWrite) is AttributeReference a && a.Tag == tag && a.TextString == from)
                                a.TextString = to;
                // Without Commit the edits would be rolled back when the transaction is disposed.
                tr.Commit();
            }
        }

        /// <summary>
        /// A property, so every use asks getService on the current connection; it must be read
        /// after Login.
        /// </summary>
        static DataManagementService Dm => DataManagementService.getService(Session.getConnection());

        static string[] Get(ModelObject o, params string[] names)
        {
            // The names are fetched into the client object first, so the displayable values read
            // next are loaded; results follow the order of names, e.g. Get(rev, "object_type",
            // "object_name") gives { type, name }.
            Dm.GetProperties(new[] { o }, names);
            return names.Select(n => o.GetPropertyDisplayableValue(n)).ToArray();
        }

        /// <summary>Each BOM line under the revision, as "item id×quantity×remark".</summary>
        internal static string[] Children(ItemRevision rev)
        {
            // A BOM window is opened on the revision and the top line of its single output is
            // used.
            var window = StructureManagementService.getService(Session.getConnection())
                .CreateBOMWindows(new[] { new CreateBOMWindowsInfo { ItemRev = rev } }).Output[0];
            // bl_child_lines has to be fetched before Bl_child_lines can be read.
            Dm.GetProperties(new ModelObject[] { window.BomLine }, new[] { "bl_child_lines" });
            // Each child becomes id×quantity×remark, e.g. HT-1002×2×焊接, in the order the server
            // lists the child lines.
            return window.BomLine.Bl_child_lines.Select(l => string.Join("×", Get(l, "bl_item_item_id", "bl_quantity", "JK8Remark"))).ToArray();
        }

        /// <summary>SAVE_TO_TC on the sample drawing (HT-1001/A, not on the server), 图纸 and D5AsmPart chosen, OK, BOM Yes.</summary>
        static void SaveNew(Cad cad)
        {
            // savetotc opens the SaveToTC dialog, which OpenForm then returns so the test can fill
            // it in as a user would.
            cad.Hello.savetotc();
            var dialog = Cad.OpenForm<form.SaveToTC>();
            // Single throws unless exactly one folder is named 图纸, so a duplicate folder name
            // fails here.
            dialog.treeView1.SelectedNode = dialog.folderlist.Single(f => f.name == "图纸").treenode;
            dialog.comboBox1.Text = "D5AsmPart";
            dialog.button1.PerformClick();
        }

        [Fact]
        public void Save_of_a_new_drawing_creates_item_revision_dataset_with_the_drawing_and_bom()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes"))
            {
                cad.Login();
                SaveNew(cad);
                // A new item gets only the BOM question; the update question seen in later tests
                // does not appear because HT-1001 was not on the server.
                Assert.Equal(new[] { "是否刷新BOM" }, boxes.Texts);

                var rev = (ItemRevision)Query.queryItemRevByID("HT-1001", "A");
                // The type comes from the combo box; the name and description come from the title
                // block, the description being the 设计 attribute, as the update test's retype
                // shows.
                Assert.Equal(new[] { "D5AsmPartRevision", "支架总成", "张三" }, Get(rev, "object_type", "object_name", "object_desc"));
                Assert.Equal(new[] { "Q235", "2.5" }, Get(rev.IMAN_master_form_rev[0], "material", "weight"));
                // The dataset is reached by expanding IMAN_specification relations from the
                // revision; Single requires exactly one such object.
                var dataset = (Dataset)Dm.ExpandGRMRelationsForPrimary(new[] { rev }, new ExpandGRMRelationsPref
                { Info = new[] { new RelationAndTypesFilter2 { RelationName = "IMAN_specification" } } }).Output[0].OtherSideObjData[0].OtherSideObjects.Single();
                Assert.Equal(new[] { "D5DWG", "HT-1001支架总成" }, Get(dataset, "object_type", "object_name"));
                // Only loads ref_list so Ref_list can be read; the returned strings are unused.
                Get(dataset, "ref_list");
                var file = new FileManagementUtility(Session.getConnection()).GetFiles(dataset.Ref_list).GetFiles().Single();
                // The uploaded file must match the drawing's text exactly.
                Assert.Equal(File.ReadAllText(cad.Document.Name), File.ReadAllText(file.FullName));
                // One BOM line per parts-list row, carrying its quantity and remark.
                Assert.Equal(new[] { "HT-1002×2×焊接", "HT-1003×4×无" }, Children(rev));
                // Child items are created as D5Part, each with a revision A holding the material.
                Assert.Equal(new[] { "D5Part" }, Get(Query.queryItemByID("HT-1002"), "object_type"));
                Assert.Equal(new[] { "Q235" }, Get(((ItemRevision)Query.queryItemRevByID("HT-1002", "A")).IMAN_master_form_rev[0], "material"));
            }
        }

        [Fact]
        public void Save_as_to_a_node_that_is_not_a_plain_folder_is_refused()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login();
                cad.Hello.saveas();
                var dialog = Cad.OpenForm<form.SaveToTC>();
                // Nodes[0] is the tree root rather than a folder, which is what triggers the
                // refusal.
                dialog.treeView1.SelectedNode = dialog.treeView1.Nodes[0];
                dialog.button1.PerformClick();
                Assert.Equal(new[] { "请选择真实的文件夹！" }, boxes.Texts);
                // Refused before anything is created, and the dialog stays open for another
                // choice.
                Assert.Null(Query.queryItemByID("HT-1001"));
                Assert.False(dialog.IsDisposed);
            }
        }

        [Fact]
        public void Query_lookups_return_the_item_or_revision_or_null()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                Assert.Equal("DR-1000/A-支架图", ((ItemRevision)Query.queryItemRevByID("DR-1000", "A")).Object_string);
                // A missing revision of an existing item and a missing item both give null rather
                // than an exception.
                Assert.Null(Query.queryItemRevByID("DR-1000", "B"));
                Assert.Equal("P-1000-支架", ((Item)Query.queryItemByID("P-1000")).Object_string);
                Assert.Null(Query.queryItemByID("P-9999"));
            }
        }

        [Fact]
        public void Save_of_a_drawing_whose_item_exists_updates_its_values_and_bom()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes", "Yes", "Yes", "Yes"))
            {
                cad.Login();
                SaveNew(cad);
                Retype(cad, "标题栏", "名称", "支架总成", "支架总成B");
                Retype(cad, "标题栏", "设计", "张三", "李四");
                Retype(cad, "标题栏", "材料", "Q235", "45");
                // Quantity 4 sits on the HT-1003 row, so only that BOM line should change.
                Retype(cad, "1-明细栏填写内容", "数量", "4", "6");
                cad.Hello.savetotc();
                // Boxes in order: SaveNew's BOM question, the update question, one overwrite
                // question for the conflicting material, the BOM question again; the name and
                // designer changes raise no question.
                Assert.Equal(new[] { "是否刷新BOM", "找到对应标题栏Item，是否更新？",
                    "当前标题栏图纸:材料属性值45与系统内:material属性值Q235不一致,是否覆盖系统内属性?", "是否刷新BOM" }, boxes.Texts);
                var rev = (ItemRevision)Query.queryItemRevByID("HT-1001", "A");
                Assert.Equal(new[] { "支架总成B" }, Get(Query.queryItemByID("HT-1001"), "object_name"));
                Assert.Equal(new[] { "李四" }, Get(rev, "object_desc"));
                Assert.Equal(new[] { "45", "2.5" }, Get(rev.IMAN_master_form_rev[0], "material", "weight"));
                Assert.Equal(new[] { "HT-1002×2×焊接", "HT-1003×6×无" }, Children(rev));
                Get(rev, "structure_revisions");
                // After the BOM rewrite, the structure revision's checked_out value must display
                // empty.
                Assert.Equal(new[] { "" }, Get(rev.Structure_revisions.Single(), "checked_out"));
            }
        }

        [Fact]
        public void Save_of_a_drawing_whose_revision_is_not_on_the_server_leaves_the_other_revision()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes"))
            {
                cad.Login();
                // HT-4001 is seeded with revision A only, so asking for B exercises the
                // missing-revision path.
                Retype(cad, "标题栏", "图号", "HT-1001", "HT-4001");
                Retype(cad, "标题栏", "版本", "A", "B");
                cad.Hello.savetotc();
                Assert.Equal(new[] { "找到对应标题栏Item，是否更新？" }, boxes.Texts);
                Assert.Contains("Item没有对应版本", cad.Output);
                var rev = (ItemRevision)Query.queryItemRevByID("HT-4001", "A");
                // Revision A keeps its seeded description and its own BOM lines instead of the
                // drawing's HT-1002/HT-1003 rows.
                Assert.Equal(new[] { "李四" }, Get(rev, "object_desc"));
                Assert.Equal(new[] { "HT-4002×2×焊接", "HT-4003×4×无" }, Children(rev));
            }
        }

        [Fact]
        public void Save_of_a_drawing_whose_revision_is_released_is_refused()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("Yes", "OK"))
            {
                cad.Login();
                Retype(cad, "标题栏", "图号", "HT-1001", "DR-1000");
                // With the bypass on the released revision is modifiable, so only the release check stands in the way.
                S8.Services.Strong.Bypass.S8SoaBypassServiceService.getService(Session.getConnection()).SetBypass(true);
                cad.Hello.savetotc();
                // The update question is answered, then the release check stops the save.
                Assert.Equal(new[] { "找到对应标题栏Item，是否更新？", "Item ID为DR-1000的最新版本已发布！" }, boxes.Texts);
                var rev = (ItemRevision)Query.queryItemRevByID("DR-1000", "A");
                // Empty values show nothing from the drawing was written to the released revision
                // or its form.
                Assert.Equal(new[] { "" }, Get(rev, "object_desc"));
                Assert.Equal(new[] { "" }, Get(rev.IMAN_master_form_rev[0], "material"));
            }
        }
    }
}
