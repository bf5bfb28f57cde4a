/*
 * Tests the filter editor tab by setting its controls on the UI thread and reading them back. The
 * constructor installs a fresh filter set and calls actUpdateUIFromFilters, so the controls show
 * defaults before each test. Change flips two checkboxes and fills the other fields. Shown reads
 * nine control values as strings in a fixed order, so a save and a load can be compared as whole
 * arrays. The tests cover saving, loading and reloading a filter set file, the process pick list,
 * and the enable switch re-running filters over captured sessions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    public class FilterEditorTests
    {
        private readonly FiltersEditor Editor;

        public FilterEditorTests()
        {
            Editor = (FiltersEditor)Host.Tab("过滤器").Controls[0];
            Host.Do(() => { SimpleFilter.oFilters = new FiltersObject(); Host.Call(Editor, "actUpdateUIFromFilters"); });
        }

        /// <summary>
        /// Reads a control field of the editor by name through reflection.
        /// </summary>
        private T C<T>(string sName) { return Host.Field<T>(Editor, sName); }

        /// <summary>
        /// The order is URLs, hosts, host action, min size, hide-smaller, response type, header
        /// name, header value, enabled.
        /// </summary>
        private string[] Shown()
        {
            return Host.Get(() => new[] { C<TextBox>("txtURLContains").Text, C<TextBox>("txtHostList").Text,
                C<ComboBox>("cbxHostAction").SelectedIndex.ToString(), C<NumericUpDown>("txtMinSize").Value.ToString(),
                C<CheckBox>("cbHideSmallerThan").Checked.ToString(), C<ComboBox>("cbxResponseType").SelectedIndex.ToString(),
                C<TextBox>("txtSetRequestHeader").Text, C<TextBox>("txtSetRequestHeaderValue").Text, C<CheckBox>("cbEnable").Checked.ToString() });
        }

        private void Change(string sURLs, string sHosts, int iAction, int iKB, int iType, string sHeader)
        {
            Host.Do(() =>
            {
                // Flips rather than sets, so the outcome depends on the starting state. From the
                // reset state the first Change leaves both checkboxes True, as the test's expected
                // array shows, and a second Change turns them False.
                C<CheckBox>("cbEnable").Checked = !C<CheckBox>("cbEnable").Checked;
                C<TextBox>("txtURLContains").Text = sURLs;
                C<TextBox>("txtHostList").Text = sHosts;
                Host.Call(Editor, "lblUnsaved_Click", null, EventArgs.Empty);
                C<ComboBox>("cbxHostAction").SelectedIndex = iAction;
                C<CheckBox>("cbHideSmallerThan").Checked = !C<CheckBox>("cbHideSmallerThan").Checked;
                // The size is given in KB. A value of 5 here becomes iMinSize 5000, as the test
                // asserts.
                C<NumericUpDown>("txtMinSize").Value = iKB;
                C<ComboBox>("cbxResponseType").SelectedIndex = iType;
                // "X-A: 1" typed into the name box shows afterwards as name "X-A" and value "1",
                // so it is split on the colon.
                C<TextBox>("txtSetRequestHeader").Text = sHeader;
            });
        }

        [Fact]
        public void SavedFilterSetLoadsAndReloadsIntoTheEditor()
        {
            Change("a REGEX:b", "x.com; *.y.com", 2, 5, 6, "X-A: 1");
            string[] arrSaved = Shown();
            Assert.Equal(new[] { "a REGEX:b", "x.com; *.y.com", "2", "5", "True", "6", "X-A", "1", "True" }, arrSaved);
            Assert.Equal(5000, SimpleFilter.oFilters.iMinSize);
            string sFile = Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid() + ".ffx");
            string sNotXml = Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid() + ".txt");
            // A file holding text that is not a filter set, used to make the load fail.
            File.WriteAllText(sNotXml, "not a filter set");
            // The file dialog returns this path instead of opening. The finally block resets it so
            // later code sees real dialogs.
            Utilities.AnswerFileDialog = d => sFile;
            try
            {
                // The PID filter is on when saving and off after. Since the loaded set leaves
                // bShowOnlyPID false, the PID setting is not restored from the file.
                Host.Do(() => { SimpleFilter.oFilters.bShowOnlyPID = true; SimpleFilter.oFilters.iShowOnlyPID = 5; });
                Host.Do(() => Host.Field<ToolStripMenuItem>(Editor, "tsmiSave").PerformClick());
                Host.Do(() => SimpleFilter.oFilters.bShowOnlyPID = false);
                Change("zzz", "other", 1, 7, 0, "X-B: 2");
                Host.Do(() => Host.Field<ToolStripMenuItem>(Editor, "tsmiLoad").PerformClick());
                Assert.Equal(arrSaved, Shown());
                Assert.False(SimpleFilter.oFilters.bShowOnlyPID);

                Utilities.AnswerFileDialog = d => sNotXml;
                // Loading the bad file shows a MessageBoxForm, which is closed. The assert after
                // the try block shows the controls keep the saved values.
                Host.AnswerDialog(() => Host.Field<ToolStripMenuItem>(Editor, "tsmiLoad").PerformClick(),
                    f => f.GetType().Name == "MessageBoxForm", f => f.Close());
            }
            finally { Utilities.AnswerFileDialog = null; }
            Assert.Equal(arrSaved, Shown());

            Change("zzz", "other", 1, 7, 0, "X-B: 2");
            // After the save and load, the actions menu holds exactly one item naming the file,
            // and Single throws if there are none or several.
            Host.Do(() => C<ContextMenuStrip>("mnuActions").Items.Cast<ToolStripItem>()
                .Single(i => i.Text == "Reload '" + Path.GetFileName(sFile) + "'").PerformClick());
            Assert.Equal(arrSaved, Shown());
        }

        [Fact]
        public void ProcessPickGivesPidZeroForUnknownAndThePidOfAnEntry()
        {
            ComboBox cbx = C<ComboBox>("cbxProcessID");
            Host.Do(() =>
            {
                C<CheckBox>("cbProcessFilter").Checked = true;
                // The DropDown handler fills the list before an item can be chosen.
                Host.Call(Editor, "cbxProcessID_DropDown", cbx, EventArgs.Empty);
                // The unknown/remote entry maps to PID 0.
                cbx.SelectedItem = "(Unknown / Remote Processes)";
                Host.Call(Editor, "cbxProcessID_SelectionChangeCommitted", cbx, EventArgs.Empty);
            });
            Assert.True(SimpleFilter.oFilters.bShowOnlyPID);
            Assert.Equal(0, SimpleFilter.oFilters.iShowOnlyPID);

            int iPID = Process.GetCurrentProcess().Id;
            Host.Do(() =>
            {
                // Entries carry ":" and the PID, so this finds the test process's own entry.
                cbx.SelectedItem = cbx.Items.Cast<string>().First(s => s.Contains(":" + iPID));
                Host.Call(Editor, "cbxProcessID_SelectionChangeCommitted", cbx, EventArgs.Empty);
            });
            Assert.Equal(iPID, SimpleFilter.oFilters.iShowOnlyPID);
        }

        [Fact]
        public void UseFiltersSwitchesGroupsAndAChangeReRunsTheFiltersOverCapturedSessions()
        {
            // The group starts disabled because the reset filter set has use-filters off.
            Assert.False(Host.Get(() => C<GroupBox>("gbResponseCode").Enabled));
            Host.Do(() => C<CheckBox>("cbEnable").Checked = true);
            Assert.True(Host.Get(() => C<GroupBox>("gbResponseCode").Enabled && C<GroupBox>("gbHosts").Enabled));
            Assert.Equal("checked", Host.Get(() => SimpleFilter.myTabPage.ImageKey));

            Host.Do(() => C<CheckBox>("cbHideSuccess").Checked = true);
            // The change only marks the filter list dirty. The filters are then re-run later,
            // which clears the flag.
            Assert.True(SimpleFilter.oFilters._bFilterListIsDirty);
            Host.WaitFor(() => !SimpleFilter.oFilters._bFilterListIsDirty);
            // The archived session is a 200 response, so hide-success removes it from the session
            // list.
            Host.WaitFor(() => !Host.Listed(Host.Archived[0]));

            Host.Do(() => C<CheckBox>("cbEnable").Checked = false);
            // Turning the filters off puts the hidden archived session back in the list.
            Host.WaitFor(() => Host.Listed(Host.Archived[0]));
            Assert.Equal("unchecked", Host.Get(() => SimpleFilter.myTabPage.ImageKey));
            Assert.False(Host.Get(() =>
            {
                C<TextBox>("txtHostList").Text = "a.com";
                // The first Leave records "a.com". After the flag is reset, a second Leave with
                // the same text does not mark the list dirty again.
                Host.Call(Editor, "txtHostList_Leave", null, EventArgs.Empty);
                SimpleFilter.oFilters._bFilterListIsDirty = false;
                Host.Call(Editor, "txtHostList_Leave", null, EventArgs.Empty);
                return SimpleFilter.oFilters._bFilterListIsDirty;
            }));
        }
    }
}
