using System;
using System.Drawing;
using System.Windows.Forms;
using Fiddler;

namespace SimpleFilter
{
	public partial class FiltersEditor : UserControl
	{
		private System.ComponentModel.IContainer components;

		private Button btnActions;

		private CheckBox cbBlockCSS;

		private CheckBox cbBlockFlash;

		private CheckBox cbBlockImages;

		private CheckBox cbBlockScript;

		private CheckBox cbBreakContentType;

		private CheckBox cbBreakPost;

		private CheckBox cbBreakQueryString;

		private CheckBox cbBreakXHR;

		private CheckBox cbDeleteRequestHeader;

		private CheckBox cbDeleteResponseHeader;

		private CheckBox cbEnable;

		private CheckBox cbFlagRequestHeader;

		private CheckBox cbFlagResponseHeader;

		private CheckBox cbFlagSetCookie;

		private CheckBox cbHeatmap;

		private CheckBox cbHide304;

		private CheckBox cbHide401;

		private CheckBox cbHideLargerThan;

		private CheckBox cbHideNon2xx;

		private CheckBox cbHideNonIE;

		private CheckBox cbHideRedirects;

		private CheckBox cbHideSmallerThan;

		private CheckBox cbHideSuccess;

		private CheckBox cbHideSvcHostTraffic;

		private CheckBox cbProcessFilter;

		private CheckBox cbSetRequestHeader;

		private CheckBox cbSetResponseHeader;

		private CheckBox cbURLContains;

		private CheckBox cbURLNotContains;

		private ComboBox cbxHostAction;

		private ComboBox cbxProcessID;

		private ComboBox cbxResponseType;

		private ComboBox cbxShowOnlyZone;

		private ContextMenuStrip mnuActions;

		private GroupBox gbBreakpoints;

		private GroupBox gbHosts;

		private GroupBox gbProcess;

		private GroupBox gbRequestHeaders;

		private GroupBox gbResponseCode;

		private GroupBox gbResponseHeaders;

		private GroupBox gbResponseSize;

		private Label label1;

		private Label label2;

		private Label lblIntro;

		private Label lblUnsaved;

		private NumericUpDown txtMaxSize;

		private NumericUpDown txtMinSize;

		private TextBox txtBreakContentType;

		private TextBox txtDeleteRequestHeader;

		private TextBox txtDeleteResponseHeader;

		private TextBox txtFlagRequestHeader;

		private TextBox txtFlagResponseHeader;

		private TextBox txtHostList;

		private TextBox txtSetRequestHeader;

		private TextBox txtSetRequestHeaderValue;

		private TextBox txtSetResponseHeader;

		private TextBox txtSetResponseHeaderValue;

		private TextBox txtURLContains;

		private TextBox txtURLNotContains;

		private ToolStripMenuItem miRunFiltersNow;

		private ToolStripMenuItem tsmiHelp;

		private ToolStripMenuItem tsmiLoad;

		private ToolStripMenuItem tsmiSave;

		private ToolStripSeparator tsmiSplit1;

		private ToolStripSeparator tsmiSplit2;

		private readonly System.Collections.Generic.List<string> slMRU = new System.Collections.Generic.List<string>();

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersEditor));
			gbResponseSize = new GroupBox();
			cbHeatmap = new CheckBox();
			txtMaxSize = new NumericUpDown();
			txtMinSize = new NumericUpDown();
			cbBlockFlash = new CheckBox();
			cbBlockCSS = new CheckBox();
			cbBlockImages = new CheckBox();
			cbBlockScript = new CheckBox();
			cbxResponseType = new ComboBox();
			label1 = new Label();
			label2 = new Label();
			cbHideLargerThan = new CheckBox();
			cbHideSmallerThan = new CheckBox();
			gbResponseCode = new GroupBox();
			cbHideNon2xx = new CheckBox();
			cbHideSuccess = new CheckBox();
			cbHide401 = new CheckBox();
			cbHideRedirects = new CheckBox();
			cbHide304 = new CheckBox();
			gbBreakpoints = new GroupBox();
			cbBreakXHR = new CheckBox();
			txtBreakContentType = new TextBox();
			cbBreakContentType = new CheckBox();
			cbBreakQueryString = new CheckBox();
			cbBreakPost = new CheckBox();
			gbRequestHeaders = new GroupBox();
			txtURLNotContains = new TextBox();
			cbURLNotContains = new CheckBox();
			txtURLContains = new TextBox();
			cbURLContains = new CheckBox();
			txtSetRequestHeaderValue = new TextBox();
			txtSetRequestHeader = new TextBox();
			cbSetRequestHeader = new CheckBox();
			txtDeleteRequestHeader = new TextBox();
			cbDeleteRequestHeader = new CheckBox();
			txtFlagRequestHeader = new TextBox();
			cbFlagRequestHeader = new CheckBox();
			gbHosts = new GroupBox();
			lblUnsaved = new Label();
			cbxShowOnlyZone = new ComboBox();
			cbxHostAction = new ComboBox();
			txtHostList = new TextBox();
			gbResponseHeaders = new GroupBox();
			cbFlagSetCookie = new CheckBox();
			txtSetResponseHeaderValue = new TextBox();
			txtSetResponseHeader = new TextBox();
			cbSetResponseHeader = new CheckBox();
			txtDeleteResponseHeader = new TextBox();
			cbDeleteResponseHeader = new CheckBox();
			txtFlagResponseHeader = new TextBox();
			cbFlagResponseHeader = new CheckBox();
			lblIntro = new Label();
			cbEnable = new CheckBox();
			gbProcess = new GroupBox();
			cbxProcessID = new ComboBox();
			cbHideNonIE = new CheckBox();
			cbHideSvcHostTraffic = new CheckBox();
			cbProcessFilter = new CheckBox();
			btnActions = new Button();
			mnuActions = new ContextMenuStrip(components);
			miRunFiltersNow = new ToolStripMenuItem();
			tsmiSplit1 = new ToolStripSeparator();
			tsmiLoad = new ToolStripMenuItem();
			tsmiSave = new ToolStripMenuItem();
			tsmiSplit2 = new ToolStripSeparator();
			tsmiHelp = new ToolStripMenuItem();
			gbResponseSize.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)txtMaxSize).BeginInit();
			((System.ComponentModel.ISupportInitialize)txtMinSize).BeginInit();
			gbResponseCode.SuspendLayout();
			gbBreakpoints.SuspendLayout();
			gbRequestHeaders.SuspendLayout();
			gbHosts.SuspendLayout();
			gbResponseHeaders.SuspendLayout();
			gbProcess.SuspendLayout();
			mnuActions.SuspendLayout();
			SuspendLayout();
			// 
			// gbResponseSize
			// 
			gbResponseSize.Controls.Add(cbHeatmap);
			gbResponseSize.Controls.Add(txtMaxSize);
			gbResponseSize.Controls.Add(txtMinSize);
			gbResponseSize.Controls.Add(cbBlockFlash);
			gbResponseSize.Controls.Add(cbBlockCSS);
			gbResponseSize.Controls.Add(cbBlockImages);
			gbResponseSize.Controls.Add(cbBlockScript);
			gbResponseSize.Controls.Add(cbxResponseType);
			gbResponseSize.Controls.Add(label1);
			gbResponseSize.Controls.Add(label2);
			gbResponseSize.Controls.Add(cbHideLargerThan);
			gbResponseSize.Controls.Add(cbHideSmallerThan);
			gbResponseSize.Enabled = false;
			gbResponseSize.Location = new System.Drawing.Point(15, 547);
			gbResponseSize.Name = "gbResponseSize";
			gbResponseSize.Size = new System.Drawing.Size(493, 99);
			gbResponseSize.TabIndex = 10;
			gbResponseSize.TabStop = false;
			gbResponseSize.Text = "响应类型和大小";
			// 
			// cbHeatmap
			// 
			cbHeatmap.AutoSize = true;
			cbHeatmap.Location = new System.Drawing.Point(263, 16);
			cbHeatmap.Name = "cbHeatmap";
			cbHeatmap.Size = new System.Drawing.Size(94, 17);
			cbHeatmap.TabIndex = 7;
			cbHeatmap.Text = "时间热图";
			cbHeatmap.UseVisualStyleBackColor = true;
			cbHeatmap.CheckedChanged += new EventHandler(cbHeatmap_CheckedChanged);
			// 
			// txtMaxSize
			// 
			txtMaxSize.Enabled = false;
			txtMaxSize.Location = new System.Drawing.Point(135, 67);
			txtMaxSize.Maximum = new decimal(new int[] {
			999999,
			0,
			0,
			0});
			txtMaxSize.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			txtMaxSize.Name = "txtMaxSize";
			txtMaxSize.Size = new System.Drawing.Size(70, 21);
			txtMaxSize.TabIndex = 5;
			txtMaxSize.TextAlign = HorizontalAlignment.Center;
			txtMaxSize.Value = new decimal(new int[] {
			200,
			0,
			0,
			0});
			txtMaxSize.ValueChanged += new EventHandler(txtMaxSize_ValueChanged);
			// 
			// txtMinSize
			// 
			txtMinSize.Enabled = false;
			txtMinSize.Location = new System.Drawing.Point(135, 46);
			txtMinSize.Maximum = new decimal(new int[] {
			999999,
			0,
			0,
			0});
			txtMinSize.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			txtMinSize.Name = "txtMinSize";
			txtMinSize.Size = new System.Drawing.Size(70, 21);
			txtMinSize.TabIndex = 2;
			txtMinSize.TextAlign = HorizontalAlignment.Center;
			txtMinSize.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			txtMinSize.ValueChanged += new EventHandler(txtMinSize_ValueChanged);
			// 
			// cbBlockFlash
			// 
			cbBlockFlash.AutoSize = true;
			cbBlockFlash.Location = new System.Drawing.Point(364, 56);
			cbBlockFlash.Name = "cbBlockFlash";
			cbBlockFlash.Size = new System.Drawing.Size(97, 17);
			cbBlockFlash.TabIndex = 10;
			cbBlockFlash.Text = "SWF 块文件";
			cbBlockFlash.UseVisualStyleBackColor = true;
			cbBlockFlash.CheckedChanged += new EventHandler(cbBlockFlash_CheckedChanged);
			// 
			// cbBlockCSS
			// 
			cbBlockCSS.AutoSize = true;
			cbBlockCSS.Location = new System.Drawing.Point(364, 76);
			cbBlockCSS.Name = "cbBlockCSS";
			cbBlockCSS.Size = new System.Drawing.Size(94, 17);
			cbBlockCSS.TabIndex = 11;
			cbBlockCSS.Text = "CSS 块文件";
			cbBlockCSS.UseVisualStyleBackColor = true;
			cbBlockCSS.CheckedChanged += new EventHandler(cbBlockCSS_CheckedChanged);
			// 
			// cbBlockImages
			// 
			cbBlockImages.AutoSize = true;
			cbBlockImages.Location = new System.Drawing.Point(364, 36);
			cbBlockImages.Name = "cbBlockImages";
			cbBlockImages.Size = new System.Drawing.Size(103, 17);
			cbBlockImages.TabIndex = 9;
			cbBlockImages.Text = "图像 块文件";
			cbBlockImages.UseVisualStyleBackColor = true;
			cbBlockImages.CheckedChanged += new EventHandler(cbBlockImages_CheckedChanged);
			// 
			// cbBlockScript
			// 
			cbBlockScript.AutoSize = true;
			cbBlockScript.Location = new System.Drawing.Point(364, 16);
			cbBlockScript.Name = "cbBlockScript";
			cbBlockScript.Size = new System.Drawing.Size(101, 17);
			cbBlockScript.TabIndex = 8;
			cbBlockScript.Text = "阻止脚本文件";
			cbBlockScript.UseVisualStyleBackColor = true;
			cbBlockScript.CheckedChanged += new EventHandler(cbBlockScript_CheckedChanged);
			// 
			// cbxResponseType
			// 
			cbxResponseType.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxResponseType.FormattingEnabled = true;
			cbxResponseType.Items.AddRange(new object[] {
			"显示所有内容类型",
			"只显示图像/*",
			"仅显示HTML",
			"仅显示文本/CSS",
			"只显示脚本",
			"仅显示XML",
			"仅显示JSON",
			"隐藏图像/*"});
			cbxResponseType.Location = new System.Drawing.Point(12, 20);
			cbxResponseType.Name = "cbxResponseType";
			cbxResponseType.Size = new System.Drawing.Size(214, 21);
			cbxResponseType.TabIndex = 0;
			cbxResponseType.SelectedIndexChanged += new EventHandler(cbxResponseType_SelectedIndexChanged);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(211, 48);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(19, 13);
			label1.TabIndex = 3;
			label1.Text = "KB";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(211, 69);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(19, 13);
			label2.TabIndex = 6;
			label2.Text = "KB";
			// 
			// cbHideLargerThan
			// 
			cbHideLargerThan.AutoSize = true;
			cbHideLargerThan.Location = new System.Drawing.Point(13, 70);
			cbHideLargerThan.Name = "cbHideLargerThan";
			cbHideLargerThan.Size = new System.Drawing.Size(103, 17);
			cbHideLargerThan.TabIndex = 4;
			cbHideLargerThan.Text = "隐藏大于";
			cbHideLargerThan.UseVisualStyleBackColor = true;
			cbHideLargerThan.CheckedChanged += new EventHandler(cbHideLargerThan_CheckedChanged);
			// 
			// cbHideSmallerThan
			// 
			cbHideSmallerThan.AutoSize = true;
			cbHideSmallerThan.Location = new System.Drawing.Point(13, 47);
			cbHideSmallerThan.Name = "cbHideSmallerThan";
			cbHideSmallerThan.Size = new System.Drawing.Size(108, 17);
			cbHideSmallerThan.TabIndex = 1;
			cbHideSmallerThan.Text = "隐藏小于";
			cbHideSmallerThan.UseVisualStyleBackColor = true;
			cbHideSmallerThan.CheckedChanged += new EventHandler(cbHideSmallerThan_CheckedChanged);
			// 
			// gbResponseCode
			// 
			gbResponseCode.Controls.Add(cbHideNon2xx);
			gbResponseCode.Controls.Add(cbHideSuccess);
			gbResponseCode.Controls.Add(cbHide401);
			gbResponseCode.Controls.Add(cbHideRedirects);
			gbResponseCode.Controls.Add(cbHide304);
			gbResponseCode.Enabled = false;
			gbResponseCode.Location = new System.Drawing.Point(15, 485);
			gbResponseCode.Name = "gbResponseCode";
			gbResponseCode.Size = new System.Drawing.Size(493, 56);
			gbResponseCode.TabIndex = 9;
			gbResponseCode.TabStop = false;
			gbResponseCode.Text = "响应状态代码";
			// 
			// cbHideNon2xx
			// 
			cbHideNon2xx.AutoSize = true;
			cbHideNon2xx.Location = new System.Drawing.Point(131, 16);
			cbHideNon2xx.Name = "cbHideNon2xx";
			cbHideNon2xx.Size = new System.Drawing.Size(90, 17);
			cbHideNon2xx.TabIndex = 1;
			cbHideNon2xx.Text = "Hide non-2xx";
			cbHideNon2xx.UseVisualStyleBackColor = true;
			cbHideNon2xx.CheckedChanged += new EventHandler(cbHideNon2xx_CheckedChanged);
			// 
			// cbHideSuccess
			// 
			cbHideSuccess.AutoSize = true;
			cbHideSuccess.Location = new System.Drawing.Point(12, 16);
			cbHideSuccess.Name = "cbHideSuccess";
			cbHideSuccess.Size = new System.Drawing.Size(116, 17);
			cbHideSuccess.TabIndex = 0;
			cbHideSuccess.Text = "隐藏成功(2xx)";
			cbHideSuccess.UseVisualStyleBackColor = true;
			cbHideSuccess.CheckedChanged += new EventHandler(cbHideSuccess_CheckedChanged);
			// 
			// cbHide401
			// 
			cbHide401.AutoSize = true;
			cbHide401.Location = new System.Drawing.Point(263, 16);
			cbHide401.Name = "cbHide401";
			cbHide401.Size = new System.Drawing.Size(217, 17);
			cbHide401.TabIndex = 3;
			cbHide401.Text = "隐藏身份验证要求 (401,407)";
			cbHide401.UseVisualStyleBackColor = true;
			cbHide401.CheckedChanged += new EventHandler(cbHide401_CheckedChanged);
			// 
			// cbHideRedirects
			// 
			cbHideRedirects.AutoSize = true;
			cbHideRedirects.Location = new System.Drawing.Point(12, 34);
			cbHideRedirects.Name = "cbHideRedirects";
			cbHideRedirects.Size = new System.Drawing.Size(209, 17);
			cbHideRedirects.TabIndex = 2;
			cbHideRedirects.Text = "隐藏重定向(300,301,302,303,307)";
			cbHideRedirects.UseVisualStyleBackColor = true;
			cbHideRedirects.CheckedChanged += new EventHandler(cbHideRedirects_CheckedChanged);
			// 
			// cbHide304
			// 
			cbHide304.AutoSize = true;
			cbHide304.Location = new System.Drawing.Point(263, 34);
			cbHide304.Name = "cbHide304";
			cbHide304.Size = new System.Drawing.Size(139, 17);
			cbHide304.TabIndex = 4;
			cbHide304.Text = "隐藏未修改(304)";
			cbHide304.UseVisualStyleBackColor = true;
			cbHide304.CheckedChanged += new EventHandler(cbHide304_CheckedChanged);
			// 
			// gbBreakpoints
			// 
			gbBreakpoints.Controls.Add(cbBreakXHR);
			gbBreakpoints.Controls.Add(txtBreakContentType);
			gbBreakpoints.Controls.Add(cbBreakContentType);
			gbBreakpoints.Controls.Add(cbBreakQueryString);
			gbBreakpoints.Controls.Add(cbBreakPost);
			gbBreakpoints.Enabled = false;
			gbBreakpoints.Location = new System.Drawing.Point(15, 400);
			gbBreakpoints.Name = "gbBreakpoints";
			gbBreakpoints.Size = new System.Drawing.Size(493, 79);
			gbBreakpoints.TabIndex = 8;
			gbBreakpoints.TabStop = false;
			gbBreakpoints.Text = "断点";
			// 
			// cbBreakXHR
			// 
			cbBreakXHR.AutoSize = true;
			cbBreakXHR.Location = new System.Drawing.Point(12, 38);
			cbBreakXHR.Name = "cbBreakXHR";
			cbBreakXHR.Size = new System.Drawing.Size(151, 17);
			cbBreakXHR.TabIndex = 2;
			cbBreakXHR.Text = "中断对 XML Http 请求";
			cbBreakXHR.UseVisualStyleBackColor = true;
			cbBreakXHR.CheckedChanged += new EventHandler(cbBreakXHR_CheckedChanged);
			// 
			// txtBreakContentType
			// 
			txtBreakContentType.Enabled = false;
			txtBreakContentType.Location = new System.Drawing.Point(214, 52);
			txtBreakContentType.MaxLength = 512;
			txtBreakContentType.Name = "txtBreakContentType";
			txtBreakContentType.Size = new System.Drawing.Size(155, 21);
			txtBreakContentType.TabIndex = 4;
			txtBreakContentType.TextChanged += new EventHandler(txtBreakContentType_TextChanged);
			// 
			// cbBreakContentType
			// 
			cbBreakContentType.AutoSize = true;
			cbBreakContentType.Location = new System.Drawing.Point(12, 56);
			cbBreakContentType.Name = "cbBreakContentType";
			cbBreakContentType.Size = new System.Drawing.Size(185, 17);
			cbBreakContentType.TabIndex = 3;
			cbBreakContentType.Text = "中断响应的内容类型";
			cbBreakContentType.UseVisualStyleBackColor = true;
			cbBreakContentType.CheckedChanged += new EventHandler(cbBreakContentType_CheckedChanged);
			// 
			// cbBreakQueryString
			// 
			cbBreakQueryString.AutoSize = true;
			cbBreakQueryString.Location = new System.Drawing.Point(214, 20);
			cbBreakQueryString.Name = "cbBreakQueryString";
			cbBreakQueryString.Size = new System.Drawing.Size(214, 17);
			cbBreakQueryString.TabIndex = 1;
			cbBreakQueryString.Text = "中断请求的查询字符串";
			cbBreakQueryString.UseVisualStyleBackColor = true;
			cbBreakQueryString.CheckedChanged += new EventHandler(cbBreakQueryString_CheckedChanged);
			// 
			// cbBreakPost
			// 
			cbBreakPost.AutoSize = true;
			cbBreakPost.Location = new System.Drawing.Point(12, 20);
			cbBreakPost.Name = "cbBreakPost";
			cbBreakPost.Size = new System.Drawing.Size(137, 17);
			cbBreakPost.TabIndex = 0;
			cbBreakPost.Text = "在 POST 中断请求";
			cbBreakPost.UseVisualStyleBackColor = true;
			cbBreakPost.CheckedChanged += new EventHandler(cbBreakPost_CheckedChanged);
			// 
			// gbRequestHeaders
			// 
			gbRequestHeaders.Controls.Add(txtURLNotContains);
			gbRequestHeaders.Controls.Add(cbURLNotContains);
			gbRequestHeaders.Controls.Add(txtURLContains);
			gbRequestHeaders.Controls.Add(cbURLContains);
			gbRequestHeaders.Controls.Add(txtSetRequestHeaderValue);
			gbRequestHeaders.Controls.Add(txtSetRequestHeader);
			gbRequestHeaders.Controls.Add(cbSetRequestHeader);
			gbRequestHeaders.Controls.Add(txtDeleteRequestHeader);
			gbRequestHeaders.Controls.Add(cbDeleteRequestHeader);
			gbRequestHeaders.Controls.Add(txtFlagRequestHeader);
			gbRequestHeaders.Controls.Add(cbFlagRequestHeader);
			gbRequestHeaders.Enabled = false;
			gbRequestHeaders.Location = new System.Drawing.Point(15, 250);
			gbRequestHeaders.Name = "gbRequestHeaders";
			gbRequestHeaders.Size = new System.Drawing.Size(493, 144);
			gbRequestHeaders.TabIndex = 7;
			gbRequestHeaders.TabStop = false;
			gbRequestHeaders.Text = "请求标头";
			// 
			// txtURLNotContains
			// 
			txtURLNotContains.Enabled = false;
			txtURLNotContains.Location = new System.Drawing.Point(168, 45);
			txtURLNotContains.Name = "txtURLNotContains";
			txtURLNotContains.Size = new System.Drawing.Size(317, 21);
			txtURLNotContains.TabIndex = 3;
			txtURLNotContains.TextChanged += new EventHandler(txtRequestURLFilterHide_TextChanged);
			// 
			// cbURLNotContains
			// 
			cbURLNotContains.AutoSize = true;
			cbURLNotContains.Location = new System.Drawing.Point(12, 47);
			cbURLNotContains.Name = "cbURLNotContains";
			cbURLNotContains.Size = new System.Drawing.Size(121, 17);
			cbURLNotContains.TabIndex = 2;
			cbURLNotContains.Text = "如果URL包含隐藏";
			cbURLNotContains.UseVisualStyleBackColor = true;
			cbURLNotContains.CheckedChanged += new EventHandler(cbRequestURLHide_CheckedChanged);
			// 
			// txtURLContains
			// 
			txtURLContains.Enabled = false;
			txtURLContains.Location = new System.Drawing.Point(168, 18);
			txtURLContains.Name = "txtURLContains";
			txtURLContains.Size = new System.Drawing.Size(317, 21);
			txtURLContains.TabIndex = 1;
			txtURLContains.TextChanged += new EventHandler(txtRequestURLFilter_TextChanged);
			// 
			// cbURLContains
			// 
			cbURLContains.AutoSize = true;
			cbURLContains.Location = new System.Drawing.Point(12, 20);
			cbURLContains.Name = "cbURLContains";
			cbURLContains.Size = new System.Drawing.Size(149, 17);
			cbURLContains.TabIndex = 0;
			cbURLContains.Text = "仅显示当前网址包含";
			cbURLContains.UseVisualStyleBackColor = true;
			cbURLContains.CheckedChanged += new EventHandler(cbRequestURLFilter_CheckedChanged);
			// 
			// txtSetRequestHeaderValue
			// 
			txtSetRequestHeaderValue.Enabled = false;
			txtSetRequestHeaderValue.Location = new System.Drawing.Point(298, 117);
			txtSetRequestHeaderValue.Name = "txtSetRequestHeaderValue";
			txtSetRequestHeaderValue.Size = new System.Drawing.Size(187, 21);
			txtSetRequestHeaderValue.TabIndex = 10;
			txtSetRequestHeaderValue.TextChanged += new EventHandler(txtSetRequestHeaderValue_TextChanged);
			// 
			// txtSetRequestHeader
			// 
			txtSetRequestHeader.Enabled = false;
			txtSetRequestHeader.Location = new System.Drawing.Point(168, 117);
			txtSetRequestHeader.Name = "txtSetRequestHeader";
			txtSetRequestHeader.Size = new System.Drawing.Size(124, 21);
			txtSetRequestHeader.TabIndex = 9;
			txtSetRequestHeader.TextChanged += new EventHandler(txtSetRequestHeader_TextChanged);
			// 
			// cbSetRequestHeader
			// 
			cbSetRequestHeader.AutoSize = true;
			cbSetRequestHeader.Location = new System.Drawing.Point(12, 119);
			cbSetRequestHeader.Name = "cbSetRequestHeader";
			cbSetRequestHeader.Size = new System.Drawing.Size(122, 17);
			cbSetRequestHeader.TabIndex = 8;
			cbSetRequestHeader.Text = "设置请求标头";
			cbSetRequestHeader.UseVisualStyleBackColor = true;
			cbSetRequestHeader.CheckedChanged += new EventHandler(cbSetRequestHeader_CheckedChanged);
			// 
			// txtDeleteRequestHeader
			// 
			txtDeleteRequestHeader.Enabled = false;
			txtDeleteRequestHeader.Location = new System.Drawing.Point(168, 94);
			txtDeleteRequestHeader.Name = "txtDeleteRequestHeader";
			txtDeleteRequestHeader.Size = new System.Drawing.Size(317, 21);
			txtDeleteRequestHeader.TabIndex = 7;
			txtDeleteRequestHeader.TextChanged += new EventHandler(txtDeleteRequestHeader_TextChanged);
			// 
			// cbDeleteRequestHeader
			// 
			cbDeleteRequestHeader.AutoSize = true;
			cbDeleteRequestHeader.Location = new System.Drawing.Point(12, 96);
			cbDeleteRequestHeader.Name = "cbDeleteRequestHeader";
			cbDeleteRequestHeader.Size = new System.Drawing.Size(139, 17);
			cbDeleteRequestHeader.TabIndex = 6;
			cbDeleteRequestHeader.Text = "删除请求标头";
			cbDeleteRequestHeader.UseVisualStyleBackColor = true;
			cbDeleteRequestHeader.CheckedChanged += new EventHandler(cbDeleteRequestHeader_CheckedChanged);
			// 
			// txtFlagRequestHeader
			// 
			txtFlagRequestHeader.Enabled = false;
			txtFlagRequestHeader.Location = new System.Drawing.Point(168, 71);
			txtFlagRequestHeader.Name = "txtFlagRequestHeader";
			txtFlagRequestHeader.Size = new System.Drawing.Size(317, 21);
			txtFlagRequestHeader.TabIndex = 5;
			txtFlagRequestHeader.TextChanged += new EventHandler(txtFlagRequestHeader_TextChanged);
			// 
			// cbFlagRequestHeader
			// 
			cbFlagRequestHeader.AutoSize = true;
			cbFlagRequestHeader.Location = new System.Drawing.Point(12, 73);
			cbFlagRequestHeader.Name = "cbFlagRequestHeader";
			cbFlagRequestHeader.Size = new System.Drawing.Size(156, 17);
			cbFlagRequestHeader.TabIndex = 4;
			cbFlagRequestHeader.Text = "标志请求标头";
			cbFlagRequestHeader.UseVisualStyleBackColor = true;
			cbFlagRequestHeader.CheckedChanged += new EventHandler(cbFlagRequestHeader_CheckedChanged);
			// 
			// gbHosts
			// 
			gbHosts.Controls.Add(lblUnsaved);
			gbHosts.Controls.Add(cbxShowOnlyZone);
			gbHosts.Controls.Add(cbxHostAction);
			gbHosts.Controls.Add(txtHostList);
			gbHosts.Enabled = false;
			gbHosts.Location = new System.Drawing.Point(15, 34);
			gbHosts.Name = "gbHosts";
			gbHosts.Size = new System.Drawing.Size(493, 138);
			gbHosts.TabIndex = 5;
			gbHosts.TabStop = false;
			gbHosts.Text = "Hosts";
			// 
			// lblUnsaved
			// 
			lblUnsaved.Cursor = Cursors.Hand;
			lblUnsaved.Location = new System.Drawing.Point(284, 47);
			lblUnsaved.Name = "lblUnsaved";
			lblUnsaved.Size = new System.Drawing.Size(201, 24);
			lblUnsaved.TabIndex = 3;
			lblUnsaved.Text = "Changes not yet saved.";
			lblUnsaved.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			lblUnsaved.Visible = false;
			lblUnsaved.Click += new EventHandler(lblUnsaved_Click);
			// 
			// cbxShowOnlyZone
			// 
			cbxShowOnlyZone.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxShowOnlyZone.FormattingEnabled = true;
			cbxShowOnlyZone.Items.AddRange(new object[] {
			"-不带过滤-",
			"仅显示内网主机",
			"仅显示联网主机"});
			cbxShowOnlyZone.Location = new System.Drawing.Point(12, 20);
			cbxShowOnlyZone.Name = "cbxShowOnlyZone";
			cbxShowOnlyZone.Size = new System.Drawing.Size(224, 21);
			cbxShowOnlyZone.TabIndex = 0;
			cbxShowOnlyZone.SelectedIndexChanged += new EventHandler(cbxShowOnlyZone_SelectedIndexChanged);
			// 
			// cbxHostAction
			// 
			cbxHostAction.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxHostAction.FormattingEnabled = true;
			cbxHostAction.Items.AddRange(new object[] {
			"-不带主机过滤-",
			"隐藏以下主机",
			"仅显示以下主机",
			"标记下列主机"});
			cbxHostAction.Location = new System.Drawing.Point(12, 47);
			cbxHostAction.Name = "cbxHostAction";
			cbxHostAction.Size = new System.Drawing.Size(224, 21);
			cbxHostAction.TabIndex = 1;
			cbxHostAction.SelectedIndexChanged += new EventHandler(cbxHostAction_SelectedIndexChanged);
			// 
			// txtHostList
			// 
			txtHostList.Enabled = false;
			txtHostList.Location = new System.Drawing.Point(12, 74);
			txtHostList.MaxLength = 65535;
			txtHostList.Multiline = true;
			txtHostList.Name = "txtHostList";
			txtHostList.ScrollBars = ScrollBars.Both;
			txtHostList.Size = new System.Drawing.Size(473, 58);
			txtHostList.TabIndex = 2;
			txtHostList.Text = "example.com; fiddler2.com";
			txtHostList.TextChanged += new EventHandler(txtHostList_TextChanged);
			txtHostList.Leave += new EventHandler(txtHostList_Leave);
			// 
			// gbResponseHeaders
			// 
			gbResponseHeaders.Controls.Add(cbFlagSetCookie);
			gbResponseHeaders.Controls.Add(txtSetResponseHeaderValue);
			gbResponseHeaders.Controls.Add(txtSetResponseHeader);
			gbResponseHeaders.Controls.Add(cbSetResponseHeader);
			gbResponseHeaders.Controls.Add(txtDeleteResponseHeader);
			gbResponseHeaders.Controls.Add(cbDeleteResponseHeader);
			gbResponseHeaders.Controls.Add(txtFlagResponseHeader);
			gbResponseHeaders.Controls.Add(cbFlagResponseHeader);
			gbResponseHeaders.Enabled = false;
			gbResponseHeaders.Location = new System.Drawing.Point(15, 652);
			gbResponseHeaders.Name = "gbResponseHeaders";
			gbResponseHeaders.Size = new System.Drawing.Size(493, 113);
			gbResponseHeaders.TabIndex = 11;
			gbResponseHeaders.TabStop = false;
			gbResponseHeaders.Text = "响应头";
			// 
			// cbFlagSetCookie
			// 
			cbFlagSetCookie.AutoSize = true;
			cbFlagSetCookie.Location = new System.Drawing.Point(12, 20);
			cbFlagSetCookie.Name = "cbFlagSetCookie";
			cbFlagSetCookie.Size = new System.Drawing.Size(177, 17);
			cbFlagSetCookie.TabIndex = 0;
			cbFlagSetCookie.Text = "设置 cookie 响应设置";
			cbFlagSetCookie.UseVisualStyleBackColor = true;
			cbFlagSetCookie.CheckedChanged += new EventHandler(cbFlagSetCookie_CheckedChanged);
			// 
			// txtSetResponseHeaderValue
			// 
			txtSetResponseHeaderValue.Enabled = false;
			txtSetResponseHeaderValue.Location = new System.Drawing.Point(309, 87);
			txtSetResponseHeaderValue.Name = "txtSetResponseHeaderValue";
			txtSetResponseHeaderValue.Size = new System.Drawing.Size(176, 21);
			txtSetResponseHeaderValue.TabIndex = 7;
			txtSetResponseHeaderValue.TextChanged += new EventHandler(txtSetResponseHeaderValue_TextChanged);
			// 
			// txtSetResponseHeader
			// 
			txtSetResponseHeader.Enabled = false;
			txtSetResponseHeader.Location = new System.Drawing.Point(179, 87);
			txtSetResponseHeader.Name = "txtSetResponseHeader";
			txtSetResponseHeader.Size = new System.Drawing.Size(124, 21);
			txtSetResponseHeader.TabIndex = 6;
			txtSetResponseHeader.TextChanged += new EventHandler(txtSetResponseHeader_TextChanged);
			// 
			// cbSetResponseHeader
			// 
			cbSetResponseHeader.AutoSize = true;
			cbSetResponseHeader.Location = new System.Drawing.Point(12, 89);
			cbSetResponseHeader.Name = "cbSetResponseHeader";
			cbSetResponseHeader.Size = new System.Drawing.Size(129, 17);
			cbSetResponseHeader.TabIndex = 5;
			cbSetResponseHeader.Text = "设置响应头";
			cbSetResponseHeader.UseVisualStyleBackColor = true;
			cbSetResponseHeader.CheckedChanged += new EventHandler(cbSetResponseHeader_CheckedChanged);
			// 
			// txtDeleteResponseHeader
			// 
			txtDeleteResponseHeader.Enabled = false;
			txtDeleteResponseHeader.Location = new System.Drawing.Point(179, 64);
			txtDeleteResponseHeader.Name = "txtDeleteResponseHeader";
			txtDeleteResponseHeader.Size = new System.Drawing.Size(306, 21);
			txtDeleteResponseHeader.TabIndex = 4;
			txtDeleteResponseHeader.TextChanged += new EventHandler(txtDeleteResponseHeader_TextChanged);
			// 
			// cbDeleteResponseHeader
			// 
			cbDeleteResponseHeader.AutoSize = true;
			cbDeleteResponseHeader.Location = new System.Drawing.Point(12, 66);
			cbDeleteResponseHeader.Name = "cbDeleteResponseHeader";
			cbDeleteResponseHeader.Size = new System.Drawing.Size(146, 17);
			cbDeleteResponseHeader.TabIndex = 3;
			cbDeleteResponseHeader.Text = "删除响应头";
			cbDeleteResponseHeader.UseVisualStyleBackColor = true;
			cbDeleteResponseHeader.CheckedChanged += new EventHandler(cbDeleteResponseHeader_CheckedChanged);
			// 
			// txtFlagResponseHeader
			// 
			txtFlagResponseHeader.Enabled = false;
			txtFlagResponseHeader.Location = new System.Drawing.Point(179, 41);
			txtFlagResponseHeader.Name = "txtFlagResponseHeader";
			txtFlagResponseHeader.Size = new System.Drawing.Size(306, 21);
			txtFlagResponseHeader.TabIndex = 2;
			txtFlagResponseHeader.TextChanged += new EventHandler(txtFlagResponseHeader_TextChanged);
			// 
			// cbFlagResponseHeader
			// 
			cbFlagResponseHeader.AutoSize = true;
			cbFlagResponseHeader.Location = new System.Drawing.Point(12, 43);
			cbFlagResponseHeader.Name = "cbFlagResponseHeader";
			cbFlagResponseHeader.Size = new System.Drawing.Size(163, 17);
			cbFlagResponseHeader.TabIndex = 1;
			cbFlagResponseHeader.Text = "标记响应头";
			cbFlagResponseHeader.UseVisualStyleBackColor = true;
			cbFlagResponseHeader.CheckedChanged += new EventHandler(cbFlagResponseHeader_CheckedChanged);
			// 
			// lblIntro
			// 
			lblIntro.ForeColor = System.Drawing.SystemColors.ControlDark;
			lblIntro.Location = new System.Drawing.Point(97, 0);
			lblIntro.Name = "lblIntro";
			lblIntro.Size = new System.Drawing.Size(336, 40);
			lblIntro.TabIndex = 12;
			lblIntro.Text = "注意:这页上的过滤器是一个简单过滤,由FiddlerScript提供的子集(单击规则>自定义规则)";
			lblIntro.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cbEnable
			// 
			cbEnable.AutoSize = true;
			cbEnable.Location = new System.Drawing.Point(15, 11);
			cbEnable.Name = "cbEnable";
			cbEnable.Size = new System.Drawing.Size(76, 17);
			cbEnable.TabIndex = 0;
			cbEnable.Text = "使用筛选器";
			cbEnable.UseVisualStyleBackColor = true;
			cbEnable.CheckedChanged += new EventHandler(cbEnable_CheckedChanged);
			// 
			// gbProcess
			// 
			gbProcess.Controls.Add(cbxProcessID);
			gbProcess.Controls.Add(cbHideNonIE);
			gbProcess.Controls.Add(cbHideSvcHostTraffic);
			gbProcess.Controls.Add(cbProcessFilter);
			gbProcess.Enabled = false;
			gbProcess.Location = new System.Drawing.Point(15, 178);
			gbProcess.Name = "gbProcess";
			gbProcess.Size = new System.Drawing.Size(493, 66);
			gbProcess.TabIndex = 6;
			gbProcess.TabStop = false;
			gbProcess.Text = "客户端进程";
			// 
			// cbxProcessID
			// 
			cbxProcessID.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxProcessID.Enabled = false;
			cbxProcessID.FormattingEnabled = true;
			cbxProcessID.Location = new System.Drawing.Point(147, 16);
			cbxProcessID.Name = "cbxProcessID";
			cbxProcessID.Size = new System.Drawing.Size(338, 21);
			cbxProcessID.Sorted = true;
			cbxProcessID.TabIndex = 1;
			cbxProcessID.DropDown += new EventHandler(cbxProcessID_DropDown);
			cbxProcessID.SelectionChangeCommitted += new EventHandler(cbxProcessID_SelectionChangeCommitted);
			// 
			// cbHideNonIE
			// 
			cbHideNonIE.AutoSize = true;
			cbHideNonIE.Location = new System.Drawing.Point(12, 43);
			cbHideNonIE.Name = "cbHideNonIE";
			cbHideNonIE.Size = new System.Drawing.Size(193, 17);
			cbHideNonIE.TabIndex = 2;
			cbHideNonIE.Text = "仅显示Internet Explorer通信";
			cbHideNonIE.UseVisualStyleBackColor = true;
			cbHideNonIE.CheckedChanged += new EventHandler(cbHideNonIE_CheckedChanged);
			// 
			// cbHideSvcHostTraffic
			// 
			cbHideSvcHostTraffic.AutoSize = true;
			cbHideSvcHostTraffic.Location = new System.Drawing.Point(284, 43);
			cbHideSvcHostTraffic.Name = "cbHideSvcHostTraffic";
			cbHideSvcHostTraffic.Size = new System.Drawing.Size(167, 17);
			cbHideSvcHostTraffic.TabIndex = 3;
			cbHideSvcHostTraffic.Text = "隐藏来自服务主机的通信量";
			cbHideSvcHostTraffic.UseVisualStyleBackColor = true;
			cbHideSvcHostTraffic.CheckedChanged += new EventHandler(cbHideSvcHostTraffic_CheckedChanged);
			// 
			// cbProcessFilter
			// 
			cbProcessFilter.AutoSize = true;
			cbProcessFilter.Location = new System.Drawing.Point(12, 20);
			cbProcessFilter.Name = "cbProcessFilter";
			cbProcessFilter.Size = new System.Drawing.Size(132, 17);
			cbProcessFilter.TabIndex = 0;
			cbProcessFilter.Text = "仅显示通信";
			cbProcessFilter.UseVisualStyleBackColor = true;
			cbProcessFilter.CheckedChanged += new EventHandler(cbProcessFilter_CheckedChanged);
			// 
			// btnActions
			// 
			btnActions.Image = ((Image)(resources.GetObject("btnActions.Image")));
			btnActions.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			btnActions.Location = new System.Drawing.Point(439, 7);
			btnActions.Name = "btnActions";
			btnActions.Size = new System.Drawing.Size(69, 25);
			btnActions.TabIndex = 14;
			btnActions.Text = "动作";
			btnActions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			btnActions.TextImageRelation = TextImageRelation.ImageBeforeText;
			btnActions.UseVisualStyleBackColor = true;
			btnActions.Click += new EventHandler(btnActions_Click);
			btnActions.MouseDown += new MouseEventHandler(btnActions_MouseDown);
			// 
			// mnuActions
			// 
			mnuActions.Items.AddRange(new ToolStripItem[] {
			miRunFiltersNow,
			tsmiSplit1,
			tsmiLoad,
			tsmiSave,
			tsmiSplit2,
			tsmiHelp});
			mnuActions.Name = "mnuOptions";
			mnuActions.ShowImageMargin = false;
			mnuActions.Size = new System.Drawing.Size(141, 126);
			// 
			// miRunFiltersNow
			// 
			miRunFiltersNow.Name = "miRunFiltersNow";
			miRunFiltersNow.Size = new System.Drawing.Size(140, 22);
			miRunFiltersNow.Text = "现在运行筛选器";
			miRunFiltersNow.Click += new EventHandler(miRunFiltersNow_Click);
			// 
			// tsmiSplit1
			// 
			tsmiSplit1.Name = "tsmiSplit1";
			tsmiSplit1.Size = new System.Drawing.Size(137, 6);
			// 
			// tsmiLoad
			// 
			tsmiLoad.Name = "tsmiLoad";
			tsmiLoad.Size = new System.Drawing.Size(140, 22);
			tsmiLoad.Text = "加载筛选器...";
			tsmiLoad.Click += new EventHandler(tsmiLoad_Click);
			// 
			// tsmiSave
			// 
			tsmiSave.Name = "tsmiSave";
			tsmiSave.Size = new System.Drawing.Size(140, 22);
			tsmiSave.Text = "保存筛选器...";
			tsmiSave.Click += new EventHandler(tsmiSave_Click);
			// 
			// tsmiSplit2
			// 
			tsmiSplit2.Name = "tsmiSplit2";
			tsmiSplit2.Size = new System.Drawing.Size(137, 6);
			// 
			// tsmiHelp
			// 
			tsmiHelp.Name = "tsmiHelp";
			tsmiHelp.Size = new System.Drawing.Size(140, 22);
			tsmiHelp.Text = "帮助";
			tsmiHelp.Click += new EventHandler(tsmiHelp_Click);
			// 
			// FiltersEditor
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			BackColor = System.Drawing.SystemColors.Window;
			Controls.Add(gbProcess);
			Controls.Add(btnActions);
			Controls.Add(cbEnable);
			Controls.Add(gbHosts);
			Controls.Add(gbBreakpoints);
			Controls.Add(lblIntro);
			Controls.Add(gbResponseHeaders);
			Controls.Add(gbRequestHeaders);
			Controls.Add(gbResponseCode);
			Controls.Add(gbResponseSize);
			Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			Name = "FiltersEditor";
			Size = new System.Drawing.Size(525, 785);
			gbResponseSize.ResumeLayout(false);
			gbResponseSize.PerformLayout();
			((System.ComponentModel.ISupportInitialize)txtMaxSize).EndInit();
			((System.ComponentModel.ISupportInitialize)txtMinSize).EndInit();
			gbResponseCode.ResumeLayout(false);
			gbResponseCode.PerformLayout();
			gbBreakpoints.ResumeLayout(false);
			gbBreakpoints.PerformLayout();
			gbRequestHeaders.ResumeLayout(false);
			gbRequestHeaders.PerformLayout();
			gbHosts.ResumeLayout(false);
			gbHosts.PerformLayout();
			gbResponseHeaders.ResumeLayout(false);
			gbResponseHeaders.PerformLayout();
			gbProcess.ResumeLayout(false);
			gbProcess.PerformLayout();
			mnuActions.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

            ldr.i.load_resources(this);
		}
	}
}
