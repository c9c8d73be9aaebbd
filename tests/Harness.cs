using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DormeVan.WinIntroduce.Tests
{
	/// <summary>The stand-in server at the address that the tests' App.config names, with a new database.</summary>
	public class Server : IDisposable
	{
		public static readonly string Url = new Uri(ConfigurationManager.AppSettings["ServiceUri"]).GetLeftPart(UriPartial.Authority) + "/";
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "introduce-tests-" + Guid.NewGuid().ToString("N"));
		private Process process;

		public Server()
		{
			Ui.OpenDisplay();
			// As on Windows under a debugger: a control worked from a thread other than its own throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			// Under Mono the first web-service proxy puts System.Web's configuration in place, which in
			// the test host (it has no entry assembly) finds no appSettings; the program has one.
			FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			object clientSystem = system.GetValue(null);
			new WebService.ServiceWse().Dispose();
			system.SetValue(null, clientSystem);
			Directory.CreateDirectory(Folder);
			Start();
		}

		public void Start()
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "IntroduceServer.exe " + Url + " " + Path.Combine(Folder, "introduce.db"));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			process = Process.Start(start);
			process.StandardOutput.ReadLine();
		}

		public void Stop()
		{
			process.Kill();
			process.WaitForExit();
		}

		public void Dispose()
		{
			Stop();
			Directory.Delete(Folder, true);
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<Server>
	{
	}

	/// <summary>
	/// Works the windows as a user would: pumps their messages, and answers every message box that
	/// opens, on any thread, with OK, keeping its caption and text.
	/// </summary>
	public static class Ui
	{
		private static readonly List<string> dialogs = new List<string>();
		private static readonly HashSet<Form> answered = new HashSet<Form>();
		private static readonly FieldInfo dialogText = typeof(MessageBox).Assembly
			.GetType("System.Windows.Forms.MessageBox+MessageBoxForm").GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
		private static readonly System.Threading.Timer watcher = new System.Threading.Timer(Answer, null, 100, 100);

		/// <summary>
		/// Connects Windows Forms to the display before any test, trying again for a while. Under Mono a
		/// first connection made just after a test stopped the server now and then failed, and the
		/// failure, kept by a type initializer, failed every window of the run.
		/// </summary>
		public static void OpenDisplay()
		{
			MethodInfo connect = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetMethod("GetInstance");
			for (int attempt = 1; ; attempt++)
				try
				{
					connect.Invoke(null, null);
					return;
				}
				catch (TargetInvocationException) when (attempt < 20)
				{
					Thread.Sleep(250);
				}
		}

		/// <summary>The dialogs answered since the last call, as "caption: text".</summary>
		public static List<string> Dialogs()
		{
			lock (dialogs)
			{
				List<string> seen = dialogs.ToList();
				dialogs.Clear();
				return seen;
			}
		}

		public static void Until(Func<bool> done)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		/// <summary>The window's download thread, null where none was started.</summary>
		public static Thread Download(Form form)
		{
			return (Thread)form.GetType().GetField("thrDownload", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		/// <summary>Waits for the window's download thread, which works the window's controls itself, before the window closes.</summary>
		public static void Close(Form form)
		{
			Thread download = Download(form);
			Assert.True(download == null || download.Join(20000), "download still running");
			form.Close();
		}

		private static void Answer(object state)
		{
			List<Form> open;
			try
			{
				open = Application.OpenForms.Cast<Form>().ToList();
			}
			catch (InvalidOperationException)
			{
				return; // a window opened or closed meanwhile: the next tick looks again
			}
			lock (dialogs)
			{
				foreach (Form box in open)
					if (dialogText.DeclaringType.IsInstanceOfType(box) && box.IsHandleCreated && answered.Add(box))
					{
						dialogs.Add(box.Text + ": " + dialogText.GetValue(box));
						box.BeginInvoke(new MethodInvoker(box.Close));
					}
			}
		}
	}
}
