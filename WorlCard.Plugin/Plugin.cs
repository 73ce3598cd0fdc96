using System;
using System.Collections.Generic;
using System.Text;
using Act.UI.Core;
using Act.UI;
using Act.Framework;
using System.Drawing;
using Microsoft.Win32;
using System.IO;

namespace WorlCard.Plugin
{
	/// <summary>
	/// Host add-in that adds the scanner launch command to a menu and two toolbars after each
	/// logon. It also keeps the contact detail view on the scanner's layout and refreshes open
	/// views when the helper raises ACTRefreshLoadedViews.
	/// </summary>
	public class Plugin : IPlugin
	{
		private const string CONNECTED_MENU = "Connected Menus";
		private const string CONTACT_DETAIL_TOOLBAR = "Contact Detail Toolbar";
		private const string CONTACT_LIST_TOOLBAR = "Contact List Toolbar";

		//This is the command URN for our command bar control

		private const string m_URN = "act-ui://com.act/application/menu/tools/launchwc";
		private const string m_Text = "WorldCard -> ACT!";
		private const string m_ToolTip = "WorldCard -> ACT!";
		private ActApplication m_ActApplication;
		private Icon m_Icon;
		private ISWin32API m_Win32API;

		private string m_WorldCardPath;

		private bool bFirstLoaded;

		public Plugin()
		{
			m_Win32API = new ISWin32API();
			m_Win32API.ACTRefreshLoadedViews += new Event_ACTRefreshViews(m_Win32API_ACTRefreshLoadedViews);
		}

		public void OnLoad(Act.UI.ActApplication in_ActApplication)
		{
			try
			{
				m_WorldCardPath = GetPathFromRegistry();

				StringBuilder sb = new StringBuilder(m_WorldCardPath);
				if (sb.Length > 0)
				{
					// A separator is appended only when the registry path lacks a trailing one.
					// For example "C:\X" becomes "C:\X\48_32_24_16_256.ico".
					if (sb[sb.Length - 1] != '\\') sb.Append('\\');
					sb.Append("48_32_24_16_256.ico");
					if (File.Exists(sb.ToString()))
					{
						m_Icon = new Icon(sb.ToString());
					}
					else
					{
						m_Icon = null;
					}
				}
				else
				{
					m_Icon = null;
				}
			}
			catch
			{
				// Any failure while reading the path or loading the icon leaves m_Icon null, and
				// the buttons are then built text only.
				m_Icon = null;
			}

			m_ActApplication = in_ActApplication;
			in_ActApplication.AfterLogon += new EventHandler(AfterLogon);
			in_ActApplication.BeforeLogoff += new EventHandler(BeforeLogoff);
			in_ActApplication.ViewLoaded += new ViewEventHandler(in_ActApplication_ViewLoaded);
		}

		private void in_ActApplication_ViewLoaded(object sender, ViewEventArgs e)
		{
			// Change the layout only the first time the contact detail view is loaded
			if (!bFirstLoaded && m_ActApplication.CurrentViewName.CompareTo("Act.UI.IContactDetailView") == 0)
			{
				this.ChangeLayout();
				bFirstLoaded = true;
			}
		}


		public void OnUnLoad()
		{
			//clean up allocations
			if (m_Icon != null)
			{
				// The icon is shared by all buttons, so it is disposed only here at unload.
				m_Icon.Dispose();
			}
		}
		//This is called before ACT! logs off from the database

		private void BeforeLogoff(object sender, EventArgs e)
		{
			// The menu and both toolbars share one URN, so each removal revokes that same command
			// again.
			this.RemoveMenuItem(m_URN);
			this.RemoveToolbarItem(CONTACT_DETAIL_TOOLBAR, m_URN);
			this.RemoveToolbarItem(CONTACT_LIST_TOOLBAR, m_URN);

			// AfterLogon subscribes again at the next logon.
			m_ActApplication.ActFramework.Database.BeforeDatabaseLock -= new Act.Framework.Database.DatabaseLockHandler(BeforeDatabaseLock);
		}

		//This is called when the plugin detects that ACT! has logged into a database

		private void AfterLogon(object sender, EventArgs e)
		{
			CommandHandler commandBarControlClick = new CommandHandler(this.CommandBarControl_Click);

			// Each existing entry is removed before it is added again, so repeated logons never
			// leave duplicate menu or toolbar entries.
			if (this.MenuItemExists(m_URN))
				this.RemoveMenuItem(m_URN);
			this.AddMenuItem(m_URN, m_Text, m_ToolTip, commandBarControlClick);

			if (this.ToolbarItemExists(CONTACT_DETAIL_TOOLBAR, m_URN))
				this.RemoveToolbarItem(CONTACT_DETAIL_TOOLBAR, m_URN);
			this.AddToolbarItem(CONTACT_DETAIL_TOOLBAR, m_URN, m_Text, m_ToolTip, commandBarControlClick);

			if (this.ToolbarItemExists(CONTACT_LIST_TOOLBAR, m_URN))
				this.RemoveToolbarItem(CONTACT_LIST_TOOLBAR, m_URN);
			this.AddToolbarItem(CONTACT_LIST_TOOLBAR, m_URN, m_Text, m_ToolTip, commandBarControlClick);

			m_ActApplication.ActFramework.Database.BeforeDatabaseLock += new Act.Framework.Database.DatabaseLockHandler(BeforeDatabaseLock);
		}

		//This is called before the Database is locked (e.g. for updating)

		private void BeforeDatabaseLock(object sender, Act.Framework.Database.DatabaseLockInformation databaseLockInformation)
		{
		}

		//This is called when the user clicks on the custom command bar control
		private void CommandBarControl_Click(string Text)
		{
			// The layout is switched before the tool starts, so the detail view already shows the
			// scanner's layout when data comes back.
			ChangeLayout();
			// The host application is cast to a Windows Forms control to pass its window handle to
			// the tool.
			m_Win32API.LaunchWCExpress(((System.Windows.Forms.Control)m_ActApplication).Handle);
		}

		//Called when the Win32 helper requests a refresh of the loaded views
		void m_Win32API_ACTRefreshLoadedViews()
		{
			m_ActApplication.RefreshLoadedViews();
		}

		#region Menu/Toolbar adding routines

		private void AddMenuItem(string in_URN, string in_Text, string in_ToolTip, CommandHandler in_Handler)
		{
			// Create a CommandBarButton instance - the URN given for the control must be unique and is used to create
			// the registered command by which the host application can call us when the button is clicked on.
			// The same URN is used for both the CommandBarButton and RegisterCommand.

			CommandBarButton commandBarButton = null;
			// Without an icon the entry is text only; with one, the menu shows text and image.
			if (m_Icon == null)
			{
				commandBarButton = new CommandBarButton(in_Text,
					in_ToolTip,
					null,
					in_URN,
					m_Icon,
					CommandBarControl.ItemDisplayStyle.TextOnly,
					true);
			}
			else
			{

				commandBarButton = new CommandBarButton(in_Text,
					in_ToolTip,
					null,
					in_URN,
					m_Icon,
					CommandBarControl.ItemDisplayStyle.TextAndImage,
					true);
			}

			if (null != commandBarButton)
			{
				// Get the parent menu control from the "Connected Menus" command bar. The parent URN is derived
				// from the URN of the new item.

				CommandBarControl commandBarControl =
					m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].
					ControlCollection[GetParentControlURN(in_URN)];

				// Next step is to register our command with the application

				m_ActApplication.RegisterCommand(in_URN, in_Handler.Invoke, RegisterType.ShortMenu);

				// And finally we can add the new command to the parent menu

				commandBarControl.AddSubItem(commandBarButton);
			}
		}

		private bool MenuItemExists(string in_URN)
		{
			return (null !=
				m_ActApplication.Explorer.
				CommandBarCollection[CONNECTED_MENU].
				ControlCollection[in_URN]);
		}

		private string GetParentControlURN(string in_URN)
		{
			// Cuts the URN at its last '/'. For example ".../menu/tools/launchwc" becomes
			// ".../menu/tools". The URN must contain a '/', otherwise LastIndexOf returns -1 and
			// Substring throws.
			return in_URN.Substring(0, in_URN.LastIndexOf("/"));
		}

		private void RemoveMenuItem(string in_URN)
		{
			m_ActApplication.RevokeCommand(in_URN);

			CommandBarControl control =
				m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].
				ControlCollection[in_URN];

			m_ActApplication.Explorer.CommandBarCollection[CONNECTED_MENU].ControlCollection[GetParentControlURN(in_URN)].RemoveSubItem(control);
		}

		private void AddToolbarItem(string in_ToolbarName, string in_URN, string in_Text, string in_ToolTip, CommandHandler in_Handler)
		{
			CommandBarButton commandBarButton = null;
			// Without an icon the toolbar button shows text; with one, it shows only the image.
			if (m_Icon == null)
			{
				commandBarButton = new CommandBarButton(
					in_Text,
					in_ToolTip,
					null,
					in_URN,
					m_Icon,
					CommandBarControl.ItemDisplayStyle.TextOnly,
					true);
			}
			else
			{
				commandBarButton = new CommandBarButton(
					in_Text,
					in_ToolTip,
					null,
					in_URN,
					m_Icon,
					CommandBarControl.ItemDisplayStyle.ImageOnly,
					true);
			}

			if (null != commandBarButton)
			{
				// Register the command and add the item we created above to the ACT! toolbar
				m_ActApplication.RegisterCommand(in_URN, in_Handler.Invoke, RegisterType.ShortMenu);
				m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Add(commandBarButton);
			}
		}

		private bool ToolbarItemExists(string in_ToolbarName, string in_URN)
		{
			return m_ActApplication.Explorer.
				CommandBarCollection[in_ToolbarName].
				ControlCollection.Contains(in_URN);
		}

		private void RemoveToolbarItem(string in_ToolbarName, string in_URN)
		{
			m_ActApplication.RevokeCommand(in_URN);

			CommandBarControl commandBarControl =
				m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].
				ControlCollection[in_URN];

			m_ActApplication.Explorer.CommandBarCollection[in_ToolbarName].ControlCollection.Remove(commandBarControl);
		}

		#endregion


		#region Misc private methods

		internal static string GetPathFromRegistry()
		{
			RegistryKey hive = Registry.LocalMachine;
			RegistryKey root = hive.OpenSubKey("SOFTWARE\\WorldCard60\\Main");
			// A missing key yields an empty path, which OnLoad treats as "no icon".
			if (root == null) return string.Empty;

			try
			{
				// This looks up the value named "PATH". A missing value returns the empty default,
				// and a value that is not a string fails the cast and is caught.
				return (string)root.GetValue("PATH", string.Empty);
			}
			catch
			{
				return string.Empty;
			}
			finally
			{
				// The key is released as soon as the value is read.
				root.Close();
			}
		}

		private void ChangeLayout()
		{
			// Change default layout view
			Act.UI.Designer.Layout.UILayoutDesignerManager layoutDesignerManager = m_ActApplication.UILayoutDesignerManager;
			// Only the file name without its extension is compared, using a case-insensitive
			// suffix match.
			string fileName = Path.GetFileNameWithoutExtension(layoutDesignerManager.GetCurrentLayout(LayoutDesigner.LayoutType.Contact).fileName);
			// Only change if the current layout is not World Card
			if (!fileName.EndsWith("WorldCard", StringComparison.CurrentCultureIgnoreCase))
			{
				// Walk the available layouts to find the WorldCard layout
				LayoutDesigner.LayoutFileInfo[] availableLayouts = layoutDesignerManager.GetAvailableLayouts(LayoutDesigner.LayoutType.Contact);
				for (int i = 0; i < availableLayouts.Length; i++)
				{
					if (Path.GetFileNameWithoutExtension(availableLayouts[i].fileName).EndsWith("WorldCard", StringComparison.CurrentCultureIgnoreCase))
					{
						// Set the layout found
						layoutDesignerManager.SetCurrentLayout(availableLayouts[i]);
						// The first available layout whose name ends with the suffix wins, and the
						// rest are ignored.
						return;
					}
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Raised by the helper with no arguments; the handler only refreshes the loaded views.
	/// </summary>
	public delegate void Event_ACTRefreshViews();
}
