/*
 * Exercises the introduction list window against the shared test server. The tests cover startup
 * with and without the server, the grid of introduction rows, downloading the audio and documents
 * into the temp folder, reusing files already there, closing mid-download and the codec button.
 * The constructor empties the dialog record first, so message boxes from earlier windows are not
 * counted.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace DormeVan.WinIntroduce.Tests
{
	[Collection("server")]
	public class ListWindowTests
	{
		/// <summary>
		/// These are the files the window fetches when it starts. Tests write or delete them in the
		/// temp folder to choose between the cached and the downloaded path.
		/// </summary>
		private static readonly string[] Downloads = { "introduce.wav", "introduce.doc", "demo.doc" };
		private readonly Server server;

		public ListWindowTests(Server server)
		{
			this.server = server;
			Ui.Dialogs();
		}

		private static string Temp(string name)
		{
			return Path.Combine(Path.GetTempPath(), name);
		}

		private static void WriteDownloads(string content)
		{
			foreach (string name in Downloads)
				File.WriteAllText(Temp(name), content);
		}

		private static void DeleteDownloads()
		{
			foreach (string name in Downloads)
			{
				File.Delete(Temp(name));
				// Any .tmp file is removed too, so the test starts with neither the file nor a
				// partial one.
				File.Delete(Temp(name + ".tmp"));
			}
		}

		[Fact]
		public void OpensWithNoServerAfterTheNetworkErrorAndCloses()
		{
			WriteDownloads("cached");
			// With the server stopped, the load run by Show meets a network error. The finally
			// restarts the server even if Show throws, so later tests still have it.
			server.Stop();
			frmIntroduceList form = new frmIntroduceList();
			try
			{
				form.Show();
			}
			finally
			{
				server.Start();
			}

			// Ui records each box as caption and text. The grid stays empty, yet all five buttons
			// are still created.
			Assert.Equal("网络错误: " + WSLayer.IV_WEBEXCEPTION_TEXT, Ui.Dialogs().First());
			Assert.Equal(0, Ui.Find<UltraGrid>(form, "UGList").Rows.Count);
			Assert.Equal(5, form.Controls.OfType<UltraButton>().Count());
			Ui.Find<UltraButton>(form, "UBClose").PerformClick();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ShowsTheIntroductionRowsAndOnTheNextStartAnAddedOne()
		{
			WriteDownloads("cached");
			frmIntroduceList form = new frmIntroduceList();
			form.Show();
			UltraGrid grid = Ui.Find<UltraGrid>(form, "UGList");
			// The three rows come from the database the server makes from schema.sql. Only the
			// name and description columns show, in display order, and DataBind leaves no row
			// active.
			Assert.Equal(new[] { "产品概览", "订单录入", "常见问题" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ResourceDesc"].Value));
			Assert.Equal(new[] { "名称", "说明" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.HeaderText));
			Assert.Null(grid.ActiveRow);
			form.Close();

			// Asking for ID 4 gives an empty table with the right schema. Adding a row and saving
			// inserts it, so a newly opened window shows it as the fourth row.
			DataSet data = WSLayer.GetIntroduceByIntroduceID("4");
			data.Tables[0].Rows.Add("4", "", "新增介绍", "");
			WSLayer.SaveIntroduce(data);
			form = new frmIntroduceList();
			form.Show();
			grid = Ui.Find<UltraGrid>(form, "UGList");
			Assert.Equal("新增介绍", grid.Rows[3].Cells["ResourceDesc"].Value);
			form.Close();
			// Deleting the row and saving again restores the three rows that other tests sharing
			// the server rely on.
			data.Tables[0].Rows[0].Delete();
			WSLayer.SaveIntroduce(data);
		}

		[Fact]
		public void DownloadsTheFilesOfTheSystemParametersAndLoadsTheAudio()
		{
			// With nothing cached, the window downloads every file. The server's placeholders are
			// tiny, so progress reads 0K / 0K.
			DeleteDownloads();
			frmIntroduceList form = new frmIntroduceList();
			form.Show();
			Label progress = Ui.Find<Label>(form, "ULProgress");
			List<string> shown = new List<string>();
			// Texts are collected from here on, so the assertion sees the whole sequence of
			// progress messages.
			progress.TextChanged += delegate { shown.Add(progress.Text); };
			AxMediaPlayer.AxMediaPlayer player = Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer");

			// The player holding the downloaded wav is taken as the end of the download. The
			// assertions below expect all three files written by then.
			Ui.Until(() => player.FileName == Temp("introduce.wav"));

			Assert.Equal(new[] { "音频文件下载中： 0K / 0K (100%)", "音频文件就绪" }, shown);
			Assert.True(Ui.Find<UltraButton>(form, "UBIntroduce").Enabled && Ui.Find<UltraButton>(form, "UBDemo").Enabled);
			foreach (string name in Downloads)
				Assert.Equal("placeholder: " + name + "\n", File.ReadAllText(Temp(name)));
			Ui.Close(form);
		}

		[Fact]
		public void ADocumentMissingOnTheServerShowsTheErrorAndLeavesItsButtonDisabled()
		{
			DeleteDownloads();
			// With the served document moved aside, the server answers 404 for it. The finally
			// puts it back for the other tests.
			string served = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "files", "introduce.doc");
			File.Move(served, served + ".away");
			try
			{
				frmIntroduceList form = new frmIntroduceList();
				form.Show();
				Ui.Until(() => Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer").FileName == Temp("introduce.wav"));

				// The 404 appears as an information box. The document's button stays disabled and
				// no file is left, while the demo document and the audio still arrive.
				Assert.Equal(new[] { "提示: The remote server returned an error: (404) Not Found." }, Ui.Dialogs());
				Assert.False(Ui.Find<UltraButton>(form, "UBIntroduce").Enabled);
				Assert.True(Ui.Find<UltraButton>(form, "UBDemo").Enabled);
				Assert.False(File.Exists(Temp("introduce.doc")));
				Ui.Close(form);
			}
			finally
			{
				File.Move(served + ".away", served);
			}
		}

		[Fact]
		public void UsesTheFilesAlreadyDownloaded()
		{
			// With everything cached, the audio is loaded by the time Show returns and no file is
			// overwritten.
			WriteDownloads("cached");
			frmIntroduceList form = new frmIntroduceList();
			form.Show();

			Assert.Equal(Temp("introduce.wav"), Ui.Find<AxMediaPlayer.AxMediaPlayer>(form, "MPlayer").FileName);
			Assert.True(Ui.Find<UltraButton>(form, "UBDemo").Enabled);
			Assert.All(Downloads, name => Assert.Equal("cached", File.ReadAllText(Temp(name))));
			form.Close();
		}

		[Fact]
		public void ClosingEndsADownloadInProgress()
		{
			DeleteDownloads();
			frmIntroduceList form = new frmIntroduceList();
			form.Show();
			// The thread is taken now so it can be joined after the window is disposed.
			Thread download = Ui.Download(form);

			// Unpumped, the download stops where it first hands a result to the window, after the document.
			Assert.True(SpinWait.SpinUntil(() => File.Exists(Temp("introduce.doc")), 5000));
			// The pause lets the thread get from writing the document to that hand-off, so the
			// close meets a download in progress.
			Thread.Sleep(300);

			Ui.Find<UltraButton>(form, "UBClose").PerformClick();

			Assert.True(form.IsDisposed);
			// The blocked thread must still end after the close, with no dialog and without
			// writing the audio file.
			Assert.True(download.Join(5000));
			Application.DoEvents();
			Assert.Empty(Ui.Dialogs());
			Assert.False(File.Exists(Temp("introduce.wav")));
		}

		[Fact]
		public void TheCodecButtonDownloadsTheInstaller()
		{
			// The installer is deleted and the other files cached, so the click starts the only
			// download. It has finished by the time PerformClick returns.
			File.Delete(Temp("codec.exe"));
			WriteDownloads("cached");
			frmIntroduceList form = new frmIntroduceList();
			form.Show();

			Ui.Find<UltraButton>(form, "UBInstallCodec").PerformClick();

			Assert.Equal("placeholder: codec.exe\n", File.ReadAllText(Temp("codec.exe")));
			form.Close();
		}
	}
}
