/*
 * Adds a Fiddler tab that hosts an APITestUI editor. OnLoad prepares the tab at once and offers it
 * so the user can bring it back later; both paths go through _PrepareTab, which builds the tab and
 * editor only once.
 */
using System;
using System.Windows.Forms;
using Fiddler;
using System.Drawing;

[assembly: Fiddler.RequiredVersion("2.6.2.0")]
namespace APITesting
{
    public class APITesting : IFiddlerExtension
{
    private TabPage myTabPage;
    APITestUI oEditor;
    /// <summary>
    /// Returns early once the editor exists. myTabPage must already be set, because the editor is
    /// added to it.
    /// </summary>
    void EnsureReady()
    {
        if (null != oEditor) return;
        oEditor = new APITestUI();
        if (CONFIG.flFontSize != oEditor.Font.Size)
        {
            oEditor.Font = new System.Drawing.Font(oEditor.Font.FontFamily, CONFIG.flFontSize);
        }
        myTabPage.Controls.Add(oEditor);
        oEditor.Dock = DockStyle.Fill;
    }


    public void OnLoad()
    {
        // When the offered tab is chosen, _PrepareTab restores and selects the existing tab.
        FiddlerApplication.UI.UNSTABLE_OfferTab("API测试", delegate(object o, EventArgs s)
        {
            _PrepareTab();
                
        });
        _PrepareTab();
    }
    private void _PrepareTab()
    {
        // Repeat calls reuse the tab, adding it back to the tab strip if it was removed.
        if (null != myTabPage)
        {
            if (!FiddlerApplication.UI.tabsViews.Contains(myTabPage))
            {
                FiddlerApplication.UI.tabsViews.Controls.Add(myTabPage);
            }
            FiddlerApplication.UI.tabsViews.SelectedTab = myTabPage;
            return;
        }

        myTabPage = new TabPage("API测试");
        myTabPage.ImageIndex = 36;
        FiddlerApplication.UI.tabsViews.TabPages.Add(myTabPage);
        EnsureReady();
        FiddlerApplication.UI.tabsViews.SelectedTab = myTabPage;
    }



    public void OnBeforeUnload()
    {

    }
}

}
