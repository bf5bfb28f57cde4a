// A plain stand-in for the host program, which can't be had: its main window (session list, tab
// strip, Tabs menu, status bar), its prompt dialog and list view, and the start.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Fiddler
{
    /// <summary>
    /// Builds a window with the session list beside the tab strip, a Tabs menu that
    /// UNSTABLE_OfferTab fills, and a one-label status bar, plus a text prompt and a
    /// double-buffered list view. Sessions are kept in one locked list, which gives their row
    /// numbers and backs GetAllSessions, while a dictionary maps each session to its row.
    /// UpdateSession re-reads the ui- flags on each call and, like SetStatusText, re-posts itself
    /// to the UI thread when it is called from another thread. Dragging rows offers a Session[]
    /// under that type's full name. The constructor creates the handle so that this posting works
    /// before the form is shown.
    /// </summary>
    public class frmViewer : Form
    {
        public TabControl tabsViews = new TabControl { Dock = DockStyle.Fill };
        private readonly ListView lvSessions = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly ToolStripMenuItem mnuTabs = new ToolStripMenuItem("Tabs");
        private readonly ToolStripStatusLabel sbpInfo = new ToolStripStatusLabel();
        private readonly List<Session> listSessions = new List<Session>();
        private readonly Dictionary<Session, ListViewItem> dictItems = new Dictionary<Session, ListViewItem>();

        public frmViewer()
        {
            Text = "SimpleFilter host";
            Size = new Size(1200, 800);
            foreach (string sColumn in new[] { "#", "Result", "Method", "URL", "Body" }) lvSessions.Columns.Add(sColumn, ("URL" == sColumn) ? 300 : 60);
            lvSessions.ItemDrag += (s, e) => DoDragDrop(new DataObject(typeof(Session[]).FullName,
                lvSessions.SelectedItems.Cast<ListViewItem>().Select(i => (Session)i.Tag).ToArray()), DragDropEffects.Copy);
            lvSessions.DoubleClick += (s, e) => { foreach (ListViewItem i in lvSessions.SelectedItems) ((Session)i.Tag).actInspectInNewWindow(); };
            // The tab icons: blank placeholders, by index and by the keys extensions use.
            tabsViews.ImageList = new ImageList();
            for (int i = 0; i < 40; i++) tabsViews.ImageList.Images.Add(new Bitmap(16, 16));
            tabsViews.ImageList.Images.Add("checked", new Bitmap(16, 16));
            tabsViews.ImageList.Images.Add("unchecked", new Bitmap(16, 16));
            tabsViews.MouseDown += (s, e) =>
            {
                for (int i = 0; i < tabsViews.TabCount; i++) if (tabsViews.GetTabRect(i).Contains(e.Location)) tabsViews.SelectedIndex = i;
            };
            tabsViews.ContextMenuStrip = new ContextMenuStrip();
            tabsViews.ContextMenuStrip.Items.Add("Close tab", null, (s, e) => { if (null != tabsViews.SelectedTab) tabsViews.TabPages.Remove(tabsViews.SelectedTab); });
            SplitContainer oSplit = new SplitContainer { Dock = DockStyle.Fill };
            Load += (s, e) => oSplit.SplitterDistance = 550;
            oSplit.Panel1.Controls.Add(lvSessions);
            oSplit.Panel2.Controls.Add(tabsViews);
            MenuStrip oMenu = new MenuStrip();
            oMenu.Items.Add(mnuTabs);
            StatusStrip oStatus = new StatusStrip();
            oStatus.Items.Add(sbpInfo);
            Controls.Add(oSplit);
            Controls.Add(oMenu);
            Controls.Add(oStatus);
            MainMenuStrip = oMenu;
            CreateHandle();
        }

        /// <summary>Adds a Tabs menu item that calls the handler.</summary>
        public void UNSTABLE_OfferTab(string sTitle, EventHandler oHandler)
        {
            mnuTabs.DropDownItems.Add(sTitle, null, oHandler);
        }

        public void SetStatusText(string sText)
        {
            if (InvokeRequired) { BeginInvoke(new MethodInvoker(() => SetStatusText(sText))); return; }
            sbpInfo.Text = sText;
        }

        /// <summary>Every captured session, hidden ones too.</summary>
        public Session[] GetAllSessions()
        {
            lock (listSessions) return listSessions.ToArray();
        }

        public void AddSession(Session oS)
        {
            lock (listSessions) listSessions.Add(oS);
            UpdateSession(oS);
        }

        /// <summary>Shows the session as its flags say: ui-hide leaves the list; ui-bold,
        /// ui-color, ui-backcolor and ui-strikeout style its row.</summary>
        public void UpdateSession(Session oS)
        {
            if (InvokeRequired) { BeginInvoke(new MethodInvoker(() => UpdateSession(oS))); return; }
            ListViewItem oLVI;
            dictItems.TryGetValue(oS, out oLVI);
            if (null != oS["ui-hide"])
            {
                if (null != oLVI) oLVI.Remove();
                return;
            }
            if (null == oLVI)
            {
                int iNumber;
                lock (listSessions) iNumber = listSessions.IndexOf(oS) + 1;
                oLVI = dictItems[oS] = new ListViewItem(new[] { iNumber.ToString(), "", "", "", "" }) { Tag = oS };
            }
            if (null == oLVI.ListView) lvSessions.Items.Add(oLVI);
            oLVI.SubItems[1].Text = oS.responseCode.ToString();
            oLVI.SubItems[2].Text = oS.RequestMethod;
            oLVI.SubItems[3].Text = oS.fullUrl;
            oLVI.SubItems[4].Text = oS.responseBodyBytes.Length.ToString();
            FontStyle oStyle = ((null != oS["ui-bold"]) ? FontStyle.Bold : 0) | ((null != oS["ui-strikeout"]) ? FontStyle.Strikeout : 0);
            oLVI.Font = new Font(lvSessions.Font, oStyle);
            oLVI.ForeColor = ToColor(oS["ui-color"], SystemColors.WindowText);
            oLVI.BackColor = ToColor(oS["ui-backcolor"], SystemColors.Window);
        }

        private static Color ToColor(string sColor, Color cDefault)
        {
            try { return string.IsNullOrEmpty(sColor) ? cDefault : ColorTranslator.FromHtml(sColor); }
            catch (Exception) { return cDefault; }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(FiddlerApplication.Startup(args));
        }
    }

    public class frmPrompt : Form
    {
        private readonly TextBox txtValue = new TextBox { Dock = DockStyle.Top };

        private frmPrompt(string sTitle, string sPrompt, string sDefault)
        {
            Text = sTitle;
            Size = new Size(450, 250);
            StartPosition = FormStartPosition.CenterParent;
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Controls.Add(btnCancel);
            txtValue.Text = sDefault;
            Controls.Add(new Label { Text = sPrompt, Dock = DockStyle.Fill, UseMnemonic = false });
            Controls.Add(txtValue);
            Controls.Add(pnlButtons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>Asks for a line of text; Cancel gives null when bReturnNullIfCancelled, else
        /// the default.</summary>
        public static string GetUserString(string sTitle, string sPrompt, string sDefault, bool bReturnNullIfCancelled)
        {
            using (frmPrompt oPrompt = new frmPrompt(sTitle, sPrompt, sDefault))
            {
                if (DialogResult.OK == oPrompt.ShowDialog(FiddlerApplication.UI)) return oPrompt.txtValue.Text;
                return bReturnNullIfCancelled ? null : sDefault;
            }
        }
    }

    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            DoubleBuffered = true;
        }

        /// <summary>The text for an empty list.</summary>
        public string EmptyText { get; set; }
    }
}
