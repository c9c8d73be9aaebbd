/*
 * Shows a product video in an embedded Media Player control, downloading it first when needed. On
 * load, the video URL is read from parm1. If a file of the same name is already in the user's temp
 * folder, it plays at once. Otherwise a worker thread streams it to a .tmp file and posts progress
 * to the UI thread through Invoke, then renames the file and sets IsDownloadComplete, whose setter
 * starts playback. Playback starts full screen, and the EndOfStream handler returns to the default
 * size. Closing the form disposes the player, aborts the download thread and closes any open
 * streams.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using DormeVan.WinMain;
using DormeVan.Common;
using System.Net;
using System.Threading;

namespace DormeVan.WinIntroduce
{
	/// <summary>
    /// frmIntroduceMPlayer 的摘要说明。
	/// </summary>
    public class frmIntroduceMPlayer : DormeVan.WinMain.frmBase
	{
        private AxMediaPlayer.AxMediaPlayer MPlayer;
        private Infragistics.Win.Misc.UltraLabel ULProgress;
        private ProgressBar PBMain;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Panel PNLProgress;
		/// <summary>
		/// 必需的设计器变量
		/// </summary>		
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Acts as the cache folder: a downloaded video stays here under its URL's file name and is
        /// reused on later openings without a new download.
        /// </summary>
        private string localTmpPath = Path.GetTempPath();
        /// <summary>
        /// Stays null unless a download was started; the Closing handler checks for that.
        /// </summary>
        private Thread thrDownload;
        /// <summary>
        /// These fields are shared by Download on the worker thread and the Closing handler on the
        /// UI thread, so either side can close them.
        /// </summary>
        private Stream strResponse;
        private Stream strLocal;
        private HttpWebRequest webRequest;
        private HttpWebResponse webResponse;
        /// <summary>
        /// Static, so one value is shared by every instance of the form; it holds the last computed
        /// percentage.
        /// </summary>
        private static int PercentProgress;
        private bool isDownloadComplete = false;
        private string url = "";
        private string localPath = "";

        public frmIntroduceMPlayer()
		{
			//
            // Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
        /// 清理所有正在使用的资源。
		/// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmIntroduceMPlayer));
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.MPlayer = new AxMediaPlayer.AxMediaPlayer();
            this.PBMain = new System.Windows.Forms.ProgressBar();
            this.ULProgress = new Infragistics.Win.Misc.UltraLabel();
            this.PNLProgress = new System.Windows.Forms.Panel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.MPlayer)).BeginInit();
            this.PNLProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // MPlayer
            // 
            this.MPlayer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.MPlayer.Location = new System.Drawing.Point(4, 4);
            this.MPlayer.Name = "MPlayer";
            this.MPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("MPlayer.OcxState")));
            this.MPlayer.Size = new System.Drawing.Size(549, 404);
            this.MPlayer.TabIndex = 0;
            // 
            // PBMain
            // 
            this.PBMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PBMain.Location = new System.Drawing.Point(4, 26);
            this.PBMain.Name = "PBMain";
            this.PBMain.Size = new System.Drawing.Size(548, 23);
            this.PBMain.TabIndex = 1;
            // 
            // ULProgress
            // 
            this.ULProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ULProgress.Location = new System.Drawing.Point(4, 4);
            this.ULProgress.Name = "ULProgress";
            this.ULProgress.Size = new System.Drawing.Size(548, 16);
            this.ULProgress.TabIndex = 2;
            this.ULProgress.Text = "下载中......";
            // 
            // PNLProgress
            // 
            this.PNLProgress.Controls.Add(this.ULProgress);
            this.PNLProgress.Controls.Add(this.PBMain);
            this.PNLProgress.Location = new System.Drawing.Point(0, 412);
            this.PNLProgress.Name = "PNLProgress";
            this.PNLProgress.Size = new System.Drawing.Size(556, 52);
            this.PNLProgress.TabIndex = 3;
            this.PNLProgress.Visible = false;
            // 
            // ultraLabel2
            // 
            appearance7.TextVAlignAsString = "Middle";
            this.ultraLabel2.Appearance = appearance7;
            this.ultraLabel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel2.Location = new System.Drawing.Point(8, 428);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(410, 21);
            this.ultraLabel2.TabIndex = 44;
            this.ultraLabel2.Text = "视频文件就绪";
            // 
            // frmIntroduceMPlayer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(557, 466);
            this.Controls.Add(this.MPlayer);
            this.Controls.Add(this.PNLProgress);
            this.Controls.Add(this.ultraLabel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmIntroduceMPlayer";
            this.ShowInTaskbar = true;
            this.Text = "iCargo产品介绍";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmIntroduceMPlayer_Closing);
            this.Load += new System.EventHandler(this.frmIntroduceMPlayer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MPlayer)).EndInit();
            this.PNLProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        #region frmForm_Load
        /// <summary>
        /// 初始化窗体控件,设置窗体初始化时的默认值
        /// </summary>
        private void frmIntroduceMPlayer_Load(object sender, System.EventArgs e)
        {
            // isLoading is true only while InitControl and SetDefaultValue run.
            this.isLoading = true;
            InitControl();

            //定义本窗体缺省参数初始值
            SetDefaultValue();
            this.isLoading = false;

        }
        #endregion

        private void InitControl()
        {
        }

        #region SetDefaultValue
        /// <summary>
        /// 定义本窗体缺省参数初始值
        /// </summary>
        private void SetDefaultValue()
        {
            //视频文件地址定义
            this.url = GHelper.GetDBString(this.parm1);
            // An empty URL leaves the form idle: nothing is played or downloaded, and the
            // EndOfStream handler is not attached.
            if (this.url != "")
            {
                //定义临时目录用于保存下载的文件
                string filename = Path.GetFileName(url);
                // For example, a URL ending in video/intro.wmv maps to intro.wmv in the temp
                // folder, so two URLs with the same file name share one cached file.
                this.localPath = Path.Combine(localTmpPath, filename);
                // Only a finished download has this name, because Download writes to the .tmp path
                // and renames it after the last block. An interrupted download leaves just the
                // .tmp file and is fetched again next time.
                if (File.Exists(this.localPath)) //播放已下载文件
                {
                    this.StartPlay();
                }
                else //下载后播放
                {
                    this.StartDownload();
                }
                //监听是否播放结束
                this.MPlayer.EndOfStream += new AxMediaPlayer._MediaPlayerEvents_EndOfStreamEventHandler(MPlayer_EndOfStream);
            }
        }
        #endregion

        #region IsDownloadComplete
        private bool IsDownloadComplete
        {
            get { return this.isDownloadComplete; }
            // Any assignment, even false, hides the progress panel and starts playback. Download
            // sets it from the worker thread, so the panel change and StartPlay are handed to the
            // UI thread.
            set
            {
                this.isDownloadComplete = value;
                this.Invoke(new MethodInvoker(delegate
                {
                    this.PNLProgress.Visible = false;
                    this.StartPlay();
                }));
            }
        }
        #endregion
        #region StartDownload
        //开始下载指定网址的内容
        private void StartDownload()
        {
            // The progress panel is shown before the thread starts; the IsDownloadComplete setter
            // hides it again.
            this.PNLProgress.Visible = true;
            this.thrDownload = new Thread(new ThreadStart(Download));
            this.thrDownload.Start();
        }
        #endregion
        #region UpdateProgress
        //用于委派的更新进度
        private delegate void UpdateProgressCallback(long BytesRead, long TotalBytes);
        //更新进度
        private void UpdateProgress(long BytesRead, long TotalBytes)
        {
            // If the server sends no length, ContentLength is -1 and the percent stays 0. For
            // example, 2,560,000 of 5,120,000 bytes gives 50.
            PercentProgress = TotalBytes > 0 ? Convert.ToInt32((BytesRead * 100) / TotalBytes) : 0;
            this.PBMain.Value = PercentProgress;
            // Sizes are shown in whole kilobytes: 2,560,000 bytes becomes 2500, which "N" formats
            // as 2,500.00 and the Replace trims to 2,500.
            this.ULProgress.Text = "下载 " + (BytesRead / 1024).ToString("N").Replace(".00", "") + "K / " + (TotalBytes / 1024).ToString("N").Replace(".00", "") + "K (" + PercentProgress + "%)";
        }
        #endregion
        #region Download
        //下载数据
        private void Download()
        {
            // The WebClient lives for the whole method and is disposed at its end, after the
            // streams it opened are closed.
            using (WebClient wcData = new WebClient())
            {
                bool downloadSucceed = false;
                try
                {
                    this.webRequest = (HttpWebRequest)WebRequest.Create(this.url);
                    this.webRequest.Credentials = CredentialCache.DefaultCredentials;
                    // This first response is used only for its ContentLength; the bytes are read
                    // through a second request opened by WebClient.OpenRead.
                    this.webResponse = (HttpWebResponse)this.webRequest.GetResponse();
                    //获取下载文件的大小
                    long totalBytes = this.webResponse.ContentLength;
                    //创建文件流对象
                    this.strResponse = wcData.OpenRead(this.url);
                    // FileMode.Create overwrites a .tmp left by an earlier interrupted download,
                    // and FileShare.None keeps other openers out while it is written.
                    this.strLocal = new FileStream(this.localPath + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None);
                    //定义缓冲区大小
                    int BlockSize = 0;
                    // Each read takes up to 5,120,000 bytes, and each nonzero read is written and
                    // then reported.
                    byte[] downBuffer = new byte[5120000];
                    //循环读取，当文件内容读尽时，该次读取将返回 0
                    while ((BlockSize = this.strResponse.Read(downBuffer, 0, downBuffer.Length)) > 0)
                    {
                        this.strLocal.Write(downBuffer, 0, BlockSize);
                        //委派 UpdateProgress
                        UpdateProgressCallback upc = new UpdateProgressCallback(this.UpdateProgress);
                        // Invoke is synchronous, so the worker waits for the bar and label to
                        // update before reading the next block. The count passed is the length
                        // written to the file so far.
                        this.Invoke(upc, new object[] { this.strLocal.Length, totalBytes });
                    }
                    //运行到这里，说明下载成功了
                    downloadSucceed = true;
                }
                catch (Exception ex)
                {
                    // The error is shown on the UI thread. Closing the form aborts this thread: that is
                    // no error to show.
                    if (!(ex is ThreadAbortException)) this.BeginInvoke(new MethodInvoker(delegate { Helper.MsgInformation(ex.Message); }));
                }
                finally
                {
                    // If opening a stream threw earlier, these fields are still null.
                    if (this.strResponse != null) this.strResponse.Close();
                    if (this.strLocal != null) this.strLocal.Close();
                    if (this.webResponse != null) this.webResponse.Close();
                }
                // The rename and playback run only when the loop finished without an exception,
                // and only after the finally block has closed the streams, so the .tmp file can be
                // moved.
                if (downloadSucceed)
                {
                    // Directory.Move also moves files; here it renames the .tmp file to the final
                    // name that SetDefaultValue checks for.
                    Directory.Move(this.localPath + ".tmp", this.localPath);
                    IsDownloadComplete = true;
                }
            }
        }
        #endregion

        #region StartPlay
        /// <summary>
        /// Called from SetDefaultValue for a cached file and from the IsDownloadComplete setter
        /// after a download, both on the UI thread. The display size is set before the file name
        /// and Play, and Select gives the player the input focus. Any player failure is shown as a
        /// message instead of propagating.
        /// </summary>
        private void StartPlay()
        {
            try
            {
                Helper.MsgInformation("下载完毕，即将进入全屏播放，按 Esc 键退出全屏。");
                //全屏播放
                this.MPlayer.DisplaySize = MediaPlayer.MPDisplaySizeConstants.mpFullScreen;
                this.MPlayer.FileName = this.localPath;
                this.MPlayer.Play();
                this.MPlayer.Select();
            }
            catch (Exception ex)
            {
                Helper.MsgInformation(ex.Message);
            }
        }
        #endregion

        #region frmIntroduceMPlayer_Closing
        private void frmIntroduceMPlayer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The player is disposed first so full-screen playback stops before the streams close.
            // The thread is aborted before its streams close, so that it does not fail on them.
            this.MPlayer.Dispose();
            // thrDownload is null when a cached file was played, so nothing is aborted in that
            // case.
            if (this.thrDownload != null)
            {
                this.thrDownload.Abort();
            }
            if (this.webResponse != null)
            {
                this.webResponse.Close();
            }
            if (this.strResponse != null)
            {
                this.strResponse.Close();
            }
            if (this.strLocal != null)
            {
                this.strLocal.Close();
            }
            this.Dispose();
        }
        #endregion

        #region MPlayer_EndOfStream
        private void MPlayer_EndOfStream(object sender, AxMediaPlayer._MediaPlayerEvents_EndOfStreamEvent e)
        {
            // Returns the player to its default size when the video ends, leaving full screen.
            this.MPlayer.DisplaySize = MediaPlayer.MPDisplaySizeConstants.mpDefaultSize;
        }
        #endregion
    }
}
