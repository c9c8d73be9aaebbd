/*
 * Exercises the player window, opened either through the list window's 播放视频资料 button or directly
 * with a URL in parm1. The tests cover downloading a video of known or unknown length, playing a
 * cached one, closing mid-download, a missing file, a row with no video and no row selected. Each
 * test gets a list window with the audio and documents cached, so the list starts without
 * downloading. Dispose closes player windows only after their download threads end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxMediaPlayer;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using MediaPlayer;
using Xunit;

namespace DormeVan.WinIntroduce.Tests
{
	[Collection("server")]
	public class PlayerWindowTests : System.IDisposable
	{
		/// <summary>
		/// This is the information box that every successful open shows before full-screen play.
		/// </summary>
		private const string Ready = "提示: 下载完毕，即将进入全屏播放，按 Esc 键退出全屏。";
		private readonly frmIntroduceList list;
		private HttpListener streaming;
		/// <summary>
		/// Holds back the second chunk of the streamed video until a test or Dispose sets it.
		/// </summary>
		private readonly ManualResetEvent gate = new ManualResetEvent(false);

		public PlayerWindowTests(Server server)
		{
			foreach (string name in new[] { "introduce.wav", "introduce.doc", "demo.doc" })
				File.WriteAllText(Path.Combine(Path.GetTempPath(), name), "cached");
			list = new frmIntroduceList();
			list.Show();
			// Clears the list window's own dialogs so each test counts only its own.
			Ui.Dialogs();
		}

		public void Dispose()
		{
			// Player windows close through Ui.Close, so their download threads finish before the
			// list and the listener go.
			foreach (Form form in Application.OpenForms.OfType<frmIntroduceMPlayer>().ToList())
				Ui.Close(form);
			list.Close();
			// Setting the gate releases any chunk writer still waiting. Abort then stops the
			// listener and ends its accept loop.
			gate.Set();
			if (streaming != null)
				streaming.Abort();
		}

		/// <summary>Selects the row as a click on it would, presses 播放视频资料, and gives the window it opened.</summary>
		private frmIntroduceMPlayer Play(int row)
		{
			UltraGrid grid = Ui.Find<UltraGrid>(list, "UGList");
			// Setting CurrentCell makes that row the ActiveRow, as a click would.
			grid.CurrentCell = grid.Rows[row].Cells["ResourceDesc"];
			Ui.Find<UltraButton>(list, "UBPlay").PerformClick();
			// Single fails the test if the button opened no window or more than one.
			return Application.OpenForms.OfType<frmIntroduceMPlayer>().Single();
		}

		private static string Temp(string name)
		{
			return Path.Combine(Path.GetTempPath(), name);
		}

		/// <summary>
		/// Opens the window on a video that a server streams in two chunks with no length, as 播放视频资料 does;
		/// the second chunk waits for the gate.
		/// </summary>
		private frmIntroduceMPlayer PlayStreamed()
		{
			// The listener is kept in a field so Dispose can abort it.
			HttpListener listener = streaming = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:8733/");
			listener.Start();
			new Thread(delegate ()
			{
				// Each request gets the first chunk at once and the rest from a pool thread after
				// the gate. The client therefore sees a response of unknown length that stalls
				// until the gate opens.
				while (listener.IsListening)
					try
					{
						HttpListenerResponse response = listener.GetContext().Response;
						response.SendChunked = true;
						// 8 and 6 are the byte lengths of the two ASCII strings.
						response.OutputStream.Write(Encoding.ASCII.GetBytes("part 1, "), 0, 8);
						response.OutputStream.Flush();
						ThreadPool.QueueUserWorkItem(delegate
						{
							gate.WaitOne();
							response.OutputStream.Write(Encoding.ASCII.GetBytes("part 2"), 0, 6);
							response.Close();
						});
					}
					catch (System.Exception)
					{
						// stopped
					}
			}) { IsBackground = true }.Start();
			// Deleting the file keeps the window off the cached path.
			File.Delete(Temp("streamed.wmv"));
			frmIntroduceMPlayer form = new frmIntroduceMPlayer();
			// The URL is set before Show, so the window has it when it opens.
			form.parm1 = "http://127.0.0.1:8733/streamed.wmv";
			form.Show();
			return form;
		}

		[Fact]
		public void DownloadsTheSelectedVideoAndPlaysItFullScreen()
		{
			File.Delete(Temp("overview.wmv"));
			frmIntroduceMPlayer form = Play(0);
			// The row's resource becomes a URL under the server's files folder.
			Assert.Equal(Server.Url + "files/overview.wmv", form.parm1);
			Assert.True(Ui.Find<Panel>(form, "PNLProgress").Visible);
			Label progress = Ui.Find<Label>(form, "ULProgress");
			AxMediaPlayer.AxMediaPlayer player = Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer");
			List<string> shown = new List<string>();
			progress.TextChanged += delegate { shown.Add(progress.Text); };
			player.TextChanged += delegate { shown.Add(player.Text); };
			bool ended = false;
			player.EndOfStream += delegate { ended = true; };

			// Waits for the stub player's EndOfStream, which arrives through the message loop
			// after Play.
			Ui.Until(() => ended);

			// The first text is the download progress. The player's text shows it played full
			// screen, and after the stream ended the display size is back to default.
			Assert.Equal("下载 0K / 0K (100%)", shown[0]);
			Assert.Contains(shown, text => text.Contains("overview.wmv  mpFullScreen  播放中"));
			Assert.Equal(MPDisplaySizeConstants.mpDefaultSize, player.DisplaySize);
			Assert.Equal(Temp("overview.wmv"), player.FileName);
			Assert.Equal("placeholder: overview.wmv\n", File.ReadAllText(Temp("overview.wmv")));
			// No .tmp file is left beside the finished video.
			Assert.False(File.Exists(Temp("overview.wmv.tmp")));
			Assert.Equal(new[] { Ready }, Ui.Dialogs());
		}

		[Fact]
		public void DownloadsAVideoOfUnknownLength()
		{
			// With the gate already open, the stream completes at once and the file holds both
			// chunks joined.
			gate.Set();
			frmIntroduceMPlayer form = PlayStreamed();

			Ui.Until(() => Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer").FileName == Temp("streamed.wmv"));

			Assert.Equal("part 1, part 2", File.ReadAllText(Temp("streamed.wmv")));
			Assert.Equal(new[] { Ready }, Ui.Dialogs());
		}

		[Fact]
		public void ClosingDuringTheDownloadEndsIt()
		{
			frmIntroduceMPlayer form = PlayStreamed();
			Label progress = Ui.Find<Label>(form, "ULProgress");
			// The first progress text shows the download is under way, stalled on the closed gate.
			Ui.Until(() => progress.Text.StartsWith("下载 0K"));

			form.Close();
			// The gate opens only after the close, so the thread must end without a dialog and
			// without leaving the video file.
			gate.Set();

			Assert.True(Ui.Download(form).Join(5000));
			Application.DoEvents();
			Assert.Empty(Ui.Dialogs());
			Assert.False(File.Exists(Temp("streamed.wmv")));
		}

		[Fact]
		public void AVideoMissingOnTheServerShowsTheError()
		{
			frmIntroduceMPlayer form = new frmIntroduceMPlayer();
			form.parm1 = Server.Url + "files/missing.wmv";
			form.Show();

			// The download thread ends on the 404. DoEvents then runs pending window messages
			// before the dialogs are read.
			Assert.True(Ui.Download(form).Join(5000));
			Application.DoEvents();
			Assert.Equal(new[] { "提示: The remote server returned an error: (404) Not Found." }, Ui.Dialogs());
			// The player is given no file.
			Assert.Equal("", Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer").FileName);
		}

		[Fact]
		public void PlaysAVideoAlreadyDownloadedWithoutADownload()
		{
			// A cached orders.wmv plays without a download. The progress panel stays hidden and
			// the file is untouched.
			File.WriteAllText(Temp("orders.wmv"), "cached");
			frmIntroduceMPlayer form = Play(1);
			AxMediaPlayer.AxMediaPlayer player = Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer");

			Assert.False(Ui.Find<Panel>(form, "PNLProgress").Visible);
			Assert.Equal(Temp("orders.wmv"), player.FileName);
			Assert.Equal(new[] { Ready }, Ui.Dialogs());
			Assert.Equal("cached", File.ReadAllText(Temp("orders.wmv")));
		}

		[Fact]
		public void ARowWithNoVideoLeavesTheWindowBlank()
		{
			// Row 2 has no video, so the window opens with no file and shows no message.
			frmIntroduceMPlayer form = Play(2);
			Application.DoEvents();

			Assert.Equal("", Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer").FileName);
			Assert.Empty(Ui.Dialogs());
		}

		[Fact]
		public void WithNoRowSelectedItAsksForOne()
		{
			// No row has been selected since the list opened, so the button opens no window and
			// asks for one.
			Ui.Find<UltraButton>(list, "UBPlay").PerformClick();

			Assert.Empty(Application.OpenForms.OfType<frmIntroduceMPlayer>());
			Assert.Equal(new[] { "提示: 请选择要播放的产品介绍！" }, Ui.Dialogs());
		}
	}
}
