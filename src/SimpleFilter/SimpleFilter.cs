/*
 * The extension adds a Filters tab holding a FiltersEditor and applies the shared settings in
 * oFilters to traffic at two points. OnBeforeRequest runs before a request goes out and
 * OnBeforeResponse once its response is in; each deletes and sets headers, asks for breakpoints
 * and sets the ui-hide, ui-bold and ui-backcolor flags. Hiding and flagging are decided by four
 * predicates that both handlers share. A timer polls the dirty flag, and RunFiltersNow then
 * re-decides hiding, flagging and the heat map for every captured session, removing those flags
 * when the filters are off.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Fiddler;

namespace SimpleFilter
{
	/// <summary>
	/// The extension that owns the Filters tab and applies the filters to traffic
	/// </summary>
	public class SimpleFilter : IFiddlerExtension
	{
		/// <summary>
		/// Static, so the two handlers and the timer all read this one object, and each handler
		/// fetches it again on every call.
		/// </summary>
		public static FiltersObject oFilters = new FiltersObject();
		public static TabPage myTabPage;

		// Time heat map: an exchange faster than each limit, in milliseconds, gets that colour.
		private const int HEATMAP_FAST_MS = 50;
		private const int HEATMAP_MEDIUM_MS = 300;
		private const int HEATMAP_SLOW_MS = 1000;
		// The heat map's colours, fastest first.
		private static readonly string[] HEATMAP_COLORS = { "#E8FFE8", "#FFFFD0", "#FFD8A0", "#FFB0B0" };

		private FiltersEditor oEditor;
		private Timer tmrApplyChanges;

		public void OnLoad()
		{
			myTabPage = new TabPage("过滤器");
			myTabPage.ImageKey = "unchecked";
			oEditor = new FiltersEditor();
			oEditor.Dock = DockStyle.Fill;
			myTabPage.Controls.Add(oEditor);
			FiddlerApplication.UI.tabsViews.TabPages.Add(myTabPage);
			oEditor.actUpdateUIFromFilters();

			// The handlers check bEnabled themselves, so while the filters are off, traffic passes
			// through them unchanged.
			FiddlerApplication.BeforeRequest += OnBeforeRequest;
			FiddlerApplication.BeforeResponse += OnBeforeResponse;

			// A change in the editor sets the dirty flag; the filters then re-run over the
			// captured sessions and the flag is cleared.
			tmrApplyChanges = new Timer();
			// Because the flag is polled rather than acted on at once, several edits made within
			// one 250 ms interval lead to a single re-run.
			tmrApplyChanges.Interval = 250;
			tmrApplyChanges.Tick += delegate(object o, EventArgs e)
			{
				if (!oFilters._bFilterListIsDirty) return;
				// The flag is cleared before the run, so later ticks do nothing until another
				// change sets it again.
				oFilters._bFilterListIsDirty = false;
				RunFiltersNow(FiddlerApplication.UI.GetAllSessions());
			};
			tmrApplyChanges.Start();
		}

		public void OnBeforeUnload()
		{
			tmrApplyChanges.Stop();
		}

		/// <summary>
		/// Decides again, for sessions already captured, what can be decided after the fact. With
		/// the filters off, what they set is cleared, so the sessions show as captured.
		/// </summary>
		public static void RunFiltersNow(Session[] oSessions)
		{
			// Only hiding, bold and the heat-map colour are redone here; header edits, breakpoints
			// and blocked responses were applied once, as traffic passed, and are not undone.
			bool bOn = oFilters.bEnabled;
			foreach (Session oS in oSessions)
			{
				// A session with no response headers yet is judged by the request rules alone, and
				// any heat-map colour on it is removed.
				bool bHasResponse = (null != oS.oResponse.headers);
				// SetOrClear with false removes the flag whatever its value, so a ui-hide or
				// ui-bold set by anything else is cleared as well.
				SetOrClear(oS, "ui-hide", bOn && (IsHiddenByRequest(oS) || (bHasResponse && IsHiddenByResponse(oS))));
				SetOrClear(oS, "ui-bold", bOn && (IsFlaggedByRequest(oS) || (bHasResponse && IsFlaggedByResponse(oS))));
				if (bOn && oFilters.bHeatMap && bHasResponse) oS["ui-backcolor"] = GetHeatMapColor(oS);
				// Only the heat map's own colour is removed; a colour set elsewhere stays.
				else if (Array.IndexOf(HEATMAP_COLORS, oS["ui-backcolor"]) >= 0) oS["ui-backcolor"] = null;
				oS.RefreshUI();
			}
		}

		private static void SetOrClear(Session oS, string sFlag, bool bSet)
		{
			// Setting a session flag to null removes it rather than storing a null value.
			oS[sFlag] = bSet ? "SimpleFilter" : null;
		}

		private static void OnBeforeRequest(Session oS)
		{
			FiltersObject f = oFilters;
			if (!f.bEnabled) return;
			HTTPRequestHeaders oHeaders = oS.oRequest.headers;
			// Flags are decided before the listed headers are deleted.
			bool bFlag = IsFlaggedByRequest(oS);
			// Header edits run before the hide check, so the hide rules see the edited headers;
			// for example, a deleted or replaced Host header changes the host that the zone and
			// host-list rules test.
			EditHeaders(oHeaders, f.bDeleteRequestHeader, f.slDeleteRequestHeaders, f.bSetRequestHeader, f.sSetRequestHeader, f.sSetRequestHeaderValue);

			// The query-string breakpoint applies only to a GET whose full URL contains a '?'
			// somewhere.
			if ((f.bBreakPost && oS.RequestMethod.OICEquals("POST"))
				|| (f.bBreakQueryString && oS.RequestMethod.OICEquals("GET") && oS.fullUrl.Contains("?"))
				|| (f.bBreakXHR && oHeaders.ExistsAndContains("X-Requested-With", "XMLHttpRequest")))
				oS["x-breakrequest"] = "SimpleFilter";

			if (IsHiddenByRequest(oS)) oS["ui-hide"] = "SimpleFilter";
			if (bFlag) oS["ui-bold"] = "SimpleFilter";
		}

		private static void OnBeforeResponse(Session oS)
		{
			FiltersObject f = oFilters;
			if (!f.bEnabled) return;
			HTTPResponseHeaders oHeaders = oS.oResponse.headers;
			string sType = oHeaders["Content-Type"];
			// A blocked response is replaced by a 404 with an empty body before the later checks
			// run, so they see that 404: Hide non-2xx hides it, and the response-type rule finds
			// no Content-Type.
			if ((f.bBlockScript && sType.OICContains("script")) || (f.bBlockImages && sType.OICContains("image/"))
				|| (f.bBlockFlash && sType.OICContains("x-shockwave-flash")) || (f.bBlockCSS && sType.OICContains("text/css")))
			{
				oS.oResponse.headers = oHeaders = new HTTPResponseHeaders("HTTP/1.1 404 Blocked by SimpleFilter\r\nContent-Length: 0");
				oS.responseBodyBytes = new byte[0];
				oS["ui-strikeout"] = "SimpleFilter";
			}

			// As on the request side, flags are read before the listed headers are deleted, so
			// Set-Cookie still flags a session even when Set-Cookie is in the delete list.
			bool bFlag = IsFlaggedByResponse(oS);
			EditHeaders(oHeaders, f.bDeleteResponseHeader, f.slDeleteResponseHeaders, f.bSetResponseHeader, f.sSetResponseHeader, f.sSetResponseHeaderValue);

			// The breakpoint matches the Content-Type after the header edits, so a Content-Type
			// written by the set-header option is the one compared.
			if (f.bBreakContentType && (f.sBreakContentType.Length > 0) && oHeaders["Content-Type"].OICContains(f.sBreakContentType))
				oS["x-breakresponse"] = "SimpleFilter";

			if (IsHiddenByResponse(oS)) oS["ui-hide"] = "SimpleFilter";
			if (bFlag) oS["ui-bold"] = "SimpleFilter";
			if (f.bHeatMap) oS["ui-backcolor"] = GetHeatMapColor(oS);
		}

		/// <summary>
		/// Deletes the listed headers, then sets the named one
		/// </summary>
		private static void EditHeaders(HTTPHeaders oHeaders, bool bDelete, string[] slDelete, bool bSet, string sSetName, string sSetValue)
		{
			// Deleting comes first, so a name that is both in the delete list and the one being
			// set ends up holding only the set value.
			if (bDelete)
				foreach (string sName in slDelete) oHeaders.Remove(sName);
			if (bSet && (sSetName.Length > 0))
				oHeaders[sSetName] = sSetValue;
		}

		private static bool IsHiddenByRequest(Session oS)
		{
			FiltersObject f = oFilters;
			string sHostname = oS.hostname;
			// Intranet hosts are those whose name has no dot.
			if ((1 == f.iShowOnlyZone) && sHostname.Contains(".")) return true;
			if ((2 == f.iShowOnlyZone) && !sHostname.Contains(".")) return true;

			if (null != f.hlHosts)
			{
				// The host list is checked against the Host header including any port, not against
				// the bare hostname.
				bool bListed = f.hlHosts.ContainsHost(oS.host);
				if ((FilterActions.HideHosts == f.iFilterActions) && bListed) return true;
				if ((FilterActions.ShowOnlyHosts == f.iFilterActions) && !bListed) return true;
			}

			// The process flag reads "name:pid"; sessions without one belong to PID 0.
			string sProcess = oS["x-processinfo"] ?? String.Empty;
			// For example, "iexplore:1234" gives the name "iexplore" and PID 1234. With
			// show-only-PID on, a session without the flag is hidden unless iShowOnlyPID is 0.
			string sProcessName = Utilities.TrimAfter(sProcess, ':');
			int iPID;
			if (!Int32.TryParse(Utilities.TrimBefore(sProcess, ':'), out iPID)) iPID = 0;
			if (f.bShowOnlyPID && (iPID != f.iShowOnlyPID)) return true;
			if (f.bHideNonIE && !sProcessName.OICStartsWith("iexplore")) return true;
			if (f.bHideSvcHost && sProcessName.OICStartsWith("svchost")) return true;

			// An empty show-only list switches that rule off, rather than hiding everything; an
			// empty hide list hides nothing because the loop finds no match.
			if (f.bShowOnlyIfURLContains && (f.slURLShowOnly.Length > 0) && !URLContainsAny(oS.fullUrl, f.slURLShowOnly)) return true;
			if (f.bHideIfURLContains && URLContainsAny(oS.fullUrl, f.slURLHide)) return true;
			return false;
		}

		/// <summary>
		/// Whether the URL holds an entry: REGEX: is a pattern, EXACT: is case-sensitive, the rest
		/// are case-insensitive
		/// </summary>
		private static bool URLContainsAny(string sURL, string[] slEntries)
		{
			foreach (string sEntry in slEntries)
			{
				// The prefix test ignores case, and Substring(6) drops the six-character prefix.
				// An invalid pattern throws ArgumentException, which is swallowed, so that entry
				// matches nothing.
				if (sEntry.OICStartsWith("REGEX:"))
				{
					try { if (Regex.IsMatch(sURL, sEntry.Substring(6))) return true; }
					catch (ArgumentException) { }
				}
				else if (sEntry.OICStartsWith("EXACT:"))
				{
					if (sURL.Contains(sEntry.Substring(6))) return true;
				}
				else if (sURL.OICContains(sEntry)) return true;
			}
			return false;
		}

		private static bool IsHiddenByResponse(Session oS)
		{
			FiltersObject f = oFilters;
			int iCode = oS.responseCode;
			// These checks are independent: turning on both success and non-2xx hides every
			// session that has a response, and a 304 is also caught by non-2xx.
			if (f.bHideSuccess && (iCode >= 200) && (iCode < 300)) return true;
			if (f.bHideNon2xx && ((iCode < 200) || (iCode >= 300))) return true;
			if (f.bHide304 && (304 == iCode)) return true;
			if (f.bHide401 && ((401 == iCode) || (407 == iCode))) return true;
			if (f.bHideRedirects && ((300 == iCode) || (301 == iCode) || (302 == iCode) || (303 == iCode) || (307 == iCode))) return true;

			string sType = oS.oResponse.headers["Content-Type"];
			// Types 1 to 6 show only responses whose Content-Type contains the word, so type 2
			// keeps "text/html; charset=utf-8". Type 7 hides images, and 0 or any other value
			// applies no type rule.
			switch (f.iResponseType)
			{
				case 1: if (!sType.OICContains("image/")) return true; break;
				case 2: if (!sType.OICContains("html")) return true; break;
				case 3: if (!sType.OICContains("text/css")) return true; break;
				case 4: if (!sType.OICContains("script")) return true; break;
				case 5: if (!sType.OICContains("xml")) return true; break;
				case 6: if (!sType.OICContains("json")) return true; break;
				case 7: if (sType.OICContains("image/")) return true; break;
			}

			// With the defaults, a 500-byte body is hidden when the minimum size is on, because
			// 500 is below 1000.
			int iSize = oS.responseBodyBytes.Length;
			if (f.bUseMinSize && (iSize < f.iMinSize)) return true;
			if (f.bUseMaxSize && (iSize > f.iMaxSize)) return true;
			return false;
		}

		private static bool IsFlaggedByRequest(Session oS)
		{
			FiltersObject f = oFilters;
			if ((FilterActions.FlagHosts == f.iFilterActions) && (null != f.hlHosts) && f.hlHosts.ContainsHost(oS.host)) return true;
			// A single listed request header being present is enough to flag the session.
			return f.bFlagRequestHeader && Array.Exists(f.slFlagRequestHeaders, s => oS.oRequest.headers.Exists(s));
		}

		private static bool IsFlaggedByResponse(Session oS)
		{
			FiltersObject f = oFilters;
			HTTPResponseHeaders oHeaders = oS.oResponse.headers;
			if (f.bFlagSetCookie && oHeaders.Exists("Set-Cookie")) return true;
			return f.bFlagResponseHeader && Array.Exists(f.slFlagResponseHeaders, s => oHeaders.Exists(s));
		}

		private static string GetHeatMapColor(Session oS)
		{
			// The time runs from the start of the request to the end of the response. For example,
			// 120 ms is not under 50 but is under 300, so it gets the second colour; 1000 ms or
			// more gets the fourth.
			double dMS = (oS.ClientDoneResponse - oS.ClientBeginRequest).TotalMilliseconds;
			if (dMS < HEATMAP_FAST_MS) return HEATMAP_COLORS[0];
			if (dMS < HEATMAP_MEDIUM_MS) return HEATMAP_COLORS[1];
			if (dMS < HEATMAP_SLOW_MS) return HEATMAP_COLORS[2];
			return HEATMAP_COLORS[3];
		}
	}
}
