using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using Microsoft.Win32;

namespace PluginExample
{
	/// <summary>
	/// Does the ACT! application's part for the plug-in: loads it, logs on, shows the contact
	/// detail view, runs its command, waits for the refresh, logs off and unloads it.
	/// </summary>
	public class Program
	{
		private static ActApplication m_ActApplication;
		private static int m_ViewLoads;

		public static int Main()
		{
			// Register the scanner program's folder, as its installer would.
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\WorldCard60\\Main"))
			{
				key.SetValue("PATH", folder);
			}
			Console.WriteLine("Registered the scanner folder {0}", folder);

			m_ActApplication = new ActApplication();
			m_ActApplication.ViewLoaded += delegate { m_ViewLoads++; Console.WriteLine("View loaded: {0}", m_ActApplication.CurrentViewName); };
			WorlCard.Plugin.Plugin plugin = new WorlCard.Plugin.Plugin();
			plugin.OnLoad(m_ActApplication);

			m_ActApplication.LogOn(Path.Combine(folder, "Contacts.pad"), "Scanner", "");
			Console.WriteLine("Logged on.");
			PrintEntries();

			PrintLayout("before");
			m_ActApplication.ShowView("Act.UI.IContactDetailView");
			PrintLayout("after the contact detail view loaded");

			// Click the button on the contact detail toolbar, then wait for the refresh.
			CommandBarControl button = m_ActApplication.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection[0];
			int loads = m_ViewLoads;
			Console.WriteLine("Running {0}; the window handle is {1}", button.URN, m_ActApplication.Handle);
			m_ActApplication.RunCommand(button.URN);
			for (int i = 0; i < 500 && m_ViewLoads == loads; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Console.WriteLine(m_ViewLoads > loads ? "Refreshed after the scanner program exited." : "No refresh came.");

			m_ActApplication.LogOff();
			Console.WriteLine("Logged off.");
			PrintEntries();
			plugin.OnUnLoad();
			return m_ViewLoads > loads ? 0 : 1;
		}

		private static void PrintLayout(string when)
		{
			Console.WriteLine("Contact layout {0}: {1}", when, Path.GetFileName(m_ActApplication.UILayoutDesignerManager.GetCurrentLayout(LayoutDesigner.LayoutType.Contact).fileName));
		}

		// Prints each bar's plug-in entries: the tools menu's items and the toolbars' buttons.
		private static void PrintEntries()
		{
			foreach (string bar in new string[] { "Connected Menus", "Contact Detail Toolbar", "Contact List Toolbar" })
			{
				CommandBarControlCollection controls = m_ActApplication.Explorer.CommandBarCollection[bar].ControlCollection;
				if (bar == "Connected Menus")
					controls = controls["act-ui://com.act/application/menu/tools"].ControlCollection;
				Console.WriteLine("{0}: {1} entries", bar, controls.Count);
				foreach (CommandBarButton button in controls)
					Console.WriteLine("  {0} ({1})", button.Text, button.DisplayStyle);
			}
		}
	}
}
