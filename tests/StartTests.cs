/*
 * Checks the started host through the Host helper: one test expects the API test page and filter
 * editor in their tabs and a listed archived 200 session; the other removes the API tab, restores
 * it from the menu, and expects the same page back and selected.
 */
using System.Linq;
using System.Windows.Forms;
using APITesting;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensBothTabsAndTheArchiveNamedOnTheCommandLine()
        {
            Assert.IsType<APITestUI>(Host.Tab("API测试").Controls[0]);
            Assert.IsType<FiltersEditor>(Host.Tab("过滤器").Controls[0]);
            Assert.Contains(Host.Archived, s => s.fullUrl.EndsWith("/archived") && s.responseCode == 200);
            Assert.True(Host.Listed(Host.Archived[0]));
        }

        [Fact]
        public void ClosedApiTabComesBackFromTheTabsMenuAsTheSamePage()
        {
            TabPage oPage = Host.Tab("API测试");
            Host.Do(() => Host.UI.tabsViews.TabPages.Remove(oPage));
            // A null result confirms the tab is gone before the menu restores it.
            Assert.Null(Host.Tab("API测试"));
            Host.Do(() =>
            {
                ToolStripMenuItem mnuTabs = (ToolStripMenuItem)Host.UI.MainMenuStrip.Items[0];
                // The entry is found by the tab's title.
                mnuTabs.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "API测试").PerformClick();
            });
            Assert.Same(oPage, Host.Tab("API测试"));
            Assert.Same(oPage, Host.Get(() => Host.UI.tabsViews.SelectedTab));
        }
    }
}
