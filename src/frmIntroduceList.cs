/*
 * Shows a grid of introduction resources and prepares three introduction files (an audio file, a
 * product document and a demo guide) for the buttons and the embedded player. On load, the list
 * comes from WSLayer, and each file's remote URI comes from a system parameter and is mapped into
 * the user's temp folder. If any of the three files is missing there, a worker thread downloads
 * the missing ones in turn. The completion properties then marshal the player and button updates
 * back to the UI thread. The stream and response fields are shared with the closing handler, which
 * aborts the worker and closes them.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Messaging;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using DormeVan.Common;
using DormeVan.WinMain;
namespace DormeVan.WinIntroduce
{
	/// <summary>
	/// frmIntroduceList 的摘要说明。
	/// </summary>
	public class frmIntroduceList : frmBase
	{

		protected Infragistics.Win.Misc.UltraButton UBClose;
		protected Infragistics.Win.Misc.UltraButton UBPlay;
		private Infragistics.Win.UltraWinGrid.UltraGrid UGList;
		private Infragistics.Win.Misc.UltraLabel ultraLabel4;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private AxMediaPlayer.AxMediaPlayer MPlayer;
		protected Infragistics.Win.Misc.UltraButton UBIntroduce;
		protected Infragistics.Win.Misc.UltraButton UBDemo;
		private Infragistics.Win.Misc.UltraLabel ULProgress;
		private Infragistics.Win.Misc.UltraLabel ultraLabel3;
		protected Infragistics.Win.Misc.UltraButton UBInstallCodec;
		private System.Data.DataSet dsIntroduce;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each local path is the temp folder plus the URI's file name, so a URI ending in
		/// "/intro.wav" maps to "&lt;temp&gt;\intro.wav" and later runs find the cached copy.
		/// </summary>
		private string introduceWaveLocalPath;
		private string introduceWaveUri;
		private string introduceDocLocalPath;
		private string introduceDocUri;
		private string introduceDemoLocalPath;
		private string introduceDemoUri;

		private string localTmpPath = Path.GetTempPath();

		/// <summary>
		/// These are fields, not locals, so that frmIntroduceList_Closing on the UI thread can
		/// reach the worker and its open streams.
		/// </summary>
		private Thread thrDownload;
		private Stream strResponse;
		private Stream strLocal;
		private HttpWebRequest webRequest ; 
		private HttpWebResponse webResponse ; 
		/// <summary>
		/// Static, so it is shared by every open instance of this form; only UpdateProgress writes
		/// it.
		/// </summary>
		private static int PercentProgress;
		/// <summary>
		/// These flags are set only through the IsDownloadComplete properties, whose setters also
		/// update the UI.
		/// </summary>
		private bool isDownloadCompleteWave = false;
		private bool isDownloadCompleteDoc = false;
		private bool isDownloadCompleteDemo = false;

		public frmIntroduceList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("IntroduceID", 0);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ResourcePath", 1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ResourceDesc", 2);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Memo", 3);
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmIntroduceList));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            this.UGList = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.UBPlay = new Infragistics.Win.Misc.UltraButton();
            this.UBClose = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.UBDemo = new Infragistics.Win.Misc.UltraButton();
            this.UBIntroduce = new Infragistics.Win.Misc.UltraButton();
            this.MPlayer = new AxMediaPlayer.AxMediaPlayer();
            this.ULProgress = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.UBInstallCodec = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.UGList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MPlayer)).BeginInit();
            this.SuspendLayout();
            // 
            // UGList
            // 
            this.UGList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.UGList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UGList.Location = new System.Drawing.Point(8, 168);
            this.UGList.Name = "UGList";
            this.UGList.Size = new System.Drawing.Size(640, 324);
            this.UGList.TabIndex = 8;
            this.UGList.Text = "视频资料列表";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4});
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Hidden = true;
            ultraGridColumn3.Header.Caption = "名称";
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Width = 208;
            ultraGridColumn4.Header.Caption = "说明";
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Width = 369;
            this.UGList.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.UGList.DisplayLayout.GroupByBox.Hidden = true;
            this.UGList.DisplayLayout.GroupByBox.Prompt = "将列标题拖动到该处以对该列进行分组！";
            this.UGList.DisplayLayout.Override.FixedCellSeparatorColor = System.Drawing.Color.Blue;
            this.UGList.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.UGList.DisplayLayout.UseFixedHeaders = true;
            this.UGList.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            // 
            // UBPlay
            // 
            this.UBPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UBPlay.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            appearance1.Image = ((object)(resources.GetObject("appearance1.Image")));
            appearance1.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Left;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.UBPlay.Appearance = appearance1;
            this.UBPlay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UBPlay.Location = new System.Drawing.Point(664, 256);
            this.UBPlay.Name = "UBPlay";
            this.UBPlay.Size = new System.Drawing.Size(116, 28);
            this.UBPlay.TabIndex = 10;
            this.UBPlay.Text = "播放视频资料";
            this.UBPlay.Click += new System.EventHandler(this.UBPlay_Click);
            // 
            // UBClose
            // 
            this.UBClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UBClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.UBClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            appearance2.Image = ((object)(resources.GetObject("appearance2.Image")));
            appearance2.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Left;
            appearance2.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.UBClose.Appearance = appearance2;
            this.UBClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UBClose.Location = new System.Drawing.Point(700, 8);
            this.UBClose.Name = "UBClose";
            this.UBClose.Size = new System.Drawing.Size(80, 28);
            this.UBClose.TabIndex = 11;
            this.UBClose.Text = "关闭";
            this.UBClose.Click += new System.EventHandler(this.UBClose_Click);
            // 
            // ultraLabel4
            // 
            appearance3.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.ultraLabel4.Appearance = appearance3;
            this.ultraLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ultraLabel4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel4.Location = new System.Drawing.Point(8, 12);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(252, 21);
            this.ultraLabel4.TabIndex = 0;
            this.ultraLabel4.Text = "欢迎体验iCargo";
            // 
            // ultraLabel1
            // 
            appearance4.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.ultraLabel1.Appearance = appearance4;
            this.ultraLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel1.Location = new System.Drawing.Point(8, 48);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(768, 21);
            this.ultraLabel1.TabIndex = 1;
            this.ultraLabel1.Text = "1、如果想了解iCargo，您可以选择按播放按钮收听或者按\"产品介绍\"按钮浏览概要文档。";
            // 
            // ultraLabel2
            // 
            appearance5.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.ultraLabel2.Appearance = appearance5;
            this.ultraLabel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel2.Location = new System.Drawing.Point(8, 144);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(428, 21);
            this.ultraLabel2.TabIndex = 5;
            this.ultraLabel2.Text = "2、如果想试用iCargo，请按\"试用指南”按钮，详细阅读并按此指南试用iCargo。";
            // 
            // UBDemo
            // 
            this.UBDemo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UBDemo.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            appearance6.Image = ((object)(resources.GetObject("appearance6.Image")));
            appearance6.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            appearance6.ImageHAlign = Infragistics.Win.HAlign.Left;
            appearance6.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.UBDemo.Appearance = appearance6;
            this.UBDemo.Enabled = false;
            this.UBDemo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UBDemo.Location = new System.Drawing.Point(664, 212);
            this.UBDemo.Name = "UBDemo";
            this.UBDemo.Size = new System.Drawing.Size(116, 28);
            this.UBDemo.TabIndex = 9;
            this.UBDemo.Text = "试用指南";
            this.UBDemo.Click += new System.EventHandler(this.UBDemo_Click);
            // 
            // UBIntroduce
            // 
            this.UBIntroduce.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UBIntroduce.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            appearance7.Image = ((object)(resources.GetObject("appearance7.Image")));
            appearance7.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            appearance7.ImageHAlign = Infragistics.Win.HAlign.Left;
            appearance7.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.UBIntroduce.Appearance = appearance7;
            this.UBIntroduce.Enabled = false;
            this.UBIntroduce.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UBIntroduce.Location = new System.Drawing.Point(664, 104);
            this.UBIntroduce.Name = "UBIntroduce";
            this.UBIntroduce.Size = new System.Drawing.Size(116, 28);
            this.UBIntroduce.TabIndex = 4;
            this.UBIntroduce.Text = "产品介绍";
            this.UBIntroduce.Click += new System.EventHandler(this.UBIntroduce_Click);
            // 
            // MPlayer
            // 
            this.MPlayer.Location = new System.Drawing.Point(8, 96);
            this.MPlayer.Name = "MPlayer";
            this.MPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("MPlayer.OcxState")));
            this.MPlayer.Size = new System.Drawing.Size(636, 44);
            this.MPlayer.TabIndex = 3;
            this.MPlayer.ReadyStateChange += new AxMediaPlayer._MediaPlayerEvents_ReadyStateChangeEventHandler(this.MPlayer_ReadyStateChange);
            // 
            // ULProgress
            // 
            appearance8.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.ULProgress.Appearance = appearance8;
            this.ULProgress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ULProgress.Location = new System.Drawing.Point(8, 76);
            this.ULProgress.Name = "ULProgress";
            this.ULProgress.Size = new System.Drawing.Size(320, 19);
            this.ULProgress.TabIndex = 2;
            this.ULProgress.Text = "音频文件就绪";
            // 
            // ultraLabel3
            // 
            appearance9.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.ultraLabel3.Appearance = appearance9;
            this.ultraLabel3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel3.Location = new System.Drawing.Point(448, 144);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size(332, 21);
            this.ultraLabel3.TabIndex = 6;
            this.ultraLabel3.Text = "初次使用请点击\"安装视频插件\"安装视频解码插件";
            // 
            // UBInstallCodec
            // 
            this.UBInstallCodec.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UBInstallCodec.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            appearance10.Image = ((object)(resources.GetObject("appearance10.Image")));
            appearance10.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            appearance10.ImageHAlign = Infragistics.Win.HAlign.Left;
            appearance10.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.UBInstallCodec.Appearance = appearance10;
            this.UBInstallCodec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UBInstallCodec.Location = new System.Drawing.Point(664, 168);
            this.UBInstallCodec.Name = "UBInstallCodec";
            this.UBInstallCodec.Size = new System.Drawing.Size(116, 28);
            this.UBInstallCodec.TabIndex = 7;
            this.UBInstallCodec.Text = "安装视频插件";
            this.UBInstallCodec.Click += new System.EventHandler(this.UBInstallCodec_Click);
            // 
            // frmIntroduceList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 498);
            this.Controls.Add(this.UBInstallCodec);
            this.Controls.Add(this.ultraLabel3);
            this.Controls.Add(this.ULProgress);
            this.Controls.Add(this.MPlayer);
            this.Controls.Add(this.UBIntroduce);
            this.Controls.Add(this.UBDemo);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.ultraLabel4);
            this.Controls.Add(this.UBClose);
            this.Controls.Add(this.UBPlay);
            this.Controls.Add(this.UGList);
            this.Name = "frmIntroduceList";
            this.Text = "iCargo产品介绍";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmIntroduceList_Closing);
            this.Load += new System.EventHandler(this.frmIntroduceList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.UGList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MPlayer)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region WinForm 事件处理
		private void frmIntroduceList_Load(object sender, System.EventArgs e)
		{
			// If InitUGList throws, the exception leaves Load with isLoading still true;
			// SetDefaultValue catches its own errors, so the reset runs in every other case.
			isLoading =true;	
			InitControl();
			SetDefaultValue();	
			isLoading = false;
		}

		private void InitControl()
		{
			InitUGList();
		}

		private void InitUGList()
		{
			try
			{
				Helper.InitUltraGrid(this.UGList, "视频资料列表");
			}
			catch(Exception ex)
			{
				// The failure is reported with the operator ID and then rethrown, so the Load
				// handler stops before SetDefaultValue runs.
				DormeVan.WinMain.WebServicesLayer.ReportException("Operator:" + WinMain.frmMain.operatorID + ex.ToString());
				throw ex;
			}
		}

		private void SetDefaultValue()
		{
			try
			{
				// The " WHERE 1=1" condition adds no filter of its own, so all introduction rows
				// are requested.
				dsIntroduce = WSLayer.GetIntroduceByCondition(" WHERE 1=1");
				LoadUGList();

				//get the wave file from the system parameters
				this.introduceWaveUri = WinMain.WebServicesLayer.GetSysParmValueBySysParmID("IntroduceWave");
				string strFileName = Path.GetFileName(introduceWaveUri);
				this.introduceWaveLocalPath = Path.Combine(localTmpPath, strFileName);

				//get the doc file from the system parameters
				this.introduceDocUri = WinMain.WebServicesLayer.GetSysParmValueBySysParmID("IntroduceDoc");
				strFileName = Path.GetFileName(introduceDocUri);
				this.introduceDocLocalPath = Path.Combine(localTmpPath, strFileName);

				//get the demo doc file from the system parameters
				this.introduceDemoUri = WinMain.WebServicesLayer.GetSysParmValueBySysParmID("IntroduceDemoDoc");
				strFileName = Path.GetFileName(introduceDemoUri);
				this.introduceDemoLocalPath = Path.Combine(localTmpPath, strFileName);


				// Only when all three files are already cached is the player pointed at the audio
				// file here. If any one is missing, Download runs and itself skips the files that
				// exist.
				if (File.Exists(introduceWaveLocalPath) && File.Exists(introduceDocLocalPath) && File.Exists(introduceDemoLocalPath))
				{
					this.MPlayer.FileName = introduceWaveLocalPath;
					this.UBIntroduce.Enabled = true;
					this.UBDemo.Enabled = true;
				}
				else
				{
					this.thrDownload = new Thread (new ThreadStart (Download));
					thrDownload.Start ();
				}
			}
			catch (Exception ex)
			{
				// Any failure while loading the list or the parameters is only shown as a message,
				// and the form stays open in whatever state it reached.
				Helper.MsgInformation(ex.Message);
			}
		}

		private bool IsDownloadCompleteWave
		{
			get
			{
				return this.isDownloadCompleteWave;
			}
			set
			{
				this.isDownloadCompleteWave = value;
				// The setter runs on the download thread, so Invoke waits while the label and the
				// player are updated on the UI thread. Assigning any value, even false, triggers
				// this update.
				this.Invoke(new MethodInvoker(delegate { this.ULProgress.Text = "音频文件就绪"; this.MPlayer.FileName = introduceWaveLocalPath; }));
			}
		}

		private bool IsDownloadCompleteDoc
		{
			get
			{
				return this.isDownloadCompleteDoc;
			}
			set
			{
				this.isDownloadCompleteDoc = value;
				this.Invoke(new MethodInvoker(delegate { this.UBIntroduce.Enabled = true; }));
			} 
		}

		private bool IsDownloadCompleteDemo
		{
			get
			{
				return this.isDownloadCompleteDemo;
			}
			set
			{
				this.isDownloadCompleteDemo = value;
				this.Invoke(new MethodInvoker(delegate { this.UBDemo.Enabled = true; }));
			} 
		}

		/// <summary>
		/// Runs on the worker thread, handling the document, then the demo guide, then the audio
		/// file. A failure in one section shows a message and moves on to the next.
		/// ThreadAbortException is not reported because closing the form aborts this thread on
		/// purpose.
		/// </summary>
		private void Download()
		{
			//下载文档文件
			if (!File.Exists(introduceDocLocalPath))
			{
				using(WebClient webClient = new WebClient())
				{
					
					try
					{	   
						// The file is downloaded under a ".tmp" name and only then moved to the
						// final path, so a file at the final path is always complete and is
						// skipped by the File.Exists checks.
						webClient.DownloadFile(introduceDocUri, introduceDocLocalPath + ".tmp");				
						Directory.Move(introduceDocLocalPath + ".tmp", introduceDocLocalPath);
						this.IsDownloadCompleteDoc = true;
					}
					catch (Exception ex)
					{
						if (!(ex is ThreadAbortException)) this.BeginInvoke(new MethodInvoker(delegate { Helper.MsgInformation(ex.Message); }));
					}
				}
			}
			else
			{
				this.IsDownloadCompleteDoc = true;
			}

			//下载试用指南文件
			if (!File.Exists(introduceDemoLocalPath))
			{
				using(WebClient webClient = new WebClient())
				{
					
					try
					{	   
						webClient.DownloadFile(introduceDemoUri, introduceDemoLocalPath + ".tmp");				
						Directory.Move(introduceDemoLocalPath + ".tmp", introduceDemoLocalPath);
						this.IsDownloadCompleteDemo = true;
					}
					catch (Exception ex)
					{
						if (!(ex is ThreadAbortException)) this.BeginInvoke(new MethodInvoker(delegate { Helper.MsgInformation(ex.Message); }));
					}
				}
			}
			else
			{
				this.IsDownloadCompleteDemo = true;
			}


			//下载音频文件
			if (!File.Exists(introduceWaveLocalPath)) 
			{
				using(WebClient webClient = new WebClient())
				{
					// This is set only after the read loop reaches the end of the stream, so the
					// rename below never runs on a partial or failed download.
					bool bComplete = false;
					
					try
					{

						//自己使用HttpWebRequest 方法 可以下载文件并显示进度，也可以使用WebClient.DownloadFile方法

                        this.webRequest = (HttpWebRequest)WebRequest.Create (this.introduceWaveUri) ; 
                        //使用当前凭据进行身份验证。 
                        this.webRequest.Credentials = CredentialCache.DefaultCredentials ; 
                        //发送请求获得回复 
                        this.webResponse = (HttpWebResponse)webRequest.GetResponse () ; 
                        //获得远程文件大小
                        long totalBytes = webResponse.ContentLength;
						// 返回读文件的 stream
						this.strResponse = webClient.OpenRead (this.introduceWaveUri);
						// 在本地创建同样名称的临时文件
						this.strLocal = new FileStream (introduceWaveLocalPath + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None);
						int BytesRead = 0; 
						// 通过respons stream(strResponse)来读取文件
						// 直到读取完毕，一个 2K 的 Buffer
						byte[] buffer = new byte[2048];
						// The file is copied in 2 KB chunks. After each write, the bytes written
						// so far (strLocal.Length) and the total are sent to UpdateProgress, and
						// Invoke waits for the label to update.
						while ((BytesRead = strResponse.Read (buffer, 0, buffer.Length)) > 0) 
						{
							//写下载文件
							strLocal.Write (buffer, 0,BytesRead);
							UpdateProgressCallback Updater = new UpdateProgressCallback(UpdateProgress);
							Invoke(Updater, new object[]{strLocal.Length, totalBytes});
						} 
						bComplete = true;
					}
					catch (Exception ex)
					{
						if (!(ex is ThreadAbortException)) this.BeginInvoke(new MethodInvoker(delegate { Helper.MsgInformation(ex.Message); }));
					}
					finally
					{
						//关闭连接和流
						if (strResponse != null) strResponse.Close ();
						if (strLocal != null) strLocal.Close ();
						if (webResponse != null) webResponse.Close();
					}

					// The rename happens after the finally block has closed strLocal, because the
					// temporary file was opened with FileShare.None.
					if (bComplete)
					{
						Directory.Move(introduceWaveLocalPath + ".tmp", introduceWaveLocalPath);
						this.IsDownloadCompleteWave = true;
					}
				}
			}
			else
			{
				this.IsDownloadCompleteWave = true;
			}
		}

		private void UpdateProgress(long BytesRead, long TotalBytes)
		{
			// Example: 1,048,576 of 4,194,304 bytes gives 104,857,600 / 4,194,304 = 25%. The label
			// then shows 1024 and 4096 KB, formatted by "N" with group separators, with the ".00"
			// removed. KB values are truncated by integer division.
			PercentProgress = TotalBytes > 0 ? Convert.ToInt32 (BytesRead * 100 / TotalBytes) : 0;
			this.ULProgress.Text = "音频文件下载中： " + (BytesRead/1024).ToString("N").Replace(".00","") + "K / " + (TotalBytes/1024).ToString("N").Replace(".00","") +"K (" + PercentProgress + "%)"; 
		}

		private delegate void UpdateProgressCallback(long BytesRead, long TotalBytes);

		private void LoadUGList()
		{
			// The grid binds to the first table of the dataset, so the result must contain at
			// least one table.
			this.UGList.DataSource = dsIntroduce.Tables[0].DefaultView;
			this.UGList.DataBind();	
		}

		private void UBPlay_Click(object sender, System.EventArgs e)
		{
			if (UGList.ActiveRow != null)
			{
				frmIntroduceMPlayer introduceMPlayer = new frmIntroduceMPlayer();
				// ResourcePath is a hidden grid column; its raw cell value is handed to the player
				// form.
				introduceMPlayer.parm1 = UGList.ActiveRow.Cells["ResourcePath"].Value;
				introduceMPlayer.Show();
			}
			else
				Helper.MsgInformation("请选择要播放的产品介绍！");
		}


		private void UBClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void UBIntroduce_Click(object sender, System.EventArgs e)
		{
			// The document is opened through the shell; this button is enabled only after the file
			// is known to exist locally.
			System.Diagnostics.Process.Start(this.introduceDocLocalPath);
		}

		private void UBDemo_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start(this.introduceDemoLocalPath);
		}

		private void MPlayer_ReadyStateChange(object sender, AxMediaPlayer._MediaPlayerEvents_ReadyStateChangeEvent e)
		{
			// Stopping as soon as the file has finished loading means that setting FileName does
			// not leave the audio playing.
			if (e.readyState == MediaPlayer.ReadyStateConstants.mpReadyStateComplete)
			{
				this.MPlayer.Stop();
			}
		}

		private void frmIntroduceList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The worker is aborted first so its read loop stops; its catch blocks swallow the
			// abort. The shared response and streams are closed afterwards.
			this.MPlayer.Dispose();
			//中断线程，再关闭它的连接和流
			if (thrDownload != null) thrDownload.Abort();
			if (webResponse != null) webResponse.Close();
			if (strResponse != null) strResponse.Close();
			if (strLocal != null) strLocal.Close();

			base.Dispose();
		}

		private void UBInstallCodec_Click(object sender, System.EventArgs e)
		{
			try
			{
				// An empty parameter value means no codec download is attempted. Otherwise the
				// file is saved into the temp folder and started, and every exception along the
				// way is silently ignored.
				string strUri = DormeVan.WinMain.WebServicesLayer.GetSysParmValueBySysParmID("IntroduceVedioCodec");
				if (strUri != "")
				{
					using(WebClient webClient = new WebClient())
					{
						string strFileName = Path.GetFileName(strUri);
						string strLocal = Path.Combine(localTmpPath, strFileName);

						webClient.DownloadFile(strUri, strLocal);				

						System.Diagnostics.Process.Start(strLocal);
					}

				}
			}
			catch
			{
			}
		}
		#endregion
	}
}
