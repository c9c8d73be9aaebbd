// Stand-in for the Windows Media Player ActiveX control (AxMediaPlayer and the MediaPlayer interop
// types), which needs COM and a renderer. It decodes nothing: it shows as text the file it holds,
// its display size and whether it plays, and a Play() ends its stream at once, raising EndOfStream
// afterwards through the message loop.
using System.ComponentModel;
using System.Windows.Forms;
using MediaPlayer;

namespace MediaPlayer
{
	public enum ReadyStateConstants { mpReadyStateUninitialized, mpReadyStateComplete }

	public enum MPDisplaySizeConstants { mpDefaultSize, mpFullScreen }
}

namespace AxMediaPlayer
{
	public delegate void _MediaPlayerEvents_ReadyStateChangeEventHandler(object sender, _MediaPlayerEvents_ReadyStateChangeEvent e);

	public delegate void _MediaPlayerEvents_EndOfStreamEventHandler(object sender, _MediaPlayerEvents_EndOfStreamEvent e);

	public class _MediaPlayerEvents_ReadyStateChangeEvent
	{
		public ReadyStateConstants readyState;

		public _MediaPlayerEvents_ReadyStateChangeEvent(ReadyStateConstants readyState)
		{
			this.readyState = readyState;
		}
	}

	public class _MediaPlayerEvents_EndOfStreamEvent
	{
	}

	public class AxMediaPlayer : Label, ISupportInitialize
	{
		private string fileName = "";
		private MPDisplaySizeConstants displaySize;
		private bool playing;

		public event _MediaPlayerEvents_ReadyStateChangeEventHandler ReadyStateChange;
		public event _MediaPlayerEvents_EndOfStreamEventHandler EndOfStream;

		public AxMediaPlayer()
		{
			BorderStyle = BorderStyle.FixedSingle;
			ShowState();
		}

		public AxHost.State OcxState { get; set; }

		public string FileName
		{
			get { return fileName; }
			set
			{
				fileName = value;
				playing = false;
				ShowState();
				if (ReadyStateChange != null)
					ReadyStateChange(this, new _MediaPlayerEvents_ReadyStateChangeEvent(ReadyStateConstants.mpReadyStateComplete));
			}
		}

		public MPDisplaySizeConstants DisplaySize
		{
			get { return displaySize; }
			set { displaySize = value; ShowState(); }
		}

		public void Play()
		{
			playing = true;
			ShowState();
			BeginInvoke(new MethodInvoker(EndStream));
		}

		public void Stop()
		{
			playing = false;
			ShowState();
		}

		private void EndStream()
		{
			Stop();
			if (EndOfStream != null)
				EndOfStream(this, new _MediaPlayerEvents_EndOfStreamEvent());
		}

		private void ShowState()
		{
			Text = "[媒体播放器] " + fileName + "  " + displaySize + "  " + (playing ? "播放中" : "已停止");
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
