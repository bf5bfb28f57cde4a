/*
 * Holds a list of captured HTTP sessions as replayable API tests. AddTests clones sessions dropped
 * in from the main session list, loaded from an archive or cloned from rows into ListView rows,
 * and each row's Tag holds its test Session. Per-test settings (validator, comment, group,
 * disabled) live in that Session's flags, so they stay with the test through saving and
 * reordering. RunTests replays the chosen enabled rows one at a time on a background thread,
 * checks each response with IsMatch, and posts the outcome back to the UI thread with BeginInvoke.
 * Optional script hooks BeforeTestList and AfterTestList bracket a run, and keyboard shortcuts and
 * a context menu drive the same act* methods.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using Fiddler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Reflection;
using Microsoft.Win32;

namespace APITesting
{
    /// <summary>
    /// User control shown on the "APITest" tab of the FiddlerUI
    /// </summary>
    public class APITestUI : UserControl
    {
        /// <summary>
        /// Registry value recording that a banner color has already been chosen, so AddBrowser
        /// picks at random only when it is not set.
        /// </summary>
        private const string IsColorForAPITestAdSetRegistryKey = "IsColorForAPITestAdSet";

        /// <summary>
        /// Registry value holding the chosen color as "True" (blue) or "False" (yellow) text, read
        /// back with GetRegistryBool.
        /// </summary>
        private const string IsBlueAPITestAdRegistryKey = "IsBlueAPITestAd";

        /// <summary>
        /// Manifest resource name passed to GetDocStream; it must match the embedded resource name
        /// exactly, or GetManifestResourceStream returns null.
        /// </summary>
        private const string BlueAdHtml = "SimpleFilter.blueAd.html";

        private const string YellowAdHtml = "SimpleFilter.yellowAd.html";

        /// <summary>
        /// Created in AddBrowser rather than in InitializeComponent, so its layout is adjusted in
        /// code.
        /// </summary>
        private WebBrowser WebBrowserForAd;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each row's Tag is the cloned test Session. Its six subitems follow the column order set
        /// in InitializeComponent: last result, method, URL, response code, validator, comments.
        /// </summary>
        private Fiddler.DoubleBufferedListView lvTests;
        private ColumnHeader colMethod;
        private ColumnHeader colURL;
        private ColumnHeader colResult;
        private ColumnHeader colValidation;
        private Panel pnlTop;
        private ColumnHeader colLastResult;
        private ColumnHeader colComments;
        private Button btnRun;
        private Label lblStatus;
        private ContextMenuStrip mnuContext;
        private ToolStripMenuItem miRunThisTest;
        private ToolStripMenuItem miSaveTestList;
        private ToolStripMenuItem miLoadTestList;
        private ToolStripMenuItem miSetComment;
        private ToolStripMenuItem miSetValidator;
        private ToolStripMenuItem miExamineTest;
        private ToolStripMenuItem miSaveAll;
        private ToolStripMenuItem miSaveSelected;
        private ToolStripMenuItem miSetGroup;
        private ToolStripMenuItem miPromote;
        private ToolStripMenuItem miDemote;
        private ToolStripMenuItem miClone;
        private ToolStripMenuItem miRunFailedTests;
        
        /// <summary>
        /// Constructor for the APITest UI
        /// </summary>
        public APITestUI()
        {
            // AddBrowser moves and resizes pnlTop, btnRun, lblStatus and lvTests, so the designer
            // controls must exist before it runs.
            InitializeComponent();
            AddBrowser();
        }

        /// <summary>Given a client point within the lvTests ListView, return the group name underneath.</summary>
        /// <param name="ptClient">Client co-ordinates where the drop occurred</param>
        /// <returns>A group name</returns>
        public string GetGroupNameFromPoint(Point ptClient)
        {
            // If we don't have any groups, don't attempt to evaluate for groups
            if (lvTests.Groups.Count < 1) return null;
            // HitTest takes client coordinates; Item is null when the point is over empty space
            // below the rows.
            ListViewItem itemThere = lvTests.HitTest(ptClient).Item;

            if (itemThere == null) return null; // They probably dropped onto the header.
      
            ListViewGroup groupThere = itemThere.Group;

            return groupThere != null ? groupThere.Name : null;
        }

        /// <summary>
        /// Dragging test sessions from the main UI will drop them here to be added to the test list view.
        /// </summary>
        /// <param name="sender">lvTests</param>
        /// <param name="e">DragEvent Args</param>
        private void lvTests_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // GetData returns null when the drag carries no Session array, which the next line
                // treats like an empty drop.
                Session[] oSessions = (Session[])e.Data.GetData("Fiddler.Session[]");
                if ((null == oSessions) || (1 > oSessions.Length)) return;

                // e.X and e.Y are screen coordinates; HitTest in GetGroupNameFromPoint needs
                // client coordinates.
                Point ptClient = lvTests.PointToClient(new Point(e.X, e.Y));
                string sDropGroup = GetGroupNameFromPoint(ptClient); // Where did the user drop?

                // A null drop group leaves sessions without their own ui-group flag ungrouped.
                AddTests(oSessions, sDropGroup);
            }
            catch (Exception eX)
            {
                // Errors are reported here rather than being thrown out of the drag-drop event.
                FiddlerApplication.ReportException(eX, "Drop failed");
            }
        }

        /// <summary>
        /// Appends one row per session. Sessions that lack request or response headers are skipped
        /// without notice, and a session's own ui-group flag wins over the group it was dropped on.
        /// </summary>
        private void AddTests(Session[] oSessions, string sDropGroup)
        {
            foreach (Session oS in oSessions)
            {
                // A session without a response, such as one aborted before the server answered,
                // has no baseline to compare against.
                if ((null == oS.oRequest.headers) || (null == oS.oResponse.headers)) continue;

                // Need to clone to avoid edits in FiddlerApplication.UI 
                // from affecting test list.
                Session oTest = new Session(oS);

                // Set Defaults
                if (string.IsNullOrEmpty(oTest.oFlags["api-validator"]))
                    oTest.oFlags["api-validator"] = "{body}";

                // Most cells come from the source session, but the validator cell comes from the
                // clone so that the "{body}" default shows. For example, a session with no
                // validator is listed as "{body}".
                ListViewItem oLVI = new ListViewItem(new string[] { oS["api-lastresult"], oS.RequestMethod, oS.fullUrl, 
                    oS.responseCode.ToString(), oTest.oFlags["api-validator"], oS.oFlags["ui-comments"] });
                oLVI.Tag = oTest;

                // For example, a session flagged ui-group "Login" that is dropped on the "Search"
                // group stays in "Login".
                string sGroup = oS["ui-group"] ?? sDropGroup;
                if (!string.IsNullOrEmpty(sGroup))
                {
                    // The group the test lands in is stored with it, so reordering and saving keep it.
                    oTest["ui-group"] = sGroup;
                    // The Groups indexer looks up by key and returns null when the key is absent;
                    // Add uses the same string as key and header, so the next lookup finds it.
                    ListViewGroup oLVG = lvTests.Groups[sGroup];
                    if (null == oLVG)
                        oLVG = lvTests.Groups.Add(sGroup, sGroup);
                    oLVI.Group = oLVG;
                }

                lvTests.Items.Add(oLVI);
            }
            // The Run button tracks whether any rows exist, including after skipped sessions left
            // none.
            btnRun.Enabled = lvTests.Items.Count > 0;
        } 

        /// <summary>
        /// Rewrites every cell, the strikeout and the group of a row from its Session's flags. It
        /// is called after each flag edit and during reordering so that the row matches the
        /// session. The subitem indexes must match the column order.
        /// </summary>
        private void RefreshTest(ListViewItem oLVI)
        {
            Session oS = oLVI.Tag as Session;
            oLVI.SubItems[0].Text = oS["api-lastresult"];
            oLVI.SubItems[1].Text = oS.RequestMethod;
            oLVI.SubItems[2].Text = oS.fullUrl;
            oLVI.SubItems[3].Text = oS.responseCode.ToString();
            oLVI.SubItems[4].Text = oS["api-validator"];
            oLVI.SubItems[5].Text = oS["ui-comments"];

            if (oS.oFlags.ContainsKey("api-testdisabled"))
            {
                // A new Font is built from the current one with only the style replaced; strikeout
                // marks a disabled test that RunTests skips.
                oLVI.Font = new Font(oLVI.Font, FontStyle.Strikeout);
            }
            else
            {
                // A new regular font is made only when the row is struck out, so enabled rows keep
                // their Font object.
                if (oLVI.Font.Strikeout) oLVI.Font = new Font(oLVI.Font, FontStyle.Regular);
            }

            // With an empty or missing flag, the else branch takes the row out of any group.
            string sGroup = oS["ui-group"];
            if (!string.IsNullOrEmpty(sGroup))
            {
                ListViewGroup oLVG = lvTests.Groups[sGroup];
                if (null == oLVG)
                    oLVG = lvTests.Groups.Add(sGroup, sGroup);
                oLVI.Group = oLVG;
            }
            else oLVI.Group = null;
        }

        /// <summary>
        /// Only Session array payloads get a Copy cursor; for other data the effect is None, and
        /// WinForms raises no DragDrop for it.
        /// </summary>
        private void lvTests_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = (e.Data.GetDataPresent(typeof(Fiddler.Session[])) ? DragDropEffects.Copy : DragDropEffects.None);
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.RunAllTests");
            actRunAll();
        }

        private void actRunAll()
        {
            // With no rows there is nothing to run, and the status label is left as it is.
            if (lvTests.Items.Count < 1) return;

            List<ListViewItem> listTests = new List<ListViewItem>();
            // Copies the rows into a List, so RunTests works on a fixed set rather than on the
            // live collection.
            foreach (ListViewItem lvi in lvTests.Items) listTests.Add(lvi);
            RunTests(listTests);
        }

        /// <summary>
        /// Must be called on the UI thread, because it writes lblStatus and row cells before it
        /// starts the worker.
        /// </summary>
        private void RunTests(List<ListViewItem> listTests)
        {
            // Reset status indicators
            lblStatus.Text = "准备...";
            // Includes disabled tests, so BeforeTestList sees every chosen session.
            Session[] sessions = new Session[listTests.Count];
            int loop = 0;
            foreach (ListViewItem lvi in listTests)
            {
                Session oS = lvi.Tag as Session;
                sessions[loop++] = oS;
                // Disabled rows keep their earlier result text and color.
                if (!oS.oFlags.ContainsKey("api-testdisabled"))
                {
                    lvi.SubItems[0].Text = "-";
                    lvi.ForeColor = SystemColors.WindowText;
                }
            }

            if (null != FiddlerApplication.scriptRules)
            {
                lblStatus.Text = "Running BeforeTestList script...";

                // Run script BeforeTestList
                object oReturn;
                // DoMethod returns true only when the script method ran; then a false return value
                // stops the run. With no such method, the run continues.
                if (FiddlerApplication.scriptRules.DoMethod("BeforeTestList", new object[] { sessions }, out oReturn))
                {
                    if (false == (bool)oReturn)
                    {
                        lblStatus.Text = "BeforeTestList() cancelled the test run.";
                        return;
                    }
                }
            }
            // tlrResults stays null unless AfterTestList exists, so results are collected only
            // when they will be passed on.
            TestListResults tlrResults = null;
            if ((null != FiddlerApplication.scriptRules) && FiddlerApplication.scriptRules.HasMethod("AfterTestList"))
            {
                // Setup a TestListResults object that we send to 
                // the AfterTestList method
                tlrResults = new TestListResults();
            }

            lblStatus.Text = "运行测试...";

            // The worker runs the tests in list order and waits for each replay to finish and be
            // validated before it sends the next.
            Thread tRunner = new Thread(delegate()
            {
                // The worker thread cannot touch controls, so the button change is posted to the
                // UI thread; the final BeginInvoke enables it again.
                FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate()
                {
                    btnRun.Enabled = false;
                }));

                // One event is reused for every test: it is reset before each send and set by the
                // completion handler, which releases the wait below.
                ManualResetEvent oMRE = new ManualResetEvent(false);

                foreach (ListViewItem aLVI in listTests)
                {
                    Session oS = aLVI.Tag as Session;

                    if (!oS.oFlags.ContainsKey("api-testdisabled"))
                    {
                        // Prepare(?) each request
                        oMRE.Reset();
                        // A reason left by an earlier run is cleared before the replay.
                        oS["api-lastfailreason"] = null;
                        StringDictionary headers = new StringDictionary();
                        // Extra entries handed to SendRequest with the replay: the row index and a
                        // background color.
                        headers.Add("api-testitem", aLVI.Index.ToString());
                        headers.Add("ui-backcolor", "Azure");
                        // Replays the stored request headers and body as a new session oNew. The
                        // baseline oS is changed only through its flags.
                        Session oNew = FiddlerApplication.oProxy.SendRequest(oS.oRequest.headers, oS.requestBodyBytes, headers);
                        // Guard for Interlocked.Exchange: it turns from 0 to 1 on the first call
                        // of the handler.
                        int iHandled = 0;
                        EventHandler oOnComplete = delegate(object o, EventArgs scEA)
                        {
                            // Runs once, whether the event or the check below calls it.
                            if (0 != Interlocked.Exchange(ref iHandled, 1)) return;
                            bool bPassed = false;

                            // Validate the response 
                            string sValidator = oS.oFlags["api-validator"];
                            // AddTests gives new tests "{body}", so this else branch runs only
                            // after a validator has been cleared, and then it compares only status
                            // codes.
                            if (!string.IsNullOrEmpty(sValidator))
                            {
                                bPassed = IsMatch(oNew, sValidator, oS);
                            }
                            else
                            {
                                bPassed = (oNew.responseCode == oS.responseCode);
                                if (!bPassed)
                                    oS["api-lastfailreason"] = "Mismatched response code";
                            }

                            string sOutcome = (bPassed ? "通过" : "失败");
                            // Kept as a flag so that saved archives and later AddTests calls show
                            // the last outcome in the first column.
                            oS["api-lastresult"] = sOutcome;

                            // Posted to the UI thread; aLVI and sOutcome are captured per test, so
                            // each post updates its own row.
                            FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate()
                            {
                                aLVI.ForeColor = (bPassed ? Color.DarkGreen : Color.Red);
                                aLVI.SubItems[0].Text = sOutcome;
                            }));

                            if (null != tlrResults)
                            {
                                // Add runs on the worker thread, in test order.
                                tlrResults.Add(oS, oNew, bPassed);
                            }
                            // Releases WaitOne so that the loop moves on to the next test.
                            oMRE.Set();
                        };
                        oNew.OnCompleteTransaction += oOnComplete;
                        // The replay may have finished before the handler was attached; the host
                        // then raised the event without it.
                        if (oNew.state >= SessionStates.Done) oOnComplete(oNew, EventArgs.Empty);
                        // With no timeout, the worker blocks here until the completion handler
                        // runs for this replay.
                        oMRE.WaitOne();
                    }
                }
                // AfterTestList is called on the worker thread, after the last enabled test has
                // been validated.
                if (null != tlrResults)
                {
                    // Run AfterTestList after the tests have completed
                    FiddlerApplication.scriptRules.DoMethod("AfterTestList", new TestListResults[] { tlrResults });
                }
                // Posted to the UI thread; the button is enabled again only if rows still exist.
                FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate()
                {
                    lblStatus.Text = "完成";
                    btnRun.Enabled = lvTests.Items.Count > 0;
                }));
            });
            // A background thread does not keep the process alive when the application exits
            // during a run.
            tRunner.IsBackground = true;
            tRunner.Start();
        }

        /// <summary>
        /// Compares the status codes of the replay and the baseline, recording the reason on the
        /// baseline when they differ.
        /// </summary>
        private bool SameStatus(Session oS, Session oOriginal)
        {
            if (oS.responseCode != oOriginal.responseCode)
            {
                oOriginal["api-lastfailreason"] = "Mismatched response code";
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Is this session's response entirely equivalent to the expected session?
        /// </summary>
        /// <param name="oS">Session rerun just now</param>
        /// <param name="sValidator">Original test's Validation string (likely regex)</param>
        /// <param name="oOriginal">Original test which may be updated with last test info</param>
        /// <returns>true if sessions match</returns>
        private bool IsMatch(Session oS, string sValidator, Session oOriginal)
        {
            // HEADER: test 
            if (sValidator.OICStartsWith("HEADER:"))
            {
                // HEADER: tests read only response headers and skip the status-code comparison
                // that REGEX:, EXACT:, NOT: and plain-text validators get.
                if ((null == oS.oResponse) || (null == oS.oResponse.headers))
                {
                    oOriginal["api-lastfailreason"] = "没有响应头";
                    return false;
                }

                // Trim away the HEADER:
                sValidator = sValidator.Substring(7);

                // Got an equals sign? If so, it's a Name=Value test
                if (sValidator.Contains("="))
                {
                    // Trim after the name to find if there's a string after equals...
                    string sName = Utilities.TrimAfter(sValidator, "=");
                    // The text around the first "=" becomes the header name and the expected
                    // value, and ExistsAndContains decides the result.
                    string sValue = Utilities.TrimBefore(sValidator, "=");
                    bool bThisTestPassed = oS.oResponse.headers.ExistsAndContains(sName, sValue);
                    if (!bThisTestPassed)
                        oOriginal["api-lastfailreason"] = "Header name=value not found";
                    return bThisTestPassed;
                }
                else
                {
                    // No, it's just a header existence test
                    bool bThisTestPassed = oS.oResponse.headers.Exists(sValidator);
                    // A bare "HEADER:Name" passes when the named header is present, whatever its
                    // value.
                    if (!bThisTestPassed)
                        oOriginal["api-lastfailreason"] = "Named header not found";
                    return bThisTestPassed;
                }
            }
            else if (sValidator.OICEquals("{CODE}"))
            {
                // {CODE} ignores the body entirely.
                return SameStatus(oS, oOriginal);
            }
            else if (sValidator.OICEquals("{BODY}"))
            {
                // {BODY} needs the same status code and then byte-equal decoded bodies;
                // DoBodiesMatch records no failure reason of its own.
                if (!SameStatus(oS, oOriginal)) return false;
                return DoBodiesMatch(oS, oOriginal);
            }

            // The body is read once here and shared by every branch below it. The script branch
            // comes before the status check, so script functions decide status handling
            // themselves.
            string sResponseBody = oS.GetResponseBodyAsString();

            // Script test?
            if ((sValidator.Length > 7) && sValidator.OICStartsWith("script:"))
            {
                // For example, "script:CheckLogin" calls the script method CheckLogin with the
                // replay and the baseline as arguments.
                string sFunction = sValidator.Substring("script:".Length);

                bool bThisTestPassed = false;
                try
                {
                    if (null != FiddlerApplication.scriptRules)
                    {
                        object oReturnValue;
                        // DoMethod returns false when the method did not run, and the test then
                        // fails.
                        bThisTestPassed = FiddlerApplication.scriptRules.
                            DoMethod(sFunction, new object[] { oS, oOriginal }, out oReturnValue);
                        // A method that ran must return a bool; that value becomes the result.
                        if (bThisTestPassed) bThisTestPassed = (bool)oReturnValue;
                    }
                }
                catch (Exception eX)
                {
                    // A script exception is reported and counts as a failure.
                    FiddlerApplication.ReportException(eX, "APITest Script Error", "The script function failed.");
                }

                // A reason the script set on oOriginal is kept; the generic reason is written only
                // when none exists.
                if (!bThisTestPassed && !oOriginal.oFlags.ContainsKey("api-lastfailreason"))
                    oOriginal["api-lastfailreason"] = "Script returned false";

                return bThisTestPassed;
            } // Not a script test

            // First compare the responses' codes
            if (!SameStatus(oS, oOriginal)) return false;

            // Remaining tests have access to response body

            // Regex test?
            if ((sValidator.Length > 6) && sValidator.OICStartsWith("REGEX:"))
            {
                // Because of the length check, a bare "REGEX:" falls through to the last branch
                // and is searched for as literal text.
                string sPattern = sValidator.Substring(6);

                try
                {
                    // An invalid pattern throws, is caught silently and counts as unmatched.
                    Regex rx = new Regex(sPattern);
                    if (rx.Match(sResponseBody).Success) return true;
                }
                catch
                {
                }

                oOriginal["api-lastfailreason"] = "Regular Expression Unmatched";
                return false;
            }
            else if ((sValidator.Length > 6) && sValidator.OICStartsWith("EXACT:"))
            {
                // string.Contains is ordinal and case-sensitive, so "EXACT:OK" fails on a body
                // containing only "ok".
                string sExact = sValidator.Substring(6);

                if (sResponseBody.Contains(sExact)) return true;
                oOriginal["api-lastfailreason"] = "Case-Sensitive String Unmatched";
                return false;
            }
            else if ((sValidator.Length > 4) && sValidator.OICStartsWith("NOT:"))
            {
                // Passes when the text after "NOT:" is absent from the body, matched without
                // regard to case.
                string sNOT = sValidator.Substring(4);
                if (!sResponseBody.OICContains(sNOT)) return true;
                oOriginal["api-lastfailreason"] = "Unexpected (NOT:) String Found";
                return false;
            }
            else
            {
                // With no prefix, the whole validator is searched in the body regardless of case;
                // for example, "success" passes on a body containing "Success".
                bool bReturn = sResponseBody.OICContains(sValidator);
                if (!bReturn) oOriginal["api-lastfailreason"] = "Case-insensitive String Unmatched";
                return bReturn;
            }
        }

        /// <summary>
        /// Duplicates each body before decoding so that the stored sessions keep their original
        /// bytes. It then compares the decoded bytes one by one; for example, lengths of 120 and
        /// 121 fail at once without a byte loop.
        /// </summary>
        private bool DoBodiesMatch(Session sessNew, Session sessBase)
        {
            // Compare the responses' bodies
            byte[] oBodyBase = Utilities.Dupe(sessBase.responseBodyBytes);
            // Decoding follows each session's own response headers, so two responses with
            // different transfer or content encodings can still compare equal.
            Utilities.utilDecodeHTTPBody(sessBase.oResponse.headers, ref oBodyBase);

            byte[] oBodyNew = Utilities.Dupe(sessNew.responseBodyBytes);
            Utilities.utilDecodeHTTPBody(sessNew.oResponse.headers, ref oBodyNew);

            // Simple lengths match?
            if (oBodyBase.Length != oBodyNew.Length) return false;

            for (int i = 0; i < oBodyBase.Length; i++)
            {
                if (oBodyNew[i] != oBodyBase[i]) return false;
            }

            return true;
        }

        private void miLoadTestList_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.LoadTestList");
            // The dialog opens in a TestLists folder under the Captures path; cancelling returns
            // an empty name.
            string sFile = Utilities.ObtainOpenFilename("加载测试列表", "所有文件|*.saz", CONFIG.GetPath("Captures") + @"TestLists");
            if (string.IsNullOrEmpty(sFile)) return;

            // Loaded sessions carry the flags saved with them, so AddTests restores their
            // validators, comments, groups and last results.
            Session[] oSessions = Utilities.ReadSessionArchive(sFile, true, "加载 API 测试列表");
            if ((null == oSessions) || (1 > oSessions.Length)) return;

            // A null drop group lets each loaded session's own ui-group decide its group.
            AddTests(oSessions, null);
        }

        private void miSaveAll_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.SaveAll");
            List<Session> oSessions = new List<Session>();
            foreach (ListViewItem lvi in lvTests.Items)
            {
                oSessions.Add(lvi.Tag as Session);
            }

            // With no rows, no save dialog is shown.
            if (oSessions.Count < 1) return;

            string sFile = Utilities.ObtainSaveFilename("保存测试列表", "所有文件|*.saz");
            if (string.IsNullOrEmpty(sFile)) return;

            // Writes the baseline sessions from the row Tags, not the replays, together with their
            // flags.
            Utilities.WriteSessionArchive(sFile, oSessions.ToArray(), null, true);
        }

        private void miSaveSelected_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.SaveSelected");
            List<Session> oSessions = new List<Session>();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                oSessions.Add(lvi.Tag as Session);
            }

            // With nothing selected, no save dialog is shown.
            if (oSessions.Count < 1) return;

            string sFile = Utilities.ObtainSaveFilename("保存测试列表", "所有文件|*.saz");
            if (string.IsNullOrEmpty(sFile)) return;

            Utilities.WriteSessionArchive(sFile, oSessions.ToArray(), null, true);
        }

        /// <summary>
        /// The prompt is filled from the first selected test's comment, but the answer is applied
        /// to every selected test; an empty answer removes the comment.
        /// </summary>
        private void actCommentOnTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            Session oS = lvTests.SelectedItems[0].Tag as Session;
            string sCurrentComments = oS.oFlags["ui-comments"] ?? string.Empty;

            string s = frmPrompt.GetUserString("设置注释", "请输入与选定会话相关的注释:", sCurrentComments, true);
            // A null answer means the prompt was cancelled, and nothing changes.
            if (null == s) return;

            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                Session oTest = lvi.Tag as Session;
                if (s.Length > 0)
                {
                    oTest.oFlags["ui-comments"] = s;
                    RefreshTest(lvi);
                }
                else
                {
                    oTest.oFlags.Remove("ui-comments");
                    RefreshTest(lvi);
                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// Applies one validator string to every selected test. Removing the flag makes RunTests
        /// compare only response codes for those tests, since IsMatch is then not called.
        /// </summary>
        private void actSetValidatorForTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            Session oS = lvTests.SelectedItems[0].Tag as Session;
            string sEx = oS.oFlags["api-validator"] ?? string.Empty;

            string s = frmPrompt.GetUserString("建立验证程序", "输入验证表达式的响应主体,语法::\n{CODE}\tMatch status code\n{BODY}\tMatch status & body\nREGEX:\tRegular Expression on body\nEXACT:\tCase-sensitive body\nNOT:\tBody does not contain", sEx, true);
            // A null answer means the prompt was cancelled, and no validator changes.
            if (null == s) return;

            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                Session oTest = lvi.Tag as Session;
                if (s.Length > 0)
                {
                    oTest.oFlags["api-validator"] = s;
                    RefreshTest(lvi);
                }
                else
                {
                    oTest.oFlags.Remove("api-validator");
                    RefreshTest(lvi);
                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// Applies one group name, prefilled from the first selected test, to every selected test.
        /// </summary>
        private void actSetGroupForTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            Session oS = lvTests.SelectedItems[0].Tag as Session;
            string sEx = oS.oFlags["ui-group"] ?? string.Empty;

            string s = frmPrompt.GetUserString("名称测试组", "命名这组测试:", sEx, true);
            // An empty name removes the ui-group flag, and RefreshTest takes the row out of its group.
            if (null == s) return;

            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                Session oTest = lvi.Tag as Session;
                if (s.Length > 0)
                {
                    oTest.oFlags["ui-group"] = s;
                    RefreshTest(lvi);
                }
                else
                {
                    oTest.oFlags.Remove("ui-group");
                    RefreshTest(lvi);
                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// R, M, V and G are swallowed on KeyDown so that the key press does not reach the
        /// ListView's own handling; their actions run in lvTests_KeyUp.
        /// </summary>
        private void lvTests_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Delete:
                    actHistoryRemoveSelected();
                    // Removing the rows does not cancel a run that is already going; the worker
                    // holds its own list of rows.
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.Space:
                    // Applies to every selected row, each toggled on its own, so a mixed selection
                    // swaps states.
                    actToggleEnabled(); // Toggle the disabled flag
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Control | Keys.A:
                    // Select All
                    actSelectAllTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.R:
                case Keys.M:
                case Keys.V:
                case Keys.G:
                    e.SuppressKeyPress = e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Runs the actions on key release. D, plus and minus are not swallowed on KeyDown, unlike
        /// R, M, V and G.
        /// </summary>
        private void lvTests_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.R:
                    // Run ONLY Selected Tests
                    actRunSelected();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.M:
                    actCommentOnTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.V:
                    actSetValidatorForTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.G:
                    actSetGroupForTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.Subtract:
                case Keys.OemMinus:
                    actDemoteSelectedTest();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.Add:
                case Keys.Oemplus:
                    actPromoteSelectedTest();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.D:
                    actCloneSelectedTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

            }
        }

        private void actHistoryRemoveSelected()
        {
            // Mono's ListView throws when the focused row is removed inside BeginUpdate, so a
            // selected focused row loses the focus first.
            if ((lvTests.FocusedItem != null) && lvTests.FocusedItem.Selected) lvTests.FocusedItem.Focused = false;
            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                lvi.Remove();
            }
            // After the removal, a focused row that remains is selected again, so the list keeps a
            // selection.
            if (lvTests.FocusedItem != null)
            {
                lvTests.FocusedItem.Selected = true;
            }
            lvTests.EndUpdate();
            // An empty list cannot be run, so the Run button is disabled.
            if (0 == lvTests.Items.Count)
            {
                btnRun.Enabled = false;
            }
        }

        /// <summary>
        /// Only the presence of the api-testdisabled flag matters; its value "ui" is never read
        /// here.
        /// </summary>
        private void actToggleEnabled()
        {
            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                Session oS = lvi.Tag as Session;
                if (oS.oFlags.ContainsKey("api-testdisabled"))
                    oS.oFlags.Remove("api-testdisabled");
                else
                    oS.oFlags["api-testdisabled"] = "ui";
                RefreshTest(lvi);
            }
            lvTests.EndUpdate();
        }

        private void actSelectAllTests()
        {
            lvTests.BeginUpdate();
            foreach (ListViewItem lvi in lvTests.Items)
            {
                lvi.Selected = true;
            }
            lvTests.EndUpdate();
        }

        private void miSetComment_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.SetComment");
            actCommentOnTests();
        }

        private void miSetValidator_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.SetValidator");
            actSetValidatorForTests();
        }

        private void miSetGroup_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.SetGroup");
            actSetGroupForTests();
        }

        /// <summary>
        /// Sets which menu items can be used from the row count and the selection before the menu
        /// shows; Load is always enabled.
        /// </summary>
        private void mnuContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            miRunFailedTests.Enabled = (miSaveTestList.Enabled = (lvTests.Items.Count > 0));
            miSetGroup.Enabled = miSetValidator.Enabled =
                miSetComment.Enabled = miRunThisTest.Enabled =
                miSaveSelected.Enabled = miClone.Enabled = (lvTests.SelectedItems.Count > 0);
            // Examine, promote and demote need exactly one selected row, the same rule
            // actPromoteSelectedTest and actDemoteSelectedTest check.
            miExamineTest.Enabled = miPromote.Enabled = miDemote.Enabled = 
                (1 == lvTests.SelectedItems.Count);
        }

        private void miRunThisTest_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.RunSelectedTests");
            actRunSelected();
        }

        private void actRunSelected()
        {
            List<ListViewItem> listTests = new List<ListViewItem>();
            foreach (ListViewItem lvi in lvTests.SelectedItems) listTests.Add(lvi);
            // With nothing selected, no run starts and the status label is left alone.
            if (listTests.Count < 1) return;
            RunTests(listTests);
        }

        private void miRunFailedTests_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.RerunFailedTests");
            List<ListViewItem> listTests = new List<ListViewItem>();
            foreach (ListViewItem lvi in lvTests.Items)
            {
                // Matches the failing outcome text that RunTests writes into the first column;
                // rows reloaded from an archive also show it, from their api-lastresult flag.
                if (lvi.SubItems[0].Text == "失败")
                    listTests.Add(lvi);
            }
            if (listTests.Count < 1)
            {
                // The message goes to the main window's status bar, not to lblStatus.
                FiddlerApplication.UI.SetStatusText("No failed tests to re-run.");
                return;
            }
            RunTests(listTests);
        }

        private void miExamineTest_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackEvent("APITest.Inspect baseline");
            foreach (ListViewItem lvi in lvTests.SelectedItems)
            {
                Session oS = lvi.Tag as Session;
                // Opens the stored baseline session, not the replay from the last run.
                oS.actInspectInNewWindow();
            }
        }

        /// <summary>
        /// Moves the given test by iOffset spots in the list view (within its group, if any)
        /// </summary>
        /// <param name="lviToMove">Item to move</param>
        /// <param name="iOffset">Number of spots to move; negative moves up</param>
        private void _ReorderItem(ListViewItem lviToMove, int iOffset)
        {
            // Ungrouped rows move in the whole list, and an offset past either end does nothing;
            // for example, promoting the top row leaves it in place. Grouped rows are clamped
            // inside their group instead.
            try
            {
                ListViewGroup lvg = lviToMove.Group;

                if (null == lvg)
                {
                    int iNewIndex = lviToMove.Index + iOffset;
                    if ((iNewIndex < 0) || (iNewIndex >= lvTests.Items.Count)) return;

                    lviToMove.Remove();
                    lvTests.Items.Insert(iNewIndex, lviToMove);
                    // Focus is set again after the Insert so that the moved row stays the one
                    // keyboard moves act on.
                    lviToMove.Focused = true;
                    lviToMove.EnsureVisible();
                    return;
                }

                // Promoting items inside a BLOCK
                lvTests.BeginUpdate();

                // For example, promoting C in a group holding A, B, C gives index 1 and the order
                // A, C, B; promoting A gives -1, which is clamped to 0.
                int iBlockOffset = lvg.Items.IndexOf(lviToMove) + iOffset;
                if (iBlockOffset < 0) iBlockOffset = 0;
                if (iBlockOffset >= lvg.Items.Count) iBlockOffset = lvg.Items.Count - 1;

                // Copy objects...
                List<ListViewItem> listItems = new List<ListViewItem>();
                // Copies the group's items first, because removing and re-adding rows below
                // changes lvg.Items while it is being read.
                foreach (ListViewItem i in lvg.Items) listItems.Add(i);

                // Modify
                listItems.Remove(lviToMove);
                listItems.Insert(iBlockOffset, lviToMove);

                // Remove and Reinsert at the Group level in the desired order
                foreach (ListViewItem lviReinsert in listItems)
                {
                    // Remove...
                    lvTests.Items.Remove(lviReinsert);
                    // Reinsert
                    lvTests.Items.Add(lviReinsert);
                    // Each re-added row goes to the end of the list, and RefreshTest applies its
                    // group again from the ui-group flag.
                    RefreshTest(lviReinsert);
                }

                lvTests.EndUpdate();
                // Re-highlight the promoted item
                lviToMove.Focused = true;
                lviToMove.EnsureVisible();
            }
            catch (Exception ex)
            {
                // Reorder errors are reported rather than being thrown out of the key or menu
                // handler.
                FiddlerApplication.ReportException(ex, "重新排序失败");
            }
        }

        private void actPromoteSelectedTest()
        {
            // Returns without change unless exactly one row is selected.
            if (lvTests.SelectedItems.Count != 1) return;
            _ReorderItem(lvTests.SelectedItems[0], -1);
        }

        private void actDemoteSelectedTest()
        {
            if (lvTests.SelectedItems.Count != 1) return;
            _ReorderItem(lvTests.SelectedItems[0], 1);
        }

        private void	miPromote_Click(object sender, System.EventArgs e)
{
            FiddlerApplication.oTelemetry.TrackEvent("APITest.Promote");
            actPromoteSelectedTest();
        }

        private void	miDemote_Click(object sender, System.EventArgs e)
{
            FiddlerApplication.oTelemetry.TrackEvent("APITest.Demote");
            actDemoteSelectedTest();
        }

        private void miClone_Click(object sender, System.EventArgs e)
{
            FiddlerApplication.oTelemetry.TrackEvent("APITest.Clone");
            actCloneSelectedTests();
        }

        /// <summary>
        /// Each selected test becomes a new row at the end of the list. AddTests clones the Session
        /// again, so a copy and its source change apart. A copy still gets the source's group,
        /// because AddTests reads the ui-group flag before the null drop group.
        /// </summary>
        private void actCloneSelectedTests()
        {
            ListView.SelectedListViewItemCollection lvisToClone = lvTests.SelectedItems;

            if (lvisToClone.Count < 1) return;
            Session[] items = new Session[lvisToClone.Count];
            for (int i = 0; i < lvisToClone.Count; i++)
                items[i] = (Session)lvisToClone[i].Tag;    // Uses tag property to store the Session (HTTP transaction)
            AddTests(items, null);  // No group yet
        }

        private Stream GetDocStream(string resourceName)
        {
            // Returns null when no embedded resource has that name.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Puts a 115-pixel-high browser at the top of pnlTop and shifts the existing controls
        /// down. For example, the panel grows from 39 to 154 pixels, btnRun moves from Y 3 to 118,
        /// and lblStatus moves from Y 13 to 128.
        /// </summary>
        private void AddBrowser()
        {
            WebBrowserForAd = new System.Windows.Forms.WebBrowser();
             WebBrowserForAd.Dock = System.Windows.Forms.DockStyle.Top;
            WebBrowserForAd.Location = new System.Drawing.Point(0, 0);
            WebBrowserForAd.MinimumSize = new System.Drawing.Size(20, 20);
            WebBrowserForAd.Name = "WebBrowserForAd";          
            WebBrowserForAd.ScrollBarsEnabled = false;
            WebBrowserForAd.Size = new System.Drawing.Size(539, 115);
            WebBrowserForAd.TabIndex = 0;

            pnlTop.Height = pnlTop.Height + WebBrowserForAd.Height;
            btnRun.Location = new Point(btnRun.Location.X, btnRun.Location.Y + WebBrowserForAd.Height);
            lblStatus.Location = new Point(lblStatus.Location.X, lblStatus.Location.Y + WebBrowserForAd.Height);
            // Shrinks the list by the browser's height so that the form's designed total height is
            // kept.
            lvTests.Height = lvTests.Height - WebBrowserForAd.Height;

            pnlTop.Controls.Add(WebBrowserForAd);

            Stream docStream;
            using (RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Fiddler2", true))
            {
                // When a color has already been recorded, it is reused, so the banner looks the
                // same on every start after the first.
                if (Utilities.GetRegistryBool(currentUserKey, IsColorForAPITestAdSetRegistryKey, false))
                {
                    if (Utilities.GetRegistryBool(currentUserKey, IsBlueAPITestAdRegistryKey, false))
                    {
                        FiddlerApplication.oTelemetry.TrackEvent("APITestAdColor.BlueAd");
                        docStream = GetDocStream(BlueAdHtml);
                    }
                    else
                    {
                        FiddlerApplication.oTelemetry.TrackEvent("APITestAdColor.YellowAd");
                        docStream = GetDocStream(YellowAdHtml);
                    }
                }
                else
                {
                    // Marks the choice as made before choosing, so later starts take the branch
                    // above.
                    Utilities.SetRegistryString(currentUserKey, IsColorForAPITestAdSetRegistryKey, bool.TrueString);

                    // Random.Next(0, 2) returns 0 or 1, so each color is picked about half the
                    // time.
                    bool isBlue = new Random().Next(0, 2) == 1;
                    if (isBlue)
                    {
                        FiddlerApplication.oTelemetry.TrackEvent("APITestAdColor.BlueAd");
                        docStream = GetDocStream(BlueAdHtml);
                    }
                    else
                    {
                        FiddlerApplication.oTelemetry.TrackEvent("APITestAdColor.YellowAd");
                        docStream = GetDocStream(YellowAdHtml);
                    }
                    // Stores "True" or "False", the text GetRegistryBool reads back on the next
                    // start.
                    Utilities.SetRegistryString(currentUserKey, IsBlueAPITestAdRegistryKey, isBlue.ToString());
                }
            }

            // Setting DocumentStream makes the browser load the chosen HTML resource.
            WebBrowserForAd.DocumentStream = docStream;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container disposes the context menu created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu, the top panel holding the Run button and the status label, and
        /// the six-column list, and wires their event handlers. The column order set here fixes the
        /// subitem indexes that AddTests and RefreshTest write.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miRunThisTest = new System.Windows.Forms.ToolStripMenuItem();
            this.miRunFailedTests = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetComment = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetValidator = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.miExamineTest = new System.Windows.Forms.ToolStripMenuItem();
            this.miPromote = new System.Windows.Forms.ToolStripMenuItem();
            this.miDemote = new System.Windows.Forms.ToolStripMenuItem();
            this.miClone = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveTestList = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.miLoadTestList = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.lvTests = new Fiddler.DoubleBufferedListView();
            this.colLastResult = new System.Windows.Forms.ColumnHeader();
            this.colMethod = new System.Windows.Forms.ColumnHeader();
            this.colURL = new System.Windows.Forms.ColumnHeader();
            this.colResult = new System.Windows.Forms.ColumnHeader();
            this.colValidation = new System.Windows.Forms.ColumnHeader();
            this.colComments = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ToolStripSeparator toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuContext.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuContext
            // 
            this.mnuContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRunThisTest,
            this.miRunFailedTests,
            this.miSetComment,
            this.miSetValidator,
            this.miSetGroup,
            toolStripMenuItem2,
            this.miExamineTest,
            this.miPromote,
            this.miDemote,
            this.miClone,
            toolStripMenuItem1,
            this.miSaveTestList,
            this.miLoadTestList});
            this.mnuContext.Name = "mnuContext";
            this.mnuContext.Size = new System.Drawing.Size(173, 258);
            this.mnuContext.Opening += new System.ComponentModel.CancelEventHandler(this.mnuContext_Opening);
            // 
            // miRunThisTest
            // 
            this.miRunThisTest.Name = "miRunThisTest";
            this.miRunThisTest.Size = new System.Drawing.Size(172, 22);
            this.miRunThisTest.Text = "运行选定测试";
            this.miRunThisTest.Click += new System.EventHandler(this.miRunThisTest_Click);
            // 
            // miRunFailedTests
            // 
            this.miRunFailedTests.Name = "miRunFailedTests";
            this.miRunFailedTests.Size = new System.Drawing.Size(172, 22);
            this.miRunFailedTests.Text = "重新运行失败的测试";
            this.miRunFailedTests.Click += new System.EventHandler(this.miRunFailedTests_Click);
            // 
            // miSetComment
            // 
            this.miSetComment.Name = "miSetComment";
            this.miSetComment.Size = new System.Drawing.Size(172, 22);
            this.miSetComment.Text = "设置注释...";
            this.miSetComment.Click += new System.EventHandler(this.miSetComment_Click);
            // 
            // miSetValidator
            // 
            this.miSetValidator.Name = "miSetValidator";
            this.miSetValidator.Size = new System.Drawing.Size(172, 22);
            this.miSetValidator.Text = "设置验证程序...";
            this.miSetValidator.Click += new System.EventHandler(this.miSetValidator_Click);
            // 
            // miSetGroup
            // 
            this.miSetGroup.Name = "miSetGroup";
            this.miSetGroup.Size = new System.Drawing.Size(172, 22);
            this.miSetGroup.Text = "设置组...";
            this.miSetGroup.Click += new System.EventHandler(this.miSetGroup_Click);
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(169, 6);
            // 
            // miExamineTest
            // 
            this.miExamineTest.Name = "miExamineTest";
            this.miExamineTest.Size = new System.Drawing.Size(172, 22);
            this.miExamineTest.Text = "检查基线......";
            this.miExamineTest.Click += new System.EventHandler(this.miExamineTest_Click);
            // 
            // miPromote
            // 
            this.miPromote.Name = "miPromote";
            this.miPromote.Size = new System.Drawing.Size(172, 22);
            this.miPromote.Text = "提升";
            this.miPromote.Click += new System.EventHandler(this.miPromote_Click);
            // 
            // miDemote
            // 
            this.miDemote.Name = "miDemote";
            this.miDemote.Size = new System.Drawing.Size(172, 22);
            this.miDemote.Text = "降级";
            this.miDemote.Click += new System.EventHandler(this.miDemote_Click);
            // 
            // miClone
            // 
            this.miClone.Name = "miClone";
            this.miClone.Size = new System.Drawing.Size(172, 22);
            this.miClone.Text = "克隆";
            this.miClone.Click += new System.EventHandler(this.miClone_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(169, 6);
            // 
            // miSaveTestList
            // 
            this.miSaveTestList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSaveAll,
            this.miSaveSelected});
            this.miSaveTestList.Name = "miSaveTestList";
            this.miSaveTestList.Size = new System.Drawing.Size(172, 22);
            this.miSaveTestList.Text = "保存测试列表";
            // 
            // miSaveAll
            // 
            this.miSaveAll.Name = "miSaveAll";
            this.miSaveAll.Size = new System.Drawing.Size(148, 22);
            this.miSaveAll.Text = "所有测试";
            this.miSaveAll.Click += new System.EventHandler(this.miSaveAll_Click);
            // 
            // miSaveSelected
            // 
            this.miSaveSelected.Name = "miSaveSelected";
            this.miSaveSelected.Size = new System.Drawing.Size(148, 22);
            this.miSaveSelected.Text = "选定测试";
            this.miSaveSelected.Click += new System.EventHandler(this.miSaveSelected_Click);
            // 
            // miLoadTestList
            // 
            this.miLoadTestList.Name = "miLoadTestList";
            this.miLoadTestList.Size = new System.Drawing.Size(172, 22);
            this.miLoadTestList.Text = "加载测试列表";
            this.miLoadTestList.Click += new System.EventHandler(this.miLoadTestList_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblStatus);
            this.pnlTop.Controls.Add(this.btnRun);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(539, 39);
            this.pnlTop.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(134, 13);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(37, 13);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "闲置...";
            // 
            // btnRun
            // 
            this.btnRun.Enabled = false;
            this.btnRun.Location = new System.Drawing.Point(3, 3);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(125, 33);
            this.btnRun.TabIndex = 0;
            this.btnRun.Text = "运行所有测试";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // lvTests
            // 
            this.lvTests.AllowColumnReorder = true;
            this.lvTests.AllowDrop = true;
            this.lvTests.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colLastResult,
            this.colMethod,
            this.colURL,
            this.colResult,
            this.colValidation,
            this.colComments});
            this.lvTests.ContextMenuStrip = this.mnuContext;
            this.lvTests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTests.EmptyText = "没有API测试";
            this.lvTests.FullRowSelect = true;
            this.lvTests.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTests.Location = new System.Drawing.Point(0, 39);
            this.lvTests.Name = "lvTests";
            this.lvTests.Size = new System.Drawing.Size(539, 258);
            this.lvTests.TabIndex = 0;
            this.lvTests.UseCompatibleStateImageBehavior = false;
            this.lvTests.View = System.Windows.Forms.View.Details;
            this.lvTests.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvTests_DragDrop);
            this.lvTests.DragOver += new System.Windows.Forms.DragEventHandler(this.lvTests_DragOver);
            this.lvTests.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvTests_KeyDown);
            this.lvTests.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvTests_KeyUp);
            // 
            // colLastResult
            // 
            this.colLastResult.Text = "最后一次运行";
            // 
            // colMethod
            // 
            this.colMethod.Text = "方法";
            this.colMethod.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // colURL
            // 
            this.colURL.Text = "URL";
            this.colURL.Width = 140;
            // 
            // colResult
            // 
            this.colResult.Text = "代码";
            this.colResult.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // colValidation
            // 
            this.colValidation.Text = "验证程序";
            this.colValidation.Width = 140;
            // 
            // colComments
            // 
            this.colComments.Text = "备注";
            this.colComments.Width = 140;
            // 
            // APITestUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvTests);
            this.Controls.Add(this.pnlTop);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "APITestUI";
            this.Size = new System.Drawing.Size(539, 297);
            this.mnuContext.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
            ldr.i.load_resources(this);
        }
    }
}
