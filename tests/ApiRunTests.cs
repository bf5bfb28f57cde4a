/*
 * Drives the API test tab through its list view. Sessions are dropped on the list as tests, then
 * run from the Run button, a menu item or a key. Each outcome is read from the row status cells,
 * the row colours, the session flags and the local server's hit counts. ApiTabTest's constructor
 * finds the tab control and its list by reflection and resets the shared filter set, the list and
 * the server's hit record, so each test starts with no rows and no hits. Every helper runs its UI
 * work on the host's UI thread through Host.Do or Host.Get.
 */
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using APITesting;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    /// <summary>The API test tab as the host made it, emptied before each test.</summary>
    public abstract class ApiTabTest
    {
        /// <summary>
        /// Canned baseline response whose Content-Length of 2 matches the body "ok". It is the
        /// second member of each request/response pair given to Host.Load, so every saved baseline
        /// has code 200 and body "ok".
        /// </summary>
        protected const string OK200 = "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok";
        protected readonly APITestUI Ui;
        protected readonly ListView Lv;

        protected ApiTabTest()
        {
            // Tab returns null when no tab has this text, so a missing tab fails here with a
            // NullReferenceException.
            Ui = (APITestUI)Host.Tab("API测试").Controls[0];
            Lv = Host.Field<ListView>(Ui, "lvTests");
            // A fresh FiltersObject keeps filters left by other test classes from hiding or
            // editing the replays. Clearing Groups as well as Items leaves no group from an
            // earlier test.
            Host.Do(() => { SimpleFilter.oFilters = new FiltersObject(); Lv.Items.Clear(); Lv.Groups.Clear(); });
            Host.Server.Hits.Clear();
        }

        /// <summary>Drops sessions on the list where the point says, else on empty space.</summary>
        protected void Drop(Session[] arrSessions, Point? ptClient = null)
        {
            Host.Do(() =>
            {
                // With no point given, the drop lands 5 pixels in from the left and bottom edges,
                // which is empty space below the rows of a short list. The point is converted to
                // screen coordinates because DragEventArgs carries screen coordinates.
                Point pt = Lv.PointToScreen(ptClient ?? new Point(5, Lv.ClientSize.Height - 5));
                // The data format is the full type name of Session[], the format under which the
                // list's drop handler looks for sessions.
                DataObject oData = new DataObject(typeof(Session[]).FullName, arrSessions);
                // No real drag takes place, so the protected OnDragDrop handler is called directly
                // by reflection.
                Host.Call(Lv, "OnDragDrop", new DragEventArgs(oData, 0, pt.X, pt.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            });
        }

        /// <summary>
        /// Each row's Tag holds the Session that the row tests.
        /// </summary>
        protected Session Test(int i) { return Host.Get(() => (Session)Lv.Items[i].Tag); }

        protected string Cell(int i, int iColumn) { return Host.Get(() => Lv.Items[i].SubItems[iColumn].Text); }

        protected void Key(Keys k, bool bDown = false)
        {
            // The default sends a key-up, so Key(Keys.R) below is delivered as OnKeyUp.
            Host.Do(() => Host.Call(Lv, bDown ? "OnKeyDown" : "OnKeyUp", new KeyEventArgs(k)));
        }

        protected void Select(params int[] arrIndexes)
        {
            // Sets the selection of every row, deselecting any row not listed.
            Host.Do(() => { foreach (ListViewItem i in Lv.Items) i.Selected = arrIndexes.Contains(i.Index); });
        }

        protected string Status { get { return Host.Get(() => Host.Field<Label>(Ui, "lblStatus").Text); } }

        /// <summary>Starts a run and waits for its end.</summary>
        protected void Run(System.Action fnStart)
        {
            Host.Do(fnStart);
            // WaitFor polls every 25 ms and throws TimeoutException after 20 seconds. A run that
            // never reaches the finished status text, such as a cancelled one, makes Run time out.
            // If the label already shows the finished text from an earlier run, Run returns at
            // once.
            Host.WaitFor(() => Host.Field<Label>(Ui, "lblStatus").Text == "完成");
        }

        protected void RunAll() { Run(() => Host.Field<Button>(Ui, "btnRun").PerformClick()); }

        protected void Click(string sMenuItem) { Host.Do(() => Host.Field<ToolStripMenuItem>(Ui, sMenuItem).PerformClick()); }
    }

    public class ApiRunTests : ApiTabTest
    {
        [Fact]
        public void RunAllJudgesEachEnabledTestAndHandsEveryResultToAfterTestList()
        {
            // Three pairs: /a returns "ok", /b returns "no", and /c is disabled on the next line.
            // The test expects /b to fail.
            Drop(Host.Load(Host.Req("/a?body=ok"), OK200, Host.Req("/b?body=no"), OK200, Host.Req("/c"), OK200));
            // The api-testdisabled flag keeps row 2 out of the run. The asserts show that /c is
            // never requested and that AfterTestList never stamps it.
            Host.Do(() => Test(2).oFlags["api-testdisabled"] = "ui");
            RunAll();

            Assert.Equal(new[] { "通过", "失败" }, new[] { Cell(0, 0), Cell(1, 0) });
            Assert.Equal(Color.DarkGreen, Host.Get(() => Lv.Items[0].ForeColor));
            Assert.Equal(Color.Red, Host.Get(() => Lv.Items[1].ForeColor));
            Assert.False(Host.Server.Hits.ContainsKey("/c"));
            // AfterTestList in Host.Rules writes the result count, ":" and bPassed. "2:True" means
            // two results, since the disabled row is excluded, and that this row passed.
            Assert.Equal("2:True", Test(0)["after-count"]);
            Assert.Equal("2:False", Test(1)["after-count"]);
            Assert.Null(Test(2)["after-count"]);
        }

        [Fact]
        public void ReRunFailedAndRunSelectedReplayOnlyThoseRows()
        {
            Drop(Host.Load(Host.Req("/a"), OK200, Host.Req("/b?body=no"), OK200));
            // REGEX:^ok$ against the body "no" fails, which records api-lastfailreason on the
            // session.
            Host.Do(() => Test(1)["api-validator"] = "REGEX:^ok$");
            RunAll();
            Assert.Equal("Regular Expression Unmatched", Test(1)["api-lastfailreason"]);
            // Hits is cleared before each replay, so its keys list only the paths that replay
            // requested.
            Host.Server.Hits.Clear();
            Run(() => Click("miRunFailedTests"));
            Assert.Equal(new[] { "/b" }, Host.Server.Hits.Keys.ToArray());

            Host.Server.Hits.Clear();
            Select(0);
            // With only row 0 selected, the R key-up runs just that row.
            Run(() => Key(Keys.R));
            Assert.Equal(new[] { "/a" }, Host.Server.Hits.Keys.ToArray());

            // Pointing /b at a path that returns "ok" lets the next failed-only run pass and clear
            // api-lastfailreason.
            Host.Do(() => Test(1).oRequest.headers.RequestPath = "/b?body=ok");
            Run(() => Click("miRunFailedTests"));
            Assert.Null(Test(1)["api-lastfailreason"]);
            // Nothing has failed now, so the message goes to the main window's status bar. The API
            // status label still shows the finished text from the previous run, so Run returns at
            // once.
            Run(() => Click("miRunFailedTests"));
            Assert.Equal("No failed tests to re-run.", Host.Get(() => Host.Field<ToolStripStatusLabel>(Host.UI, "sbpInfo").Text));
        }

        [Fact]
        public void BeforeTestListReturningFalseCancelsTheRun()
        {
            Drop(Host.Load(Host.Req("/a"), OK200));
            // Rules.BeforeTestList returns false when any session's ui-comments is "cancel".
            Host.Do(() => Test(0)["ui-comments"] = "cancel");
            // The click is made without Run because a cancelled run never shows the finished
            // status, and Run would time out.
            Host.Do(() => Host.Field<Button>(Ui, "btnRun").PerformClick());
            Assert.Equal("BeforeTestList() cancelled the test run.", Status);
            Assert.Empty(Host.Server.Hits);
        }

        [Fact]
        public void ARefusedConnectionFailsTheTestInsteadOfHanging()
        {
            // Binding to port 0 gets a free port; stopping the listener leaves that port closed,
            // so replays to it are refused.
            TcpListener oClosed = new TcpListener(IPAddress.Loopback, 0);
            oClosed.Start();
            int iPort = ((IPEndPoint)oClosed.LocalEndpoint).Port;
            oClosed.Stop();
            // Refused at once, a replay often finishes before the runner attaches its handler.
            string[] arrTest = { Host.Req("/a").Replace(":" + Host.Server.Port, ":" + iPort), OK200 };
            // Forty copies of the pair, run three times, give the race many chances to occur. A
            // fail status on the last row shows the run reached its end.
            Drop(Host.Load(Enumerable.Repeat(arrTest, 40).SelectMany(a => a).ToArray()));
            for (int i = 0; i < 3; i++) RunAll();
            Assert.Equal("失败", Cell(39, 0));
            // The refused replay gets no 200 response, so it fails on the response code.
            Assert.Equal("Mismatched response code", Test(0)["api-lastfailreason"]);
        }

        /// <summary>
        /// Each row gives a validator, a server path and whether the replay must pass. The data
        /// shows that HEADER:X-Test=ABC matches "xabcx" and NOT:error matches "ERROR" regardless of
        /// case. EXACT:OK does not match "ok". A bare "OK" matches the body "ok". script: names a
        /// method in Host.Rules.
        /// </summary>
        [Theory]
        [InlineData("{CODE}", "/v?code=200&body=x", true)]
        [InlineData("{CODE}", "/v?code=500", false)]
        [InlineData("{BODY}", "/v?body=ok&gzip=1", true)]
        [InlineData("{BODY}", "/v?body=no&gzip=1", false)]
        [InlineData("HEADER:X-Test", "/v?hdr=X-Test:abc", true)]
        [InlineData("HEADER:X-Test", "/v", false)]
        [InlineData("HEADER:X-Test=ABC", "/v?hdr=X-Test:xabcx", true)]
        [InlineData("HEADER:X-Test=abc", "/v?hdr=X-Test:zzz", false)]
        [InlineData("REGEX:^o.$", "/v", true)]
        [InlineData("REGEX:^o.$", "/v?body=no", false)]
        [InlineData("EXACT:OK", "/v?body=OK", true)]
        [InlineData("EXACT:OK", "/v?body=ok", false)]
        [InlineData("NOT:error", "/v", true)]
        [InlineData("NOT:error", "/v?body=an+ERROR", false)]
        [InlineData("script:BodySaysOk", "/v", true)]
        [InlineData("script:BodySaysOk", "/v?body=no", false)]
        [InlineData("OK", "/v?body=ok", true)]
        [InlineData("OK", "/v?body=nope", false)]
        [InlineData("", "/v?body=other", true)]
        [InlineData("", "/v?code=500", false)]
        public void ValidatorPassesAndFailsOnTheRightResponse(string sValidator, string sPath, bool bPasses)
        {
            Drop(Host.Load(Host.Req(sPath), OK200));
            // An empty validator becomes null, so the row carries no api-validator flag at all.
            Host.Do(() => Test(0)["api-validator"] = (sValidator.Length > 0) ? sValidator : null);
            RunAll();
            Assert.Equal(bPasses ? "通过" : "失败", Cell(0, 0));
        }
    }
}
