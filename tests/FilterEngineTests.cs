/*
 * Tests the filter rules as the host applies them to live traffic and to already captured
 * sessions. Each test installs its own FiltersObject with bEnabled true as the shared filter set,
 * then changes its fields directly between sends. Because the installed object is this same
 * instance, each change applies to the next session without reinstalling. Get sends a request to
 * the local server through the host. RunFiltersNow re-applies the filters to sessions loaded from
 * an archive.
 */
using System;
using System.Linq;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    /// <summary>Sessions sent through the host with the filters set; each test starts from
    /// default settings with "use filters" on.</summary>
    public class FilterEngineTests
    {
        private readonly FiltersObject f = new FiltersObject { bEnabled = true };

        public FilterEngineTests()
        {
            Host.Do(() => SimpleFilter.oFilters = f);
        }

        private static Session Get(string sPath, string sHeaders = "", string sMethod = "GET")
        {
            return Host.Send(Host.Req(sPath, sMethod, sHeaders));
        }

        /// <summary>
        /// Hidden and Bold only check whether the ui-hide or ui-bold flag is present, not its
        /// value.
        /// </summary>
        private static bool Hidden(Session oS) { return null != oS["ui-hide"]; }

        private static bool Bold(Session oS) { return null != oS["ui-bold"]; }

        [Fact]
        public void HostsByZoneAndList()
        {
            string sLocal = "GET /z HTTP/1.1\r\nHost: localhost:" + Host.Server.Port + "\r\n\r\n";
            f.iShowOnlyZone = 1;
            Assert.True(Hidden(Get("/z")));
            Assert.False(Hidden(Host.Send(sLocal)));
            f.iShowOnlyZone = 2;
            Assert.False(Hidden(Get("/z")));
            Assert.True(Hidden(Host.Send(sLocal)));

            f.iShowOnlyZone = 0;
            f.hlHosts = new HostList("other,127.0.0.1");
            f.iFilterActions = FilterActions.HideHosts;
            Session oS = Get("/h");
            Assert.True(Hidden(oS));
            // A hidden session is also absent from the session list.
            Assert.False(Host.Listed(oS));
            f.iFilterActions = FilterActions.FlagHosts;
            Assert.True(Bold(Get("/h")));
            f.hlHosts = new HostList("*.example.com");
            f.iFilterActions = FilterActions.ShowOnlyHosts;
            Assert.True(Hidden(Get("/h")));
            // A wildcard entry matches a subdomain even when a port is appended.
            Assert.True(f.hlHosts.ContainsHost("a.example.com:80"));
        }

        [Fact]
        public void ProcessFiltersOverCapturedSessions()
        {
            Session[] arrSessions = Host.Load(Host.Req("/1"), "HTTP/1.1 200 OK\r\n\r\n", Host.Req("/2"), "HTTP/1.1 200 OK\r\n\r\n", Host.Req("/3"), "HTTP/1.1 200 OK\r\n\r\n");
            // The process info is name, ":" and PID. The third session has none.
            arrSessions[0]["x-processinfo"] = "iexplore:10";
            arrSessions[1]["x-processinfo"] = "svchost:20";
            Func<string> fnHidden = () =>
            {
                Host.Do(() => SimpleFilter.RunFiltersNow(arrSessions));
                return string.Concat(arrSessions.Select(s => Hidden(s) ? "H" : "-"));
            };
            f.bShowOnlyPID = true;
            f.iShowOnlyPID = 20;
            // Only PID 20 is shown, giving "H-H". With PID 0 only the session with no process info
            // is shown, giving "HH-".
            Assert.Equal("H-H", fnHidden());
            f.iShowOnlyPID = 0;
            Assert.Equal("HH-", fnHidden());
            f.bShowOnlyPID = false;
            f.bHideNonIE = true;
            // Hide-non-IE hides both the svchost session and the one with no process info, while
            // hide-svchost hides only the svchost session.
            Assert.Equal("-HH", fnHidden());
            f.bHideNonIE = false;
            f.bHideSvcHost = true;
            Assert.Equal("-H-", fnHidden());
        }

        [Fact]
        public void RequestUrlAndHeaderFiltersEditWhatTheServerGets()
        {
            f.bShowOnlyIfURLContains = true;
            // Entries are space-separated and can be prefixed REGEX: or EXACT:.
            f.AssignURLShowOnlyList("REGEX:/ke+p EXACT:/Case");
            f.bHideIfURLContains = true;
            f.AssignURLHideList("drop");
            // /keep matches the regex. EXACT:/Case is case-sensitive, so /CASE is hidden and /Case
            // is shown. The hide entry "drop" catches "/keep/DROP" regardless of case.
            Assert.Equal(new[] { false, true, false, true }, new[] { "/keep", "/CASE", "/Case", "/keep/DROP" }.Select(p => Hidden(Get(p))).ToArray());

            f.bShowOnlyIfURLContains = f.bHideIfURLContains = false;
            f.bFlagRequestHeader = f.bDeleteRequestHeader = f.bSetRequestHeader = true;
            f.AssignFlagRequestHeadersList("X-Flag");
            f.AssignDeleteRequestHeadersList("X-Flag X-Del");
            f.sSetRequestHeader = "X-Set";
            f.sSetRequestHeaderValue = "v";
            // The session is bolded for X-Flag, yet the server received neither header. This shows
            // the flag is checked before the deletion and that the set header was added.
            Assert.True(Bold(Get("/edit", "X-Flag: 1\r\nX-Del: 1\r\n")));
            Assert.Null(Host.Server.Received["/edit"]["X-Del"]);
            Assert.Null(Host.Server.Received["/edit"]["X-Flag"]);
            Assert.Equal("v", Host.Server.Received["/edit"]["X-Set"]);
            // Without X-Flag in the request, the session is not bolded.
            Assert.False(Bold(Get("/edit")));
        }

        [Fact]
        public void BreakpointsMarkTheSession()
        {
            f.bBreakPost = f.bBreakQueryString = f.bBreakXHR = f.bBreakContentType = true;
            f.sBreakContentType = "json";
            Assert.NotNull(Get("/p", "", "POST")["x-breakrequest"]);
            // /q?x=1 breaks on its query string; /q below has none and breaks on nothing.
            Assert.NotNull(Get("/q?x=1")["x-breakrequest"]);
            Assert.NotNull(Get("/x", "X-Requested-With: XMLHttpRequest\r\n")["x-breakrequest"]);
            Session oPlain = Get("/q");
            Assert.Null(oPlain["x-breakrequest"]);
            Assert.Null(oPlain["x-breakresponse"]);
            // The json content type of the response triggers the response breakpoint, because
            // sBreakContentType is "json".
            Assert.NotNull(Get("/j?ct=application/json")["x-breakresponse"]);
        }

        [Fact]
        public void StatusCodeFiltersHideTheirCodes()
        {
            // body= makes the response body empty.
            Func<int, bool> fnHidden = iCode => Hidden(Get("/s?body=&code=" + iCode));
            f.bHideSuccess = true;
            Assert.True(fnHidden(201));
            Assert.False(fnHidden(404));
            f.bHideSuccess = false;
            f.bHideNon2xx = true;
            Assert.True(fnHidden(404));
            Assert.False(fnHidden(200));
            f.bHideNon2xx = false;
            f.bHide304 = f.bHide401 = f.bHideRedirects = true;
            // The data shows bHide401 also hides 407, and the redirect filter hides 307 but not
            // 308.
            Assert.Equal(new[] { true, true, true, true, false }, new[] { 304, 407, 401, 307, 308 }.Select(fnHidden).ToArray());
        }

        [Fact]
        public void ResponseTypeSizeBlockingAndHeatMap()
        {
            // Type 6 hides the default text/plain response but not application/json. Type 7 hides
            // image/png.
            f.iResponseType = 6;
            Assert.True(Hidden(Get("/t")));
            Assert.False(Hidden(Get("/t?ct=application/json")));
            f.iResponseType = 7;
            Assert.True(Hidden(Get("/t?ct=image/png")));
            f.iResponseType = 0;
            f.bUseMinSize = f.bUseMaxSize = true;
            f.iMinSize = 3;
            f.iMaxSize = 5;
            // Sizes are in bytes here, with limits from 3 to 5. "ok" (2) and "toolong" (7) are
            // hidden; "okay" (4) is shown.
            Assert.Equal(new[] { true, false, true }, new[] { "ok", "okay", "toolong" }.Select(b => Hidden(Get("/t?body=" + b))).ToArray());

            f.bUseMinSize = f.bUseMaxSize = false;
            f.bBlockImages = f.bHeatMap = true;
            // With image blocking on, the GIF reply becomes a 404 with an empty body and is struck
            // out. The text/css request below still gets 200.
            Session oS = Get("/i?ct=image/gif&body=GIF");
            Assert.Equal(404, oS.responseCode);
            Assert.Empty(oS.responseBodyBytes);
            Assert.NotNull(oS["ui-strikeout"]);
            Assert.NotNull(oS["ui-backcolor"]);
            Assert.Equal(200, Get("/i?ct=text/css").responseCode);

            // Setting the session to finish 2 seconds after it began makes the re-run heat map
            // give it the colour asserted below.
            oS.ClientDoneResponse = oS.ClientBeginRequest.AddSeconds(2);
            Host.Do(() => SimpleFilter.RunFiltersNow(new[] { oS }));
            Assert.Equal("#FFB0B0", oS["ui-backcolor"]);
            Session oAzure = Host.Load(Host.Req("/a"), "HTTP/1.1 200 OK\r\n\r\n")[0];
            oAzure["ui-backcolor"] = "Azure";
            f.bHeatMap = false;
            // Turning the heat map off clears the colour it set on oS, but leaves the Azure colour
            // set by other code on oAzure.
            Host.Do(() => SimpleFilter.RunFiltersNow(new[] { oS, oAzure }));
            Assert.Null(oS["ui-backcolor"]);
            Assert.Equal("Azure", oAzure["ui-backcolor"]);
        }

        [Fact]
        public void ResponseHeaderFiltersFlagDeleteAndSet()
        {
            f.bFlagSetCookie = true;
            Assert.True(Bold(Get("/r?hdr=Set-Cookie:a=b")));
            Assert.False(Bold(Get("/r")));
            f.bFlagSetCookie = false;
            f.bFlagResponseHeader = f.bDeleteResponseHeader = f.bSetResponseHeader = true;
            f.AssignFlagResponseHeadersList("X-Test");
            f.AssignDeleteResponseHeadersList("X-Test");
            f.sSetResponseHeader = "X-New";
            f.sSetResponseHeaderValue = "1";
            // X-Test is both flagged and deleted. The session is still bolded, so flagging happens
            // before deletion.
            Session oS = Get("/r?hdr=X-Test:abc");
            Assert.True(Bold(oS));
            Assert.False(oS.oResponse.headers.Exists("X-Test"));
            Assert.Equal("1", oS.oResponse.headers["X-New"]);
        }

        [Fact]
        public void FiltersOffChangeNothingAndARerunClearsWhatTheySet()
        {
            f.bHideSuccess = f.bDeleteRequestHeader = f.bSetResponseHeader = true;
            f.AssignDeleteRequestHeadersList("X-Del");
            f.sSetResponseHeader = "X-New";
            // With filters off, no hiding, request header deletion or response header setting
            // happens.
            f.bEnabled = false;
            Session oS = Get("/off", "X-Del: 1\r\n");
            Assert.False(Hidden(oS));
            Assert.Equal("1", Host.Server.Received["/off"]["X-Del"]);
            Assert.False(oS.oResponse.headers.Exists("X-New"));
            f.bEnabled = true;
            Host.Do(() => SimpleFilter.RunFiltersNow(new[] { oS }));
            // Re-running with the filters on hides the captured session; re-running with them off
            // clears ui-hide and lists it again.
            Assert.True(Hidden(oS));
            f.bEnabled = false;
            Host.Do(() => SimpleFilter.RunFiltersNow(new[] { oS }));
            Assert.False(Hidden(oS));
            Assert.True(Host.Listed(oS));
        }
    }
}
