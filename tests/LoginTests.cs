/*
 * Covers login and logout through the Cad harness. A right password prints the success text,
 * writes login.ini and lets OPEN_FROM_TC show its dialog. A wrong one gives a single refusal box
 * and no dialog. Logging out makes the next command show the login form instead.
 */
using System.IO;
using Xunit;

namespace HelloTeamcenter.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Login_with_the_right_password_keeps_the_user_and_writes_login_ini_without_the_password()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                Assert.Contains("登录成功", cad.Output);
                // login.ini is pipe-separated, and the empty third field is where the password
                // would go, so the server, user, group and role are kept but the password is not.
                Assert.Equal("http://localhost:7001/tc|zhangsan||dba|DBA||",
                    File.ReadAllText(System.Environment.GetEnvironmentVariable("TEMP") + "/login.ini").Trim());
                cad.Hello.openformtc();
                Assert.NotNull(Cad.OpenForm<form.OpenFromTC>());
            }
        }

        [Fact]
        public void Login_with_a_wrong_password_is_refused()
        {
            using (var cad = new Cad())
            using (var boxes = new MessageBoxes("OK"))
            {
                cad.Login(password: "wrong");
                Assert.Equal(new[] { "对不起，登录失败，请确认" }, boxes.Texts);
                Assert.DoesNotContain("登录成功", cad.Output);
                cad.Hello.openformtc();
                Assert.Null(Cad.OpenForm<form.OpenFromTC>());
            }
        }

        [Fact]
        public void Logout_forgets_the_user_so_the_next_command_asks_for_login()
        {
            using (var cad = new Cad())
            {
                cad.Login();
                cad.Hello.layout();
                cad.Hello.openformtc();
                // After layout the user is forgotten: OPEN_FROM_TC opens the login form instead of
                // its browser.
                Assert.Null(Cad.OpenForm<form.OpenFromTC>());
                Assert.NotNull(Cad.OpenForm<form.Login>());
            }
        }
    }
}
