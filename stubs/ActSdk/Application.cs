// Stand-in for the ACT! application, which can't be had here: a window holding the framework,
// the command bars and the contact layouts. Beside the members that the plug-in calls, it has the
// host's own part that an example needs: logging on and off, showing a view and running a
// registered command as a click does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Act.UI.Core;
using Act.UI.Designer.Layout;

namespace Act.UI
{
	public delegate void ViewEventHandler(object sender, ViewEventArgs e);

	public class ViewEventArgs : EventArgs
	{
	}

	public class Explorer
	{
		private Dictionary<string, CommandBarControl> m_CommandBarCollection = new Dictionary<string, CommandBarControl>();

		// The command bars by name.
		public Dictionary<string, CommandBarControl> CommandBarCollection
		{
			get { return m_CommandBarCollection; }
		}
	}

	public class ActApplication : Form
	{
		#region private members

		private Act.Framework.ActFramework m_ActFramework = new Act.Framework.ActFramework();
		private Explorer m_Explorer = new Explorer();
		private UILayoutDesignerManager m_UILayoutDesignerManager = new UILayoutDesignerManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Layouts"));
		private Dictionary<string, CommandHandler> m_Commands = new Dictionary<string, CommandHandler>();	// Registered commands by URN.
		private string m_CurrentViewName;

		#endregion

		public ActApplication()
		{
			CommandBarControl menus = new CommandBarControl("Connected Menus", null);
			menus.AddSubItem(new CommandBarControl("Tools", "act-ui://com.act/application/menu/tools"));
			m_Explorer.CommandBarCollection.Add(menus.Text, menus);
			m_Explorer.CommandBarCollection.Add("Contact Detail Toolbar", new CommandBarControl("Contact Detail Toolbar", null));
			m_Explorer.CommandBarCollection.Add("Contact List Toolbar", new CommandBarControl("Contact List Toolbar", null));
		}

		public event EventHandler AfterLogon;
		public event EventHandler BeforeLogoff;
		public event ViewEventHandler ViewLoaded;

		public Act.Framework.ActFramework ActFramework
		{
			get { return m_ActFramework; }
		}

		public Explorer Explorer
		{
			get { return m_Explorer; }
		}

		public UILayoutDesignerManager UILayoutDesignerManager
		{
			get { return m_UILayoutDesignerManager; }
		}

		public string CurrentViewName
		{
			get { return m_CurrentViewName; }
		}

		public void RegisterCommand(string urn, CommandHandler handler, RegisterType registerType)
		{
			m_Commands[urn] = handler;
		}

		public void RevokeCommand(string urn)
		{
			m_Commands.Remove(urn);
		}

		// Reloads the current view.
		public void RefreshLoadedViews()
		{
			if (m_CurrentViewName != null)
				ShowView(m_CurrentViewName);
		}

		#region The host's own part

		public void LogOn(string padFile, string userName, string password)
		{
			m_ActFramework.LogOn(padFile, userName, password);
			if (AfterLogon != null)
				AfterLogon(this, EventArgs.Empty);
		}

		public void LogOff()
		{
			if (BeforeLogoff != null)
				BeforeLogoff(this, EventArgs.Empty);
			m_ActFramework.LogOff();
		}

		public void ShowView(string viewName)
		{
			m_CurrentViewName = viewName;
			if (ViewLoaded != null)
				ViewLoaded(this, new ViewEventArgs());
		}

		// Runs the command registered under the URN, as a click on its control does; false when
		// none is.
		public bool RunCommand(string urn)
		{
			CommandHandler handler;
			if (!m_Commands.TryGetValue(urn, out handler))
				return false;
			handler(urn);
			return true;
		}

		#endregion
	}
}
