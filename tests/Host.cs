/*
 * Shared harness that starts the host application once per test process on its own STA thread,
 * passing the Rules script file and a one-session archive on its command line. A local HTTP server
 * runs alongside it. Test parallelization is disabled for the assembly because every test shares
 * this one UI, the shared filter set and the server's records. Do and Get marshal work onto the UI
 * thread, Field and Call reach non-public members by reflection, and WaitFor polls. Req,
 * MakeArchive, Load and Send build raw requests and turn them into sessions, either from an
 * archive or through the host's proxy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using APITesting;
using Fiddler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleFilter.Tests
{
    /// <summary>The host stand-in, started once on its own UI thread as its Main starts it, with
    /// a rules file and an archive on the command line, and a local HTTP server.</summary>
    public static class Host
    {
        public static readonly frmViewer UI;
        public static readonly TestServer Server = new TestServer();
        /// <summary>
        /// Sessions loaded from the startup archive. The filter editor tests watch Archived[0]
        /// appear and disappear from the session list.
        /// </summary>
        public static readonly Session[] Archived;

        /// <summary>
        /// Script compiled by the host from the --rules file. BeforeTestList cancels a run when any
        /// session's ui-comments is "cancel". AfterTestList stamps after-count on each baseline.
        /// BodySaysOk backs the "script:" validator. The doubled quotes are escapes of the verbatim
        /// string.
        /// </summary>
        public const string Rules = @"
using System.Linq; using Fiddler; using APITesting;
public static class Rules {
    public static bool BeforeTestList(Session[] oSessions) { return !oSessions.Any(s => s[""ui-comments""] == ""cancel""); }
    public static void AfterTestList(TestListResults oResults) {
        foreach (var r in oResults) r.oBaseline[""after-count""] = oResults.Count + "":"" + r.bPassed; }
    public static bool BodySaysOk(Session oNew, Session oBaseline) { return oNew.GetResponseBodyAsString() == ""ok""; }
}";

        static Host()
        {
            string sRules = Path.Combine(Path.GetTempPath(), "sf-rules-" + Guid.NewGuid() + ".cs");
            File.WriteAllText(sRules, Rules);
            string sArchive = MakeArchive(Req("/archived"), "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok");
            // oReady is set once Startup returns, so UI is assigned before the test thread reads
            // it. Application.Run then pumps messages, which Invoke needs.
            ManualResetEvent oReady = new ManualResetEvent(false);
            frmViewer oUI = null;
            Thread t = new Thread(() =>
            {
                Application.EnableVisualStyles();
                oUI = FiddlerApplication.Startup(new[] { "--rules", sRules, sArchive });
                oReady.Set();
                Application.Run(oUI);
            });
            // Windows Forms needs an STA thread. Making it a background thread keeps it from
            // holding the test process open.
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            oReady.WaitOne();
            UI = oUI;
            Archived = UI.GetAllSessions();
        }

        /// <summary>
        /// Invoke blocks until the action has run on the UI thread and rethrows any exception it
        /// raised.
        /// </summary>
        public static void Do(Action a) { UI.Invoke(a); }

        public static T Get<T>(Func<T> f) { return (T)UI.Invoke(f); }

        public static void WaitFor(Func<bool> fnDone)
        {
            // The 20-second deadline bounds every wait. fnDone runs on the UI thread on each 25 ms
            // poll.
            DateTime dtEnd = DateTime.Now.AddSeconds(20);
            while (!Get(fnDone))
            {
                if (DateTime.Now > dtEnd) throw new TimeoutException();
                Thread.Sleep(25);
            }
        }

        public static T Field<T>(object o, string sName)
        {
            // GetField returns null for an unknown name, so this throws NullReferenceException.
            // Private fields of base classes are not found.
            return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string sName, params object[] args)
        {
            // GetMethod throws AmbiguousMatchException when the name is overloaded.
            return o.GetType().GetMethod(sName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        public static TabPage Tab(string sText)
        {
            return Get(() => UI.tabsViews.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == sText));
        }

        /// <summary>Starts the action, then answers the prompt it shows (null cancels).</summary>
        public static void AnswerPrompt(Action a, string sAnswer)
        {
            // A null answer clicks Cancel. Otherwise the prompt's first TextBox is filled and
            // Accept is clicked.
            AnswerDialog(a, f => f is frmPrompt, oPrompt =>
            {
                if (null == sAnswer) { ((Button)oPrompt.CancelButton).PerformClick(); return; }
                oPrompt.Controls.OfType<TextBox>().First().Text = sAnswer;
                ((Button)oPrompt.AcceptButton).PerformClick();
            });
        }

        /// <summary>Starts the action, waits for the dialog it shows, then answers it.</summary>
        public static void AnswerDialog(Action a, Func<Form, bool> fnIsDialog, Action<Form> fnAnswer)
        {
            // BeginInvoke lets the action block in a modal dialog while the test thread waits. The
            // later Do runs inside that modal loop, and EndInvoke waits for the action to finish
            // and rethrows its exception.
            IAsyncResult oRun = UI.BeginInvoke(a);
            WaitFor(() => Application.OpenForms.Cast<Form>().Any(fnIsDialog));
            Do(() => fnAnswer(Application.OpenForms.Cast<Form>().First(fnIsDialog)));
            UI.EndInvoke(oRun);
        }

        public static string Req(string sPath, string sMethod = "GET", string sHeaders = "")
        {
            return sMethod + " " + sPath + " HTTP/1.1\r\nHost: 127.0.0.1:" + Server.Port + "\r\n" + sHeaders + "\r\n";
        }

        /// <summary>An archive of request and response texts, in pairs.</summary>
        public static string MakeArchive(params string[] arrRaw)
        {
            string sFile = Path.Combine(Path.GetTempPath(), "sf-" + Guid.NewGuid() + ".saz");
            using (ZipArchive oZip = ZipFile.Open(sFile, ZipArchiveMode.Create))
            {
                for (int i = 0; i < arrRaw.Length; i++)
                {
                    // Items form pairs: index 0 becomes raw/001_c.txt, index 1 becomes
                    // raw/001_s.txt, and index 2 becomes raw/002_c.txt.
                    using (StreamWriter w = new StreamWriter(oZip.CreateEntry("raw/" + (i / 2 + 1).ToString("000") + ((0 == i % 2) ? "_c.txt" : "_s.txt")).Open()))
                        w.Write(arrRaw[i]);
                }
            }
            return sFile;
        }

        public static Session[] Load(params string[] arrRaw)
        {
            return Utilities.ReadSessionArchive(MakeArchive(arrRaw), false, "test");
        }

        /// <summary>Sends a request through the host and waits for its response.</summary>
        public static Session Send(string sRawRequest, string sBody = "")
        {
            Session oS = FiddlerApplication.oProxy.SendRequest(new HTTPRequestHeaders(sRawRequest), Encoding.UTF8.GetBytes(sBody), null);
            ManualResetEvent oDone = new ManualResetEvent(false);
            oS.OnCompleteTransaction += (o, e) => oDone.Set();
            // Checking the state after attaching the handler covers a session that completed
            // before the handler was attached.
            if (oS.state >= SessionStates.Done) oDone.Set();
            // Asserting the wait fails the test after 20 seconds instead of hanging it.
            Assert.True(oDone.WaitOne(20000));
            return oS;
        }

        public static bool Listed(Session oS)
        {
            // The main session list is the first ListView in Panel1 of the window's first
            // SplitContainer.
            ListView lv = Get(() => UI.Controls.OfType<SplitContainer>().First().Panel1.Controls.OfType<ListView>().First());
            return Get(() => lv.Items.Cast<ListViewItem>().Any(i => i.Tag == oS));
        }
    }

    /// <summary>A local HTTP server: the query names the reply (code, ct, body, gzip, hdr); the
    /// request headers it received are kept by path.</summary>
    public class TestServer
    {
        /// <summary>
        /// Found by briefly binding port 0 and then releasing it for HttpListener to use.
        /// </summary>
        public readonly int Port;
        /// <summary>
        /// Keeps only the latest request headers for each path, replaced on every request.
        /// </summary>
        public readonly ConcurrentDictionary<string, NameValueCollection> Received = new ConcurrentDictionary<string, NameValueCollection>();
        public readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();

        public TestServer()
        {
            TcpListener oFree = new TcpListener(IPAddress.Loopback, 0);
            oFree.Start();
            Port = ((IPEndPoint)oFree.LocalEndpoint).Port;
            oFree.Stop();
            HttpListener oListener = new HttpListener();
            oListener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            oListener.Start();
            // Requests are handled one at a time on this thread. Swallowing exceptions keeps a bad
            // request, such as a non-numeric code, from stopping the loop.
            Thread t = new Thread(() => { while (true) try { Reply(oListener.GetContext()); } catch (Exception) { } }) { IsBackground = true };
            t.Start();
        }

        private void Reply(HttpListenerContext ctx)
        {
            NameValueCollection q = ctx.Request.QueryString;
            // Defaults are code 200, body "ok" and type text/plain.
            ctx.Response.StatusCode = int.Parse(q["code"] ?? "200");
            Received[ctx.Request.Url.AbsolutePath] = ctx.Request.Headers;
            Hits.AddOrUpdate(ctx.Request.Url.AbsolutePath, 1, (k, n) => n + 1);
            byte[] arrBody = Encoding.UTF8.GetBytes(q["body"] ?? "ok");
            if (null != q["gzip"])
            {
                MemoryStream ms = new MemoryStream();
                // The GZipStream is disposed before ToArray, so its trailer is in the bytes.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(arrBody, 0, arrBody.Length);
                arrBody = ms.ToArray();
                ctx.Response.AddHeader("Content-Encoding", "gzip");
            }
            // "X-Test:abc" adds the header X-Test with value abc. Only the text between the first
            // and second colons becomes the value.
            if (null != q["hdr"]) ctx.Response.AddHeader(q["hdr"].Split(':')[0], q["hdr"].Split(':')[1]);
            ctx.Response.ContentType = q["ct"] ?? "text/plain";
            // The length is that of the sent body, which is compressed when gzip is asked for.
            ctx.Response.ContentLength64 = arrBody.Length;
            ctx.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
            ctx.Response.Close();
        }
    }
}
