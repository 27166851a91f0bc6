using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SetupWizard.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void OpensOnTheFirstPageAndMovesThroughThePages()
        {
            Wizard.Lay();
            Wizard wizard = Wizard.Start();
            try
            {
                Assert.Equal("Welcome", wizard.Title);
                Assert.False(wizard.Do(() => wizard.Field<ToolStripButton>("butBack").Enabled));

                wizard.Click("butNext");
                Assert.Equal("Wizard Mode", wizard.Title);
                wizard.Click("butBack");
                Assert.Equal("Welcome", wizard.Title);
            }
            finally
            {
                wizard.Close();
            }
        }
    }
}
