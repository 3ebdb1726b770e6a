/*
 * Tests three small plug-in commands, each in a fresh Cad session. setPathType reads a type file
 * from TEMP into the static pathType table, keyed by document name, and replaces any earlier
 * entry. setReadOnly prints a console message. insertBomMXL, when it is the first command of the
 * session, prints the positions of the mxl and mxn blocks.
 */
using System.IO;
using System.Reflection;
using Xunit;
using CadApplication = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace HelloTeamcenter.Tests
{
    public class HelperCommandTests
    {
        static readonly string Temp = System.Environment.GetEnvironmentVariable("TEMP");

        [Fact]
        public void Set_path_type_records_the_latest_type_of_the_active_drawing_only_when_dwg_type_txt_is_there()
        {
            using (var cad = new Cad())
            {
                // Deleting the file first makes the first call run without a type file, whatever
                // an earlier run left in TEMP; File.Delete does not throw when the file is absent.
                File.Delete(Temp + "/dwg_type.txt");
                cad.Hello.setPathType();
                Assert.False(Teamcenter.Hello.Hello.pathType.ContainsKey(cad.Document.Name));

                File.WriteAllText(Temp + "/dwg_type.txt", "GB\n");
                cad.Hello.setPathType();
                Assert.Equal("GB", Teamcenter.Hello.Hello.pathType[cad.Document.Name]);
                // The command consumes the file, so each later type needs a fresh write before the
                // next call.
                Assert.False(File.Exists(Temp + "/dwg_type.txt"));

                // A second type for the same drawing replaces the first.
                File.WriteAllText(Temp + "/dwg_type.txt", "ISO\n");
                cad.Hello.setPathType();
                Assert.Equal("ISO", Teamcenter.Hello.Hello.pathType[cad.Document.Name]);
            }
        }

        [Fact]
        public void Set_read_only_locks_the_document()
        {
            using (var cad = new Cad())
            {
                cad.Hello.setReadOnly();
                Assert.Equal("锁定当前文档", cad.Output);
            }
        }

        [Fact]
        public void Mxl_test_as_the_first_command_prints_the_mxl_and_mxn_positions()
        {
            using (var cad = new Cad())
            {
                // The drawing here is XML text: two block definitions and one insert of each, at
                // (240, 56) and (240, 63.5). The expected output echoes those points with Z=0.
                File.WriteAllText(cad.Folder + "/mxl.dwg", "<drawing><block name=\"mxl\"/><block name=\"mxn\"/>" +
                    "<insert block=\"mxl\" x=\"240\" y=\"56\"/><insert block=\"mxn\" x=\"240\" y=\"63.5\"/></drawing>");
                CadApplication.DocumentManager.Open(cad.Folder + "/mxl.dwg", false);
                // No other command has run in this session yet.
                typeof(Teamcenter.Hello.Hello).GetField("ed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                Assert.False(cad.Hello.insertBomMXL());
                // The output has one name line and one X|Y|Z line per block, mxl before mxn.
                Assert.Equal("获取明细栏 mxl \nX=240 | Y=56 | Z=0\n获取明细栏 mxn \nX=240 | Y=63.5 | Z=0\n", cad.Output);
            }
        }
    }
}
