/*
 * Exercises three public entry points of the Hello plug-in inside a Cad fixture: reading an item
 * id and revision from a TEMP text file, attaching a template Word dataset to a revision, and
 * printing what an item-name query finds. Each test builds its own Cad in a using block. The
 * dataset and query tests call Login first because they reach the server, while the file test does
 * not. Results are checked through printed output, a private static field read by reflection, and
 * files on disk.
 */
using System.IO;
using System.Reflection;
using Teamcenter.Soa.Client.Model.Strong;
using Xunit;

namespace HelloTeamcenter.Tests
{
    public class PublicCallTests
    {
        /// <summary>
        /// Read once from the environment; paths are built by appending "/name", so a null TEMP
        /// would give paths rooted at "/".
        /// </summary>
        static readonly string Temp = System.Environment.GetEnvironmentVariable("TEMP");

        [Fact]
        public void Get_item_info_reads_the_id_and_revision_and_deletes_the_file()
        {
            using (var cad = new Cad())
            {
                // One line, id and revision split by a pipe; the assertions below expect P-1000
                // and A to come out of it.
                File.WriteAllText(Temp + "/open_cad_info.txt", "P-1000|A\n");
                cad.Hello.getItemInfo();
                // itemBean is private and static, so reflection with NonPublic | Static is the
                // only way to see what getItemInfo stored; GetValue takes null because there is no
                // instance.
                object bean = typeof(Teamcenter.Hello.Hello).GetField("itemBean", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Equal("P-1000", bean.GetType().GetProperty("ItemId").GetValue(bean));
                Assert.Equal("A", bean.GetType().GetProperty("ItemRev").GetValue(bean));
                // Reading the info consumes it: the file must be gone afterwards.
                Assert.False(File.Exists(Temp + "/open_cad_info.txt"));
            }
        }

        [Fact]
        public void Update_item_data_set_attaches_the_template_word_file_to_a_revision_without_one()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                var dm = Teamcenter.Services.Strong.Core.DataManagementService.getService(Teamcenter.ClientX.Session.getConnection());
                var rev = (ItemRevision)Teamcenter.Hello.Query.queryItemRevByID("P-1000", "A");
                // Precondition: the seeded revision starts without a Word dataset, otherwise the
                // later True check would prove nothing.
                Assert.False(cad.Hello.checkHasWord(rev, dm));

                cad.Hello.updateItemDataSet(cad.Document.Editor, new hello.BTLClass { Item_id = "P-1000", Materialgrade = "Q235" }, rev, dm, "A");
                Assert.Contains("创建相应的数据集模版成功", cad.Output);

                // Read back through the plug-in's own download, from a clean TEMP copy.
                File.Delete(Temp + "/TPL-001.doc");
                // Must now find the dataset that updateItemDataSet attached.
                Assert.True(cad.Hello.checkHasWord(rev, dm));
                Assert.Equal("template", File.ReadAllText(cad.Hello.downloadfile((Item)Teamcenter.Hello.Query.queryItemByID("P-1000"))));
            }
        }

        [Fact]
        public void Query_items_prints_every_item_the_item_name_query_finds()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                new Teamcenter.Hello.Query().queryItems();
                // Cutting at the "Found Items:" marker keeps earlier output, such as login
                // messages, from satisfying the Contains checks; a missing marker makes IndexOf
                // return -1 and Substring throw.
                string found = cad.Output.Substring(cad.Output.IndexOf("Found Items:"));
                Assert.Contains("TPL-001", found);
                Assert.Contains("P-1000", found);
                Assert.Contains("DR-1000", found);
            }
        }
    }
}
