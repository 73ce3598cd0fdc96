using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WorlCard.Plugin
{
	/// <summary>
	/// Starts the scanner program for the plug-in and raises ACTRefreshLoadedViews when it exits,
	/// so that what it wrote into the database shows.
	/// </summary>
	public class ISWin32API
	{
		private const string m_ProgramName = "WCExpress.exe";

		public event Event_ACTRefreshViews ACTRefreshLoadedViews;

		public ISWin32API()
		{
		}

		// Starts the scanner program from its registered folder with the owner window handle as its
		// argument. Without a registered folder or the program in it, nothing starts.
		public void LaunchWCExpress(IntPtr ownerHandle)
		{
			string folder = Plugin.GetPathFromRegistry();
			if (folder.Length == 0)
				return;

			string program = Path.Combine(folder, m_ProgramName);
			if (!File.Exists(program))
				return;

			Process process = new Process();
			process.StartInfo.FileName = program;
			process.StartInfo.Arguments = ownerHandle.ToInt64().ToString();
			process.StartInfo.UseShellExecute = false;
			// The exit is reported on the owner window's thread, where the views live.
			process.SynchronizingObject = Control.FromHandle(ownerHandle);
			process.EnableRaisingEvents = true;
			process.Exited += new EventHandler(Process_Exited);
			process.Start();
		}

		private void Process_Exited(object sender, EventArgs e)
		{
			((Process)sender).Dispose();
			if (ACTRefreshLoadedViews != null)
				ACTRefreshLoadedViews();
		}
	}
}
