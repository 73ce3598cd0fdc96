/*
 * Drives the WorldCard plug-in inside an ActApplication. Each test writes its own PAD file, sets
 * or clears the scanner's registry entry, loads the plug-in with OnLoad and logs on, then checks
 * the command bars, the contact layout and view reloads. Dispose unloads the plug-in and disposes
 * the application. The ViewLoaded handler counts reloads and records the thread they run on, and
 * RunCommandAndWaitForRefresh polls that count while pumping messages, so a refresh caused by the
 * scanner's exit is seen on the test's own thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using Microsoft.Win32;
using WorlCard.Plugin;
using Xunit;

// The plug-in's tests create windows; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The plug-in's jobs, run through Plugin in the stand-in ACT! application. The scanner program
	/// stand-in and its icon lie in the tests' own folder.
	/// </summary>
	public class PluginTests : IDisposable
	{
		/// <summary>
		/// The command's URN sits under the tools menu's URN, and the plug-in's menu item is found
		/// inside that tools entry.
		/// </summary>
		private const string m_ToolsURN = "act-ui://com.act/application/menu/tools";
		private const string m_URN = m_ToolsURN + "/launchwc";
		private const string m_DetailView = "Act.UI.IContactDetailView";
		/// <summary>
		/// The tests' output folder holds the scanner program and its icon, so registering this
		/// folder makes a scanner available.
		/// </summary>
		private static readonly string m_ScannerFolder = AppDomain.CurrentDomain.BaseDirectory;

		private string m_PadFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pad");
		private ActApplication m_ActApplication = new ActApplication();
		private Plugin m_Plugin = new Plugin();
		/// <summary>
		/// Incremented by the ViewLoaded handler and compared before and after a command to detect
		/// a refresh.
		/// </summary>
		private int m_ViewLoads;
		private int m_ViewLoadThread;

		public PluginTests()
		{
			File.WriteAllText(m_PadFile, "<PADFile/>");
			m_ActApplication.ViewLoaded += delegate
			{
				m_ViewLoads++;
				m_ViewLoadThread = Thread.CurrentThread.ManagedThreadId;
			};
		}

		public void Dispose()
		{
			m_Plugin.OnUnLoad();
			m_ActApplication.Dispose();
			File.Delete(m_PadFile);
		}

		#region helpers

		// Registers the scanner program's folder as its installer would; null leaves none.
		private static void Register(string folder)
		{
			// The whole key tree is deleted first, without an error if it is absent, so a
			// registration left by an earlier test cannot carry over.
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\WorldCard60", false);
			if (folder != null)
				Registry.LocalMachine.CreateSubKey("SOFTWARE\\WorldCard60\\Main").SetValue("PATH", folder);
		}

		private void LoadAndLogOn(string folder)
		{
			Register(folder);
			// OnLoad comes before LogOn; the logon and logoff tests show that the bar entries and
			// the command follow the session.
			m_Plugin.OnLoad(m_ActApplication);
			m_ActApplication.LogOn(m_PadFile, "Tester", "");
		}

		// The plug-in's entries on a bar: the tools menu's items, or a toolbar's buttons.
		private CommandBarControlCollection Entries(string bar)
		{
			CommandBarControlCollection controls = m_ActApplication.Explorer.CommandBarCollection[bar].ControlCollection;
			// On Connected Menus the plug-in's item is nested under the tools menu, so that menu's
			// children are returned; the toolbars hold their buttons directly.
			return bar == "Connected Menus" ? controls[m_ToolsURN].ControlCollection : controls;
		}

		private string CurrentLayout()
		{
			// Only the layout file's base name is compared, for example Contact or
			// Contact_WorldCard.
			return Path.GetFileNameWithoutExtension(m_ActApplication.UILayoutDesignerManager.GetCurrentLayout(LayoutDesigner.LayoutType.Contact).fileName);
		}

		// Runs the command on a loaded view and pumps the window's messages until a refresh
		// reloads the view or the time runs out.
		private bool RunCommandAndWaitForRefresh(int milliseconds)
		{
			m_ActApplication.ShowView("Act.UI.IContactListView");
			int loads = m_ViewLoads;
			Assert.True(m_ActApplication.RunCommand(m_URN));
			// Polls in 20 ms steps, so 10000 ms allows up to 500 rounds. DoEvents lets queued
			// window messages run on this thread, which is where the refresh is expected to
			// arrive.
			for (int waited = 0; waited < milliseconds && m_ViewLoads == loads; waited += 20)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return m_ViewLoads > loads;
		}

		#endregion

		#region the jobs

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void OnLoadGivesTheEntriesTheRegisteredIconOrTextOnly(bool registered)
		{
			// With a registered folder the entries carry its icon: text and image on the menu,
			// image only on the toolbar. Without a registration both fall back to text only.
			LoadAndLogOn(registered ? m_ScannerFolder : null);
			CommandBarButton menuEntry = (CommandBarButton)Entries("Connected Menus")[0];
			CommandBarButton toolbarButton = (CommandBarButton)Entries("Contact List Toolbar")[0];
			Assert.Equal(registered, menuEntry.Icon != null);
			Assert.Equal(registered ? CommandBarControl.ItemDisplayStyle.TextAndImage : CommandBarControl.ItemDisplayStyle.TextOnly, menuEntry.DisplayStyle);
			Assert.Equal(registered ? CommandBarControl.ItemDisplayStyle.ImageOnly : CommandBarControl.ItemDisplayStyle.TextOnly, toolbarButton.DisplayStyle);
		}

		[Fact]
		public void LogonAddsOneEntryToEachBarAndRegistersTheCommand()
		{
			LoadAndLogOn(null);
			// A second LogOn must not add a second entry, so each bar still holds exactly one.
			m_ActApplication.LogOn(m_PadFile, "Tester", "");
			foreach (string bar in new string[] { "Connected Menus", "Contact Detail Toolbar", "Contact List Toolbar" })
			{
				Assert.Single(Entries(bar));
				Assert.Equal("WorldCard -> ACT!", Entries(bar)[0].Text);
			}
			Assert.True(m_ActApplication.RunCommand(m_URN));
		}

		[Fact]
		public void LogoffRemovesTheEntriesAndRevokesTheCommand()
		{
			LoadAndLogOn(null);
			m_ActApplication.LogOff();
			foreach (string bar in new string[] { "Connected Menus", "Contact Detail Toolbar", "Contact List Toolbar" })
				Assert.Empty(Entries(bar));
			// After LogOff the command is no longer registered, so running it fails.
			Assert.False(m_ActApplication.RunCommand(m_URN));
		}

		[Fact]
		public void TheCommandSwitchesTheLayoutAndTheScannerExitRefreshesTheViews()
		{
			LoadAndLogOn(m_ScannerFolder);
			Assert.Equal("Contact", CurrentLayout());
			// The command switches the contact layout to Contact_WorldCard and starts the scanner.
			// The scanner's exit triggers a reload on the test's thread, and the list view remains
			// current.
			Assert.True(RunCommandAndWaitForRefresh(10000));
			Assert.Equal("Contact_WorldCard", CurrentLayout());
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, m_ViewLoadThread);
			Assert.Equal("Act.UI.IContactListView", m_ActApplication.CurrentViewName);
		}

		[Fact]
		public void OnlyTheFirstContactDetailViewLoadSwitchesTheLayout()
		{
			LoadAndLogOn(null);
			LayoutDesigner.LayoutFileInfo defaultLayout = m_ActApplication.UILayoutDesignerManager.GetCurrentLayout(LayoutDesigner.LayoutType.Contact);
			m_ActApplication.ShowView("Act.UI.IContactListView");
			Assert.Equal("Contact", CurrentLayout());
			// The first detail view load switches the layout to Contact_WorldCard. After the
			// default layout is set back, a second detail view load leaves it unchanged.
			m_ActApplication.ShowView(m_DetailView);
			Assert.Equal("Contact_WorldCard", CurrentLayout());

			m_ActApplication.UILayoutDesignerManager.SetCurrentLayout(defaultLayout);
			m_ActApplication.ShowView(m_DetailView);
			Assert.Equal("Contact", CurrentLayout());
		}

		#endregion

		#region the branches

		[Fact]
		public void ACurrentLayoutWithTheSuffixStays()
		{
			LoadAndLogOn(null);
			// When a layout with the suffix is already current, the command keeps that same object
			// instead of switching.
			LayoutDesigner.LayoutFileInfo worldCard = m_ActApplication.UILayoutDesignerManager.GetAvailableLayouts(LayoutDesigner.LayoutType.Contact)[1];
			m_ActApplication.UILayoutDesignerManager.SetCurrentLayout(worldCard);
			Assert.True(m_ActApplication.RunCommand(m_URN));
			Assert.Same(worldCard, m_ActApplication.UILayoutDesignerManager.GetCurrentLayout(LayoutDesigner.LayoutType.Contact));
		}

		[Fact]
		public void NoRegisteredScannerStartsNothing()
		{
			LoadAndLogOn(null);
			// With no registration, or with the temp folder registered in its place, the command
			// starts nothing and no refresh arrives within a second.
			Assert.False(RunCommandAndWaitForRefresh(1000));
			Register(Path.GetTempPath());
			Assert.False(RunCommandAndWaitForRefresh(1000));
		}

		#endregion
	}
}
