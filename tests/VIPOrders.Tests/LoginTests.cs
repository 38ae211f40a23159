/*
 * Drives the login dialog through the Ui helper and checks what each outcome leaves in the shared
 * Config and on the dialog, with Config.strLoged holding "true" or "false". A good password opens
 * the main window with twelve shares and three customers. A wrong password, an unknown user, a
 * wrong version number, a third failure and a password-free login each end in their own state.
 */
using System.Data;
using System.Windows.Forms;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginWithPassword_OpensTheMainWindowWithCompaniesAndCustomers()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Assert.Equal("true", ui.Config.strLoged);
                Assert.Equal(12, Ui.Get<ComboBox>(main, "cboSymbel").Items.Count);
                Assert.Equal(12, Ui.Get<ComboBox>(main, "cboShare").Items.Count);
                Assert.Equal(12, ((DataTable)Ui.Get<DataGrid>(main, "dgdCompanies").DataSource).Rows.Count);
                // The broker sees three customers, and the third row's English name is read
                // through the bound DataRowView; afterwards 1001 is the current customer.
                Assert.Equal(3, Ui.Get<ComboBox>(main, "cboNinNum").Items.Count);
                Assert.Equal("Khalid Yousef", ((DataRowView)Ui.Get<ComboBox>(main, "cboPhone").Items[2])["Name_Eng"]);
                Assert.Equal("1001", ui.Config.strCurrentNIN);
            }
        }

        [Fact]
        public void WrongPassword_MarksThePasswordLabel_UnknownUserTheLoginLabel()
        {
            using (Ui ui = new Ui())
            {
                frmLogin login = ui.Login("broker", "wrong");
                Assert.Equal("false", ui.Config.strLoged);
                // For a known user with a wrong password, only the password label carries an
                // error; for an unknown user, the login label does.
                Assert.NotEqual("", login.ErrorProvider1.GetError(login.lblPassword));
                Assert.Equal("", login.ErrorProvider1.GetError(login.lblLogin));
                login = ui.Login("nobody", "x");
                Assert.NotEqual("", login.ErrorProvider1.GetError(login.lblLogin));
            }
        }

        [Fact]
        public void WrongVersion_ShowsTheVersionMessageAndExits()
        {
            using (Ui ui = new Ui())
            {
                // A client version of 0.9 makes the login show the ERROR_VERSION_NUMBER text and
                // leave strLoged at "false".
                ui.Config._VERSION_NUMBER = "0.9";
                ui.Login("broker", "broker");
                Assert.Contains(ui.Messages, m => m.Contains(ui.Config.OutLangData("ERROR_VERSION_NUMBER")));
                Assert.Equal("false", ui.Config.strLoged);
            }
        }

        [Fact]
        public void ThirdFailure_Exits()
        {
            using (Ui ui = new Ui())
            {
                // Ui.Login is given 3 here; three failed tries give three messages, and after the
                // third the dialog is hidden.
                frmLogin login = ui.Login("broker", "wrong", 3);
                Assert.Equal(3, ui.Messages.Count);
                Assert.False(login.Visible);
            }
        }

        [Fact]
        public void LoginWithoutPassword_LetsOnlyInvestorsIn()
        {
            using (Ui ui = new Ui())
            {
                // With password checking off, only an investor number gets in: the broker account
                // is refused with an empty password, while 1002 logs in as Sara Ahmed.
                ui.Config.strChkPsword = "false";
                ui.Login("broker", "");
                Assert.Equal("false", ui.Config.strLoged);
                ui.Login("1002", "");
                Assert.Equal("true", ui.Config.strLoged);
                Assert.Equal("Sara Ahmed", ui.Config.strLoginNameEng);
            }
        }
    }
}
