/*
 * Drives the API test tab with drops, key presses, menu clicks and answered prompts, then checks
 * the rows, groups, cell text and session flags that result. Most tests start from Three, which
 * has /1 as GET, /2 as POST and responses of 200, 200 and 404. Values are read inside Host.Get
 * lambdas, and each prompt is answered by wrapping the action that opens it in Host.AnswerPrompt.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using APITesting;
using Fiddler;
using Microsoft.Win32;
using Xunit;

namespace SimpleFilter.Tests
{
    public class ApiListTests : ApiTabTest
    {
        /// <summary>
        /// Only /2 is given a method. The 404 on /3 is what SavedListLoadsBack finds in column 3
        /// after reloading.
        /// </summary>
        private Session[] Three()
        {
            return Host.Load(Host.Req("/1"), OK200, Host.Req("/2", "POST"), OK200, Host.Req("/3"), "HTTP/1.1 404 Not Found\r\n\r\n");
        }

        /// <summary>
        /// The request path of every row in list order, which is how moves, clones and reloads are
        /// checked.
        /// </summary>
        private string[] Paths() { return Host.Get(() => Lv.Items.Cast<ListViewItem>().Select(i => ((Session)i.Tag).oRequest.headers.RequestPath).ToArray()); }

        [Fact]
        public void DropAddsARowPerSessionOntoTheGroupUnderItUnlessTheSessionHasItsOwn()
        {
            Session[] arrSessions = Three();
            arrSessions[0]["ui-group"] = "G";
            arrSessions[2]["ui-group"] = "Own";
            // With no drop point, the first row shows an empty column 0, then the method, the full
            // URL at the test server's port, the status, {body} in column 4 and an empty column 5,
            // even though the session carries ui-group G.
            Drop(arrSessions.Take(1).ToArray());
            Assert.Equal(new[] { "", "GET", "http://127.0.0.1:" + Host.Server.Port + "/1", "200", "{body}", "" },
                Enumerable.Range(0, 6).Select(c => Cell(0, c)).ToArray());
            // Run turns on once the list has a row.
            Assert.True(Host.Get(() => Host.Field<Button>(Ui, "btnRun").Enabled));

            // A point 20 px into the first row at half its height, so the drop lands on that row
            // and its group G.
            Point ptOnGroup = Host.Get(() => { Rectangle r = Lv.Items[0].Bounds; return new Point(r.X + 20, r.Y + r.Height / 2); });
            Drop(arrSessions.Skip(1).ToArray(), ptOnGroup);
            // /2 joins G from the row under the drop and has the flag written to it, while /3
            // keeps its own group, Own.
            Assert.Equal(new[] { "G", "G", "Own" }, Host.Get(() => Lv.Items.Cast<ListViewItem>().Select(i => i.Group.Name).ToArray()));
            Assert.Equal("G", Test(1)["ui-group"]);
            Select(1);
            // Oemplus on /2 moves it above /1 inside G.
            Key(Keys.Oemplus);
            Assert.Equal(new[] { "/2", "/1" }, Host.Get(() => Lv.Groups["G"].Items.Cast<ListViewItem>().Select(i => ((Session)i.Tag).oRequest.headers.RequestPath).ToArray()));
            Drop(Host.Load(Host.Req("/4"), OK200));
            // A drop with no point leaves /4 outside any group, even though G exists.
            Assert.Null(Host.Get(() => Lv.Items[3].Group));
        }

        [Fact]
        public void CommentValidatorAndGroupApplyToAllSelectedAndEmptyRemoves()
        {
            Drop(Three());
            Select(0, 1);
            // M, V and G each prompt once, and each answer goes to both selected rows: column 4
            // shows the validator and column 5 the comment, while row 2 stays untouched.
            Host.AnswerPrompt(() => Key(Keys.M), "note");
            Host.AnswerPrompt(() => Key(Keys.V), "EXACT:x");
            Host.AnswerPrompt(() => Key(Keys.G), "grp");
            foreach (int i in new[] { 0, 1 })
            {
                Assert.Equal(new[] { "EXACT:x", "note" }, new[] { Cell(i, 4), Cell(i, 5) });
                Assert.Equal("grp", Test(i)["ui-group"]);
            }
            Assert.Null(Test(2)["ui-comments"]);

            // A null answer, as from Cancel, keeps the old comment; an empty answer removes the
            // validator or group flag and clears its cell or its group.
            Host.AnswerPrompt(() => Click("miSetComment"), null);
            Assert.Equal("note", Test(1)["ui-comments"]);
            Host.AnswerPrompt(() => Click("miSetValidator"), "");
            Assert.Null(Test(0)["api-validator"]);
            Assert.Equal("", Cell(1, 4));
            Host.AnswerPrompt(() => Click("miSetGroup"), "");
            Assert.Null(Test(0)["ui-group"]);
            Assert.Null(Host.Get(() => Lv.Items[1].Group));
        }

        [Fact]
        public void PromoteAndDemoteMoveOnePlaceWithinTheGroup()
        {
            Drop(Three());
            Select(2);
            // Oemplus on the last ungrouped row swaps it with the one above it; Keys.Add on the
            // first row has no row above it, so the order stays the same.
            Key(Keys.Oemplus);
            Assert.Equal(new[] { "/1", "/3", "/2" }, Paths());
            Select(0);
            Key(Keys.Add);
            Assert.Equal(new[] { "/1", "/3", "/2" }, Paths());

            // Items and groups are cleared so that the second drop puts all three rows into G,
            // where demoting /1 moves it one place down, below /2.
            Host.Do(() => { Lv.Items.Clear(); Lv.Groups.Clear(); });
            Session[] arrSessions = Three();
            foreach (Session oS in arrSessions) oS["ui-group"] = "G";
            Drop(arrSessions);
            Select(0);
            Click("miDemote");
            Assert.Equal(new[] { "/2", "/1", "/3" }, Host.Get(() => Lv.Groups["G"].Items.Cast<ListViewItem>().Select(i => ((Session)i.Tag).oRequest.headers.RequestPath).ToArray()));
        }

        [Fact]
        public void CloneAddsIndependentCopies()
        {
            Drop(Three().Take(2).ToArray());
            Select(0);
            // An empty answer leaves row 0 with no validator; the later assert checks that cloning
            // does not change that.
            Host.AnswerPrompt(() => Key(Keys.V), "");
            Select(0, 1);
            // D appends a copy of each selected row after the others; a comment set on the copy of
            // /1 must not reach the original.
            Key(Keys.D);
            Assert.Equal(new[] { "/1", "/2", "/1", "/2" }, Paths());
            Host.Do(() => Test(2)["ui-comments"] = "changed");
            Assert.Null(Test(0)["ui-comments"]);
            Assert.Null(Test(0)["api-validator"]);
        }

        [Fact]
        public void SpaceTogglesDisabledAndCtrlADeleteEmptiesAGroupedListAndDisablesRun()
        {
            Drop(Three());
            Select(1);
            // Space marks row 1 as disabled, which is drawn as strikeout, and RunAll then sends
            // nothing for /2. A second Space removes the api-testdisabled key rather than leaving
            // it with an empty value.
            Key(Keys.Space, true);
            Assert.True(Host.Get(() => Lv.Items[1].Font.Strikeout));
            RunAll();
            Assert.False(Host.Server.Hits.ContainsKey("/2"));
            Key(Keys.Space, true);
            Assert.False(Host.Get(() => Lv.Items[1].Font.Strikeout));
            Assert.False(Test(1).oFlags.ContainsKey("api-testdisabled"));

            Session[] arrGrouped = Three().Concat(Three()).ToArray();
            // i % 3 spreads the six new sessions over G0, G1 and G2, giving nine rows in all with
            // the three already there.
            for (int i = 0; i < arrGrouped.Length; i++) arrGrouped[i]["ui-group"] = "G" + (i % 3);
            Drop(arrGrouped);
            // Focus sits inside a group so that Ctrl+A is seen to select all nine rows across
            // every group; Delete then empties the list and Run turns off.
            Host.Do(() => Lv.Items[6].Focused = true);
            Key(Keys.Control | Keys.A, true);
            Assert.Equal(9, Host.Get(() => Lv.SelectedItems.Count));
            Key(Keys.Delete, true);
            Assert.Equal(0, Host.Get(() => Lv.Items.Count));
            Assert.False(Host.Get(() => Host.Field<Button>(Ui, "btnRun").Enabled));
        }

        [Fact]
        public void SavedListLoadsBackWithValidatorsCommentsAndGroups()
        {
            Session[] arrSessions = Three();
            arrSessions[1]["ui-group"] = "G";
            arrSessions[1]["ui-comments"] = "c";
            arrSessions[2]["api-validator"] = "NOT:x";
            arrSessions[2]["api-testdisabled"] = "ui";
            Drop(arrSessions);
            // A unique temp path, returned for every file dialog until the finally resets the hook
            // so later tests show real dialogs.
            string sFile = Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid() + ".saz");
            Utilities.AnswerFileDialog = d => sFile;
            try
            {
                Click("miSaveAll");
                // Saving twice to the same path must still load back three rows, since the second
                // save replaces the first file.
                Click("miSaveAll");
                Host.Do(() => { Lv.Items.Clear(); Lv.Groups.Clear(); });
                Click("miLoadTestList");
            }
            finally { Utilities.AnswerFileDialog = null; }
            Assert.Equal(new[] { "/1", "/2", "/3" }, Paths());
            Assert.Equal(new[] { "G", "c" }, new[] { Test(1)["ui-group"], Test(1)["ui-comments"] });
            Assert.Equal(new[] { "NOT:x", "ui" }, new[] { Test(2)["api-validator"], Test(2)["api-testdisabled"] });
            // Column 3 holds the response code read back from the archive.
            Assert.Equal("404", Cell(2, 3));
        }

        [Fact]
        public void InspectShowsTheBaselineInAWindow()
        {
            Drop(Three());
            Select(1);
            Click("miExamineTest");
            // The most recently opened form is the inspect window: its title holds the path and
            // its first control starts with the request line.
            Form oWindow = Host.Get(() => Application.OpenForms.Cast<Form>().Last());
            Assert.Contains("/2", Host.Get(() => oWindow.Text));
            Assert.Contains("POST /2", Host.Get(() => oWindow.Controls[0].Text));
            // Closing the window keeps it out of Application.OpenForms for later tests.
            Host.Do(oWindow.Close);
        }

        [Fact]
        public void BannerColourIsChosenOnceAndKept()
        {
            // Reads both registry values from the current user's key. The first must already say a
            // colour was set, and disposing a new APITestUI must leave both values as they were.
            Func<string> fnColour = () =>
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(FiddlerApplication.RegistryPath))
                    return k.GetValue("IsColorForAPITestAdSet") + "/" + k.GetValue("IsBlueAPITestAd");
            };
            string sFirst = fnColour();
            Assert.StartsWith("True/", sFirst);
            Host.Do(() => new APITestUI().Dispose());
            Assert.Equal(sFirst, fnColour());
            // The embedded page named for the chosen colour must exist.
            Assert.NotNull(typeof(APITestUI).Assembly.GetManifestResourceStream(sFirst.EndsWith("True") ? "SimpleFilter.blueAd.html" : "SimpleFilter.yellowAd.html"));
        }
    }
}
