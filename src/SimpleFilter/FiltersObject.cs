using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Fiddler;

namespace SimpleFilter
{
	/// <summary>
	/// The filter settings that the FiltersEditor edits and the filters read
	/// </summary>
	public class FiltersObject
	{
		/// <summary>Set by every change in the editor; the filters then re-run and it is cleared.</summary>
		public bool _bFilterListIsDirty;

		public bool bEnabled;

		// Hosts
		public int iShowOnlyZone;
		public FilterActions iFilterActions;
		public HostList hlHosts;

		// Client process
		public bool bShowOnlyPID;
		public int iShowOnlyPID;
		public bool bHideNonIE;
		public bool bHideSvcHost;

		// Request headers
		public bool bShowOnlyIfURLContains;
		public string[] slURLShowOnly = new string[0];
		public bool bHideIfURLContains;
		public string[] slURLHide = new string[0];
		public bool bFlagRequestHeader;
		public string[] slFlagRequestHeaders = new string[0];
		public bool bDeleteRequestHeader;
		public string[] slDeleteRequestHeaders = new string[0];
		public bool bSetRequestHeader;
		public string sSetRequestHeader = string.Empty;
		public string sSetRequestHeaderValue = string.Empty;

		// Breakpoints
		public bool bBreakPost;
		public bool bBreakQueryString;
		public bool bBreakXHR;
		public bool bBreakContentType;
		public string sBreakContentType = string.Empty;

		// Response status codes
		public bool bHideSuccess;
		public bool bHideNon2xx;
		public bool bHide304;
		public bool bHide401;
		public bool bHideRedirects;

		// Response type and size, in bytes
		public int iResponseType;
		public bool bUseMinSize;
		public int iMinSize = 1000;
		public bool bUseMaxSize;
		public int iMaxSize = 200000;
		public bool bHeatMap;
		public bool bBlockScript;
		public bool bBlockImages;
		public bool bBlockFlash;
		public bool bBlockCSS;

		// Response headers
		public bool bFlagSetCookie;
		public bool bFlagResponseHeader;
		public string[] slFlagResponseHeaders = new string[0];
		public bool bDeleteResponseHeader;
		public string[] slDeleteResponseHeaders = new string[0];
		public bool bSetResponseHeader;
		public string sSetResponseHeader = string.Empty;
		public string sSetResponseHeaderValue = string.Empty;

		private static string[] SplitList(string sList)
		{
			return (sList ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		}

		public void AssignURLShowOnlyList(string sList) { slURLShowOnly = SplitList(sList); }
		public string GetURLShowOnlyList() { return String.Join(" ", slURLShowOnly); }
		public void AssignURLHideList(string sList) { slURLHide = SplitList(sList); }
		public string GetURLHideList() { return String.Join(" ", slURLHide); }
		public void AssignFlagRequestHeadersList(string sList) { slFlagRequestHeaders = SplitList(sList); }
		public string GetFlagRequestHeadersList() { return String.Join(" ", slFlagRequestHeaders); }
		public void AssignDeleteRequestHeadersList(string sList) { slDeleteRequestHeaders = SplitList(sList); }
		public string GetDeleteRequestHeadersList() { return String.Join(" ", slDeleteRequestHeaders); }
		public void AssignFlagResponseHeadersList(string sList) { slFlagResponseHeaders = SplitList(sList); }
		public string GetFlagResponseHeadersList() { return String.Join(" ", slFlagResponseHeaders); }
		public void AssignDeleteResponseHeadersList(string sList) { slDeleteResponseHeaders = SplitList(sList); }
		public string GetDeleteResponseHeadersList() { return String.Join(" ", slDeleteResponseHeaders); }

		/// <summary>
		/// Whether a setting goes into a .ffx file: not the dirty flag, and not the process filter,
		/// whose process id means nothing once that process has ended
		/// </summary>
		private static bool IsStored(FieldInfo oField)
		{
			return (null != oField) && !oField.Name.StartsWith("_") && !oField.Name.EndsWith("ShowOnlyPID");
		}

		/// <summary>
		/// Writes every stored setting, the host list included, to a .ffx file
		/// </summary>
		public void SaveToFile(string sFilename)
		{
			XElement xFilters = new XElement("SimpleFilter");
			foreach (FieldInfo oField in GetType().GetFields())
			{
				if (!IsStored(oField)) continue;
				object oValue = oField.GetValue(this);
				string sValue = (oValue is string[]) ? String.Join(" ", (string[])oValue)
					: Convert.ToString(oValue, CultureInfo.InvariantCulture) ?? String.Empty;
				xFilters.Add(new XElement("Setting", new XAttribute("Name", oField.Name), new XAttribute("Value", sValue)));
			}
			xFilters.Save(sFilename);
		}

		/// <summary>
		/// Reads back the settings a .ffx file holds; a file that can't be read is reported
		/// </summary>
		public void LoadFromFile(string sFilename)
		{
			try
			{
				foreach (XElement xSetting in XElement.Load(sFilename).Elements("Setting"))
				{
					FieldInfo oField = GetType().GetField((string)xSetting.Attribute("Name"));
					if (!IsStored(oField)) continue;
					string sValue = (string)xSetting.Attribute("Value");
					Type tField = oField.FieldType;
					object oValue = (tField == typeof(string[])) ? SplitList(sValue)
						: (tField == typeof(HostList)) ? new HostList(sValue)
						: tField.IsEnum ? Enum.Parse(tField, sValue)
						: Convert.ChangeType(sValue, tField, CultureInfo.InvariantCulture);
					oField.SetValue(this, oValue);
				}
			}
			catch (Exception eX)
			{
				FiddlerApplication.ReportException(eX, "Load filterset", "The filter set could not be read.");
			}
		}
	}
}
