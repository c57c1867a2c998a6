/*
 * Checks the window: a close only minimizes it, niOpen brings it back, Exit asks before quitting
 * from the toolbar or niExit, and the About dialog shows the product and closes on OK.
 */
using System.Linq;
using System.Windows.Forms;
using Allabex.WindowsServiceManager.Forms;
using Xunit;

namespace Allabex.WindowsServiceManager.Tests
{
    public class WindowTests : Harness
    {
        [Fact]
        public void UserCloseOnlyMinimizesAndOpenBringsBack()
        {
            Assert.Equal("Службы", Form.Text);
            Form.Close();
            Assert.False(Form.IsDisposed);
            Assert.Equal(FormWindowState.Minimized, Form.WindowState);

            Click("niOpen");
            Assert.True(Form.Visible);
            Assert.Equal(FormWindowState.Normal, Form.WindowState);
        }

        [Fact]
        public void ExitAsksAndNoKeepsTheProgram()
        {
            Assert.Equal(new[] { "Выйти из программы?\n(Сервисы продолжат свою работу)" },
                Answer(() => Click("tbiExit"), DialogResult.No));
            Assert.True(Form.Visible);

            // Yes to the same question from niExit ends the program, disposing the form.
            Answer(() => Click("niExit"), DialogResult.Yes);
            Assert.True(WaitFor(() => Form.IsDisposed));
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            string product = null;
            WhileModal(() => Click("tbiAbout"), about =>
            {
                // The first control is lblProduct, added first by the designer code, holding the
                // assembly's product name.
                product = about.Controls.Cast<Control>().First().Text;
                ((Button)about.AcceptButton).PerformClick();
                return true;
            });
            Assert.Equal("Службы Allabex", product);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is AboutForm);
        }
    }
}
