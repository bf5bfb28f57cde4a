/*
 * Ties every control on the filter page to the shared settings object SimpleFilter.oFilters. Each
 * change handler copies one control's state into a field of oFilters and sets _bFilterListIsDirty.
 * A checkbox often also enables its companion text box or spinner through a chained assignment.
 * actUpdateUIFromFilters works in the opposite direction, pushing every setting back into the
 * controls. Those assignments raise the same handlers whenever a value actually changes, so the
 * dirty flag is cleared only at the very end. Loading and saving go through files, then re-sync
 * the UI and add "Reload" menu items, while host-list edits are held back until the box loses
 * focus.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Fiddler;

namespace SimpleFilter
{
	/// <summary>
	/// A UI for editing a FiltersObject
	/// </summary>
	public partial class FiltersEditor : UserControl
	{
		public FiltersEditor()
		{
			// The controls must exist before cue text can be attached to them, so
			// InitializeComponent has to run first.
			InitializeComponent();
			// The cue text shows only while the box is empty and is not part of Text, so it never
			// reaches the URL lists.
			Utilities.SetCueText(this.txtURLContains, "Partial URLs, split by spaces. (Accepts REGEX: or EXACT: )");
			Utilities.SetCueText(this.txtURLNotContains, "Partial URLs, split by spaces. (Accepts REGEX: or EXACT: )");
		}


		private void miRunFiltersNow_Click(object sender, EventArgs e)
		{
			// Passes every session the main Fiddler list currently holds to
			// SimpleFilter.RunFiltersNow.
			SimpleFilter.RunFiltersNow(FiddlerApplication.UI.GetAllSessions());
		}

		#region Filters

		/// <summary>
		/// The "Only show processes" filter has been toggled.
		/// </summary>
		private void cbProcessFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			// The PID filter turns on only when the box is checked and a process is also chosen.
			// Checking it while SelectedIndex is still -1 leaves bShowOnlyPID false until
			// cbxProcessID_SelectionChangeCommitted recomputes it.
			SimpleFilter.oFilters.bShowOnlyPID = this.cbProcessFilter.Checked && (this.cbxProcessID.SelectedIndex >= 0);
			this.cbxProcessID.Enabled = this.cbProcessFilter.Checked;
			// Like every handler below, this marks the settings as changed so that whatever reads
			// the flag knows to re-evaluate.
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "Hide service host traffic" filter has been toggled.
		/// </summary>
		private void cbHideSvcHostTraffic_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHideSvcHost = this.cbHideSvcHostTraffic.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "HideNonIE" filter has been toggled
		/// </summary>
		private void cbHideNonIE_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bHideNonIE = this.cbHideNonIE.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "Only BreakPost" filter has been toggled
		/// </summary>
		private void cbBreakPost_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bBreakPost = cbBreakPost.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbBreakXHR_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bBreakXHR = cbBreakXHR.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbBreakQueryString_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bBreakQueryString = cbBreakQueryString.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "HideRedirects" filter has been toggled
		/// </summary>
		private void cbHideRedirects_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHideRedirects = cbHideRedirects.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "Hide success" filter has been toggled
		/// </summary>
		private void cbHideSuccess_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHideSuccess = cbHideSuccess.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbHideNon2xx_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHideNon2xx = cbHideNon2xx.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbHide304_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHide304 = cbHide304.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbHide401_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHide401 = cbHide401.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "BlockScript" filter has been toggled
		/// </summary>
		private void cbBlockScript_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bBlockScript = this.cbBlockScript.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "BlockImages" filter has been toggled
		/// </summary>
		private void cbBlockImages_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bBlockImages = this.cbBlockImages.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "BlockSWF" filter has been toggled
		/// </summary>
		private void cbBlockFlash_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bBlockFlash = this.cbBlockFlash.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "BlockCSS" filter has been toggled
		/// </summary>
		private void cbBlockCSS_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bBlockCSS = this.cbBlockCSS.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		/// <summary>
		/// Hide if smaller than... value has changed
		/// </summary>
		private void cbHideSmallerThan_CheckedChanged(object sender, System.EventArgs e)
		{
			// The assignment chains right to left, so the spinner's Enabled state and bUseMinSize
			// both end up equal to the checkbox.
			SimpleFilter.oFilters.bUseMinSize = this.txtMinSize.Enabled = this.cbHideSmallerThan.Checked;
			// The spinner is in thousands of bytes, so a value of 5 stores 5000. It is recomputed
			// on toggle so the limit is current even if the spinner was never touched. The spinner
			// range 1..999999 keeps the product below int overflow.
			SimpleFilter.oFilters.iMinSize = ((int) this.txtMinSize.Value) * 1000;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// Minimum size field updated
		/// </summary>
		private void txtMinSize_ValueChanged(object sender, System.EventArgs e)
		{
			// Recomputed on every spinner change, even while the checkbox is off, so bUseMinSize
			// alone decides whether the limit applies.
			SimpleFilter.oFilters.iMinSize = ((int)this.txtMinSize.Value) * 1000;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		/// <summary>
		/// Hide if larger than... value has changed
		/// </summary>
		private void cbHideLargerThan_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirrors the minimum-size handler; the default spinner value of 200 gives iMaxSize =
			// 200000.
			SimpleFilter.oFilters.bUseMaxSize = this.txtMaxSize.Enabled = this.cbHideLargerThan.Checked;
			SimpleFilter.oFilters.iMaxSize = ((int)this.txtMaxSize.Value) * 1000;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// Maximum Size field updated
		/// </summary>
		private void txtMaxSize_ValueChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.iMaxSize = ((int)this.txtMaxSize.Value) * 1000;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		private void cbBreakContentType_CheckedChanged(object sender, EventArgs e)
		{
			// The text box stays enabled only while breaking on content type; its text is stored
			// separately, by txtBreakContentType_TextChanged.
			SimpleFilter.oFilters.bBreakContentType = this.txtBreakContentType.Enabled = this.cbBreakContentType.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtBreakContentType_TextChanged(object sender, EventArgs e)
		{
			// The text is trimmed before storing, so surrounding spaces never become part of the
			// content type.
			SimpleFilter.oFilters.sBreakContentType = this.txtBreakContentType.Text.Trim();
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		/// <summary>
		/// The "Flag response headers" filter has been toggled
		/// </summary>
		private void cbFlagResponseHeader_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bFlagResponseHeader = this.txtFlagResponseHeader.Enabled = this.cbFlagResponseHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "Flag request headers" filter has been toggled
		/// </summary>
		private void cbFlagRequestHeader_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bFlagRequestHeader = this.txtFlagRequestHeader.Enabled = this.cbFlagRequestHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		/// <summary>
		/// Actions\Delete Headers directive enabled or disabled
		/// </summary>
		private void cbDeleteRequestHeader_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bDeleteRequestHeader = this.txtDeleteRequestHeader.Enabled = this.cbDeleteRequestHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbDeleteResponseHeader_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bDeleteResponseHeader = this.txtDeleteResponseHeader.Enabled = this.cbDeleteResponseHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		private void txtFlagRequestHeader_TextChanged(object sender, EventArgs e)
		{
			// The raw text is handed over on each keystroke; AssignFlagRequestHeadersList does the
			// splitting.
			SimpleFilter.oFilters.AssignFlagRequestHeadersList(this.txtFlagRequestHeader.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtFlagResponseHeader_TextChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.AssignFlagResponseHeadersList(this.txtFlagResponseHeader.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}
		
		private void txtDeleteRequestHeader_TextChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.AssignDeleteRequestHeadersList(this.txtDeleteRequestHeader.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtDeleteResponseHeader_TextChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.AssignDeleteResponseHeadersList(this.txtDeleteResponseHeader.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// Actions\Set Headers directive enabled or disabled
		/// </summary>
		private void cbSetRequestHeader_CheckedChanged(object sender, EventArgs e)
		{
			// Right-to-left chain: the checkbox sets bSetRequestHeader, and both the name and
			// value boxes follow it.
			this.txtSetRequestHeader.Enabled = this.txtSetRequestHeaderValue.Enabled = SimpleFilter.oFilters.bSetRequestHeader = cbSetRequestHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbSetResponseHeader_CheckedChanged(object sender, EventArgs e)
		{
			this.txtSetResponseHeader.Enabled = this.txtSetResponseHeaderValue.Enabled = SimpleFilter.oFilters.bSetResponseHeader = cbSetResponseHeader.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// Request URL Filter
		/// </summary>
		private void cbRequestURLFilter_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bShowOnlyIfURLContains = cbURLContains.Checked;
			this.txtURLContains.Enabled = cbURLContains.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtRequestURLFilter_TextChanged(object sender, EventArgs e)
		{
			// Passes the whole text on each edit; the cue text says entries are space-separated
			// and may use REGEX: or EXACT: prefixes.
			SimpleFilter.oFilters.AssignURLShowOnlyList(this.txtURLContains.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		/// <summary>
		/// Hide URL Filter
		/// </summary>
		private void cbRequestURLHide_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHideIfURLContains = cbURLNotContains.Checked;
			this.txtURLNotContains.Enabled = cbURLNotContains.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtRequestURLFilterHide_TextChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.AssignURLHideList(this.txtURLNotContains.Text);
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		
		private void txtSetRequestHeader_TextChanged(object sender, EventArgs e)
		{
			// Assigning Text inside its own TextChanged raises the event again when trimming
			// altered it. The second pass sees trimmed text and makes no change, which ends the
			// recursion.
			txtSetRequestHeader.Text = txtSetRequestHeader.Text.Trim();
			// Lets a whole "Name: value" line be typed or pasted. For example, "X-Test: 1" splits
			// into the name "X-Test" and the value "1", and the cursor moves to the value box.
			// With nothing after the colon, the value box is left as it was.
			if (txtSetRequestHeader.Text.Contains(":"))
			{
				string sTypedIntoRequestHeaderField = txtSetRequestHeader.Text;
				string sRequestHeaderName = Utilities.TrimAfter(sTypedIntoRequestHeaderField, ':').Trim();
				string sAfter = Utilities.TrimBefore(sTypedIntoRequestHeaderField, ':').Trim();
				if (sAfter.Length > 0) txtSetRequestHeaderValue.Text = sAfter;
				// The new name has no colon, so the nested TextChanged skips this branch and
				// stores the name. The outer call then stores the same text again.
				txtSetRequestHeader.Text = sRequestHeaderName;
				txtSetRequestHeaderValue.Focus();
			}

			SimpleFilter.oFilters.sSetRequestHeader = txtSetRequestHeader.Text;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtSetRequestHeaderValue_TextChanged(object sender, EventArgs e)
		{
			// Only leading whitespace is removed, so spaces typed inside or at the end of the
			// value survive.
			txtSetRequestHeaderValue.Text = txtSetRequestHeaderValue.Text.TrimStart();
			SimpleFilter.oFilters.sSetRequestHeaderValue = txtSetRequestHeaderValue.Text;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtSetResponseHeader_TextChanged(object sender, EventArgs e)
		{
			// Same name/value split as the request-header handler, here for the response-header
			// pair.
			txtSetResponseHeader.Text = txtSetResponseHeader.Text.Trim();
			if (txtSetResponseHeader.Text.Contains(":"))
			{
				string sTypedIntoResponseHeaderField = txtSetResponseHeader.Text;
				string sResponseHeaderName = Utilities.TrimAfter(sTypedIntoResponseHeaderField, ':').Trim();
				string sAfter = Utilities.TrimBefore(sTypedIntoResponseHeaderField, ':').Trim();
				if (sAfter.Length > 0) txtSetResponseHeaderValue.Text = sAfter;
				txtSetResponseHeader.Text = sResponseHeaderName;
				txtSetResponseHeaderValue.Focus();
			}

			SimpleFilter.oFilters.sSetResponseHeader = txtSetResponseHeader.Text;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void txtSetResponseHeaderValue_TextChanged(object sender, EventArgs e)
		{
			// Only leading whitespace is dropped, keeping inner and trailing spaces of the value.
			txtSetResponseHeaderValue.Text = txtSetResponseHeaderValue.Text.TrimStart();
			SimpleFilter.oFilters.sSetResponseHeaderValue = txtSetResponseHeaderValue.Text;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The HeatMap filter has been toggled
		/// </summary>
		private void cbHeatmap_CheckedChanged(object sender, EventArgs e)
		{
			SimpleFilter.oFilters.bHeatMap = cbHeatmap.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbFlagSetCookie_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bFlagSetCookie = this.cbFlagSetCookie.Checked;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		private void RecalcHostList()
		{
			// Builds a fresh HostList from the full text box contents. It runs only on a
			// host-action change or when an edited box is committed, not on each keystroke.
			SimpleFilter.oFilters.hlHosts = new HostList(this.txtHostList.Text);
		}


		private void cbxHostAction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is the "no host filter" item, so the list is editable only for items 1 to 3.
			this.txtHostList.Enabled = ((this.cbxHostAction.SelectedIndex) > 0);
			// The cast relies on the drop-down item order matching the FilterActions values.
			SimpleFilter.oFilters.iFilterActions = (FilterActions)this.cbxHostAction.SelectedIndex;
			RecalcHostList();

			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		private void cbxShowOnlyZone_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The raw index is stored: 0 means no zone filter, 1 intranet hosts only and 2
			// internet hosts only, following the item order.
			SimpleFilter.oFilters.iShowOnlyZone = this.cbxShowOnlyZone.SelectedIndex;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}


		private void cbxResponseType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The raw index into the eight content-type items is stored, so reordering the items
			// changes what saved values mean.
			SimpleFilter.oFilters.iResponseType = this.cbxResponseType.SelectedIndex;
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		/// <summary>
		/// The "filter is enabled" checkbox has been toggled
		/// </summary>
		private void cbEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			SimpleFilter.oFilters.bEnabled = this.cbEnable.Checked;
			// The tab's icon reflects whether filtering is on.
			SimpleFilter.myTabPage.ImageKey = cbEnable.Checked ? "checked" : "unchecked";
			
			// Each group box copies the one before it, so all seven end up equal to bEnabled.
			this.gbHosts.Enabled = SimpleFilter.oFilters.bEnabled;
			this.gbBreakpoints.Enabled = this.gbHosts.Enabled;
			this.gbProcess.Enabled = this.gbBreakpoints.Enabled;
			this.gbResponseHeaders.Enabled = this.gbProcess.Enabled;
			this.gbRequestHeaders.Enabled = this.gbResponseHeaders.Enabled;
			this.gbResponseCode.Enabled = this.gbRequestHeaders.Enabled;
			this.gbResponseSize.Enabled = this.gbResponseCode.Enabled;

			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		#endregion

		/// <summary>
		/// Syncs the UI state to the global filter settings
		/// </summary>
		internal void actUpdateUIFromFilters()
		{
			// A null host list shows as an empty box.
			this.txtHostList.Text = (SimpleFilter.oFilters.hlHosts == null) 
				? String.Empty 
				: SimpleFilter.oFilters.hlHosts.ToString();

			// Assigning Text above raised txtHostList_TextChanged, which turned on the yellow
			// highlight and the unsaved label; these two lines undo that.
			this.txtHostList.BackColor = Color.FromKnownColor(KnownColor.Window);
			this.lblUnsaved.Visible = false;

			// SelectedIndex throws for values outside -1..Count-1, so an out-of-range stored value
			// leaves the previous selection in place.
			try { this.cbxHostAction.SelectedIndex = (int)SimpleFilter.oFilters.iFilterActions; }
			catch (Exception) { }

			try { this.cbxShowOnlyZone.SelectedIndex = SimpleFilter.oFilters.iShowOnlyZone; }
			catch (Exception) { }

			
			this.cbBreakPost.Checked = SimpleFilter.oFilters.bBreakPost;
			this.cbBreakXHR.Checked = SimpleFilter.oFilters.bBreakXHR;
			this.cbBreakQueryString.Checked = SimpleFilter.oFilters.bBreakQueryString;
			this.cbBreakContentType.Checked = SimpleFilter.oFilters.bBreakContentType;
			this.txtBreakContentType.Text = SimpleFilter.oFilters.sBreakContentType;

			this.cbHideSuccess.Checked = SimpleFilter.oFilters.bHideSuccess;
			this.cbHideNon2xx.Checked = SimpleFilter.oFilters.bHideNon2xx;
			this.cbHideRedirects.Checked = SimpleFilter.oFilters.bHideRedirects;
			this.cbHide304.Checked = SimpleFilter.oFilters.bHide304;
			this.cbHide401.Checked = SimpleFilter.oFilters.bHide401;

			// Bytes are converted back to thousands, with a floor of 1 to match the spinner
			// minimum. Setting Value raises txtMinSize_ValueChanged, which writes the value back
			// in whole thousands. For example, iMinSize 1500 shows as 1 and is stored again as
			// 1000. Values above 999999 throw and are ignored.
			try { this.txtMinSize.Value = Math.Max(1, (SimpleFilter.oFilters.iMinSize / 1000));}
			catch(Exception){}
			// The checkbox is set after the spinner, so if its handler runs it reads the restored
			// size.
			this.cbHideSmallerThan.Checked = SimpleFilter.oFilters.bUseMinSize;
			try { this.txtMaxSize.Value = Math.Max(1, (SimpleFilter.oFilters.iMaxSize / 1000));}
			catch(Exception){}
			this.cbHideLargerThan.Checked = SimpleFilter.oFilters.bUseMaxSize;
			// An index outside the eight items throws and is ignored, keeping the current
			// selection.
			try { this.cbxResponseType.SelectedIndex = SimpleFilter.oFilters.iResponseType;}
			catch(Exception){}

			this.cbBlockScript.Checked = SimpleFilter.oFilters.bBlockScript;
			this.cbHeatmap.Checked = SimpleFilter.oFilters.bHeatMap;
			this.cbBlockImages.Checked = SimpleFilter.oFilters.bBlockImages;
			this.cbBlockFlash.Checked = SimpleFilter.oFilters.bBlockFlash;
			this.cbBlockCSS.Checked = SimpleFilter.oFilters.bBlockCSS;


			this.cbHideNonIE.Checked = SimpleFilter.oFilters.bHideNonIE;
			this.cbHideSvcHostTraffic.Checked = SimpleFilter.oFilters.bHideSvcHost;

			this.cbURLContains.Checked = SimpleFilter.oFilters.bShowOnlyIfURLContains;
			this.txtURLContains.Text = SimpleFilter.oFilters.GetURLShowOnlyList();
			
			this.cbURLNotContains.Checked = SimpleFilter.oFilters.bHideIfURLContains;
			this.txtURLNotContains.Text = SimpleFilter.oFilters.GetURLHideList();

			this.cbFlagRequestHeader.Checked = SimpleFilter.oFilters.bFlagRequestHeader;
			this.txtFlagRequestHeader.Text = SimpleFilter.oFilters.GetFlagRequestHeadersList();

			this.cbDeleteRequestHeader.Checked = SimpleFilter.oFilters.bDeleteRequestHeader;
			this.txtDeleteRequestHeader.Text = SimpleFilter.oFilters.GetDeleteRequestHeadersList();

			this.cbSetRequestHeader.Checked = SimpleFilter.oFilters.bSetRequestHeader;
			this.txtSetRequestHeader.Text = SimpleFilter.oFilters.sSetRequestHeader;
			this.txtSetRequestHeaderValue.Text = SimpleFilter.oFilters.sSetRequestHeaderValue;

			
			this.cbFlagSetCookie.Checked = SimpleFilter.oFilters.bFlagSetCookie;

			this.cbFlagResponseHeader.Checked = SimpleFilter.oFilters.bFlagResponseHeader;
			this.txtFlagResponseHeader.Text = SimpleFilter.oFilters.GetFlagResponseHeadersList();

			this.cbDeleteResponseHeader.Checked = SimpleFilter.oFilters.bDeleteResponseHeader;
			this.txtDeleteResponseHeader.Text = SimpleFilter.oFilters.GetDeleteResponseHeadersList();

			this.cbSetResponseHeader.Checked = SimpleFilter.oFilters.bSetResponseHeader;
			this.txtSetResponseHeader.Text = SimpleFilter.oFilters.sSetResponseHeader;
			this.txtSetResponseHeaderValue.Text = SimpleFilter.oFilters.sSetResponseHeaderValue;

			// Restored last; if the value differs, its handler enables or disables all group boxes
			// together.
			this.cbEnable.Checked = SimpleFilter.oFilters.bEnabled;



			// The handlers raised during the sync above set the flag, so it is cleared only after
			// every control is written.
			SimpleFilter.oFilters._bFilterListIsDirty = false;
		}

		/// <summary>
		/// The first drop-down entry, which the selection handler maps to PID 0.
		/// </summary>
		private const string S_MAGIC_UNKNOWN_PROCESS = "(Unknown / Remote Processes)";

		#region Dropdown Boxes

		
		/// <summary>
		/// Populate PIDList whenever dropDown appears
		/// </summary>
		private void cbxProcessID_DropDown(object sender, EventArgs e)
		{
			// The list is rebuilt each time it opens, so it shows only the processes running at
			// that moment. Because Sorted is on, this entry is ordered alphabetically with the
			// rest.
			this.cbxProcessID.Items.Clear();
			this.cbxProcessID.Items.Add(S_MAGIC_UNKNOWN_PROCESS);
			try
			{
				foreach (Process p in Process.GetProcesses())
				{
					try
					{
						// Entries read "name:id - title", and the " - title" part is left out when
						// the window title is empty. For example, "notepad:1234 - Untitled". The
						// inner catch skips any process whose properties cannot be read.
						this.cbxProcessID.Items.Add(String.Format("{0}:{1}{2}{3}", p.ProcessName, p.Id,
							(p.MainWindowTitle == String.Empty) ? String.Empty : " - ",
							p.MainWindowTitle));
					}
					catch { }
				}
			}
			catch { }
		}


		/// <summary>
		/// A process has been selected, update our process filter
		/// </summary>
		private void cbxProcessID_SelectionChangeCommitted(object sender, EventArgs e)
		{
			int iValue = 0;
			// Recomputed here because checking the box before choosing a process left bShowOnlyPID
			// false.
			SimpleFilter.oFilters.bShowOnlyPID = this.cbProcessFilter.Checked && (this.cbxProcessID.SelectedIndex >= 0);
			if (this.cbxProcessID.SelectedItem == null) return;

			// Otherwise the PID is the text after the first ':' up to the next space.
			// "notepad:1234 - Untitled" gives "1234 - Untitled", then "1234". If parsing fails,
			// iShowOnlyPID keeps its old value.
			if (Object.Equals(this.cbxProcessID.SelectedItem, S_MAGIC_UNKNOWN_PROCESS))
			{
				SimpleFilter.oFilters.iShowOnlyPID = 0;
			}
			else if (Int32.TryParse(Utilities.TrimAfter(Utilities.TrimBefore(this.cbxProcessID.SelectedItem.ToString(), ':'), ' '), out iValue))
			{
				SimpleFilter.oFilters.iShowOnlyPID = iValue;
			}
			SimpleFilter.oFilters._bFilterListIsDirty = true;
		}

		#endregion

		/// <summary>
		/// Link to the applicable portion of the Filters help file.
		/// </summary>
		private void tsmiHelp_Click(object sender, EventArgs e)
		{
			// The help address is the configured "REDIR" base URL followed by "FiltersHelp".
			Utilities.LaunchHyperlink(Fiddler.CONFIG.GetUrl("REDIR") + "FiltersHelp");
		}


		/// <summary>
		/// Open a menu to allow choosing various options
		/// </summary>
		private void btnActions_Click(object sender, EventArgs e)
		{
			// The MouseDown handler has usually opened the menu already, so Click shows it only
			// when it is not visible, such as when the button is pressed from the keyboard.
			if (!(this.mnuActions.Visible))
				this.mnuActions.Show(this.btnActions, new Point(0, this.btnActions.Height));
		}

		/// <summary>
		/// Open a menu to allow choosing various options
		/// </summary>
		private void btnActions_MouseDown(object sender, MouseEventArgs e)
		{
			// The point is relative to the button, so the menu drops down from the button's
			// bottom-left corner.
			this.mnuActions.Show(this.btnActions, new Point(0, this.btnActions.Height));
		}


		private void tsmiLoad_Click(object sender, EventArgs e)
		{
			// A null file name ends the handler with nothing loaded.
			String sFilename = Utilities.ObtainOpenFilename("加载设置筛选器", "Fiddler过滤器|*.ffx", Fiddler.CONFIG.GetPath("过滤器"));
			if (sFilename == null) return;
			SimpleFilter.oFilters.LoadFromFile(sFilename);
			// The settings are re-synced to the controls, and since that clears the dirty flag,
			// the next line sets it again so the loaded filters count as changed.
			actUpdateUIFromFilters();
			SimpleFilter.oFilters._bFilterListIsDirty = true;
			// slMRU holds one Reload entry per exact path string; a path differing only in letter
			// case adds a second entry.
			if (!slMRU.Contains(sFilename))
			{
				slMRU.Add(sFilename);
				ToolStripMenuItem tsmi = new ToolStripMenuItem(String.Format("Reload '{0}'", Path.GetFileName(sFilename)));
				tsmi.Tag = sFilename;
				// The handler reads the path from the Tag of the item that was clicked, then
				// reloads and re-syncs the same way the Load command does.
				tsmi.Click += (ss, ee) => { string sTag = (ss as ToolStripMenuItem).Tag as String;
					SimpleFilter.oFilters.LoadFromFile(sTag); actUpdateUIFromFilters(); SimpleFilter.oFilters._bFilterListIsDirty = true; };
				// Count-2 places the item just above the second separator and Help. With the
				// original six items that is index 4, right after Save, and each later entry lands
				// in the same spot.
				this.mnuActions.Items.Insert(this.mnuActions.Items.Count - 2, tsmi);
			}
			
		}

		private void tsmiSave_Click(object sender, EventArgs e)
		{
			String sFilename = Utilities.ObtainSaveFilename("保存设置筛选器", "Fiddler过滤器|*.ffx", Fiddler.CONFIG.GetPath("过滤器"));
			if (sFilename == null) return;
			// After saving, the UI is re-synced and flagged dirty just as after a load. The saved
			// file also gets a Reload entry if it has none yet.
			SimpleFilter.oFilters.SaveToFile(sFilename);
			actUpdateUIFromFilters();
			SimpleFilter.oFilters._bFilterListIsDirty = true;
			if (!slMRU.Contains(sFilename))
			{
				slMRU.Add(sFilename);
				ToolStripMenuItem tsmi = new ToolStripMenuItem(String.Format("Reload '{0}'", Path.GetFileName(sFilename)));
				tsmi.Tag = sFilename;
				tsmi.Click += (ss, ee) => {
					string sTag = (ss as ToolStripMenuItem).Tag as String;
					SimpleFilter.oFilters.LoadFromFile(sTag); actUpdateUIFromFilters(); SimpleFilter.oFilters._bFilterListIsDirty = true;
				};
				this.mnuActions.Items.Insert(this.mnuActions.Items.Count - 2, tsmi);
			}
		}

		#region Host list

		// Determines if the TextBox is dirty, so we don't have to apply filters when the
		// user LEAVES the field without making a change
		bool _bHostTextBoxDirty; 

		private void txtHostList_Leave(object sender, EventArgs e)
		{
			// Leaving the box without editing it skips the rebuild entirely.
			if (!_bHostTextBoxDirty) return;
			this.lblUnsaved.Visible = false;
			this.txtHostList.BackColor = Color.FromKnownColor(KnownColor.Window);
			// Only here, or through a host-action change, does the edited text become the active
			// host list.
			RecalcHostList();
			_bHostTextBoxDirty = false;
			SimpleFilter.oFilters._bFilterListIsDirty = true; 
		}

		private void txtHostList_TextChanged(object sender, EventArgs e)
		{
			// Keystrokes only mark the box as pending with a yellow background and the label; the
			// filter itself is not touched yet.
			this.lblUnsaved.Visible = true;
			this.txtHostList.BackColor = Color.LightGoldenrodYellow;
			_bHostTextBoxDirty = true;
		}

		private void lblUnsaved_Click(object sender, EventArgs e)
		{
			// Clicking the "not yet saved" label commits the host list exactly as leaving the box
			// does.
			txtHostList_Leave(sender,e);
		}

		#endregion

	}

}
