// Stand-in for the ACT! application's plug-in and command bar types, which can't be had here. A
// command bar is a control whose sub-items are the bar's controls. Only the members that the
// plug-in calls are here, with what the host needs to show them.
using System.Collections.Generic;
using System.Drawing;

namespace Act.UI.Core
{
	public interface IPlugin
	{
		void OnLoad(ActApplication in_ActApplication);
		void OnUnLoad();
	}

	public delegate void CommandHandler(string text);

	public enum RegisterType
	{
		ShortMenu
	}

	public class CommandBarControl
	{
		public enum ItemDisplayStyle
		{
			TextOnly,
			ImageOnly,
			TextAndImage
		}

		private string m_Text;
		private string m_URN;
		private CommandBarControlCollection m_ControlCollection = new CommandBarControlCollection();

		public CommandBarControl(string text, string urn)
		{
			m_Text = text;
			m_URN = urn;
		}

		public string Text
		{
			get { return m_Text; }
		}

		public string URN
		{
			get { return m_URN; }
		}

		// The sub-items: a menu's entries, or a bar's controls.
		public CommandBarControlCollection ControlCollection
		{
			get { return m_ControlCollection; }
		}

		public void AddSubItem(CommandBarControl control)
		{
			m_ControlCollection.Add(control);
		}

		public void RemoveSubItem(CommandBarControl control)
		{
			m_ControlCollection.Remove(control);
		}
	}

	public class CommandBarButton : CommandBarControl
	{
		private Icon m_Icon;
		private ItemDisplayStyle m_DisplayStyle;

		public CommandBarButton(string text, string toolTip, string category, string urn, Icon icon, ItemDisplayStyle displayStyle, bool enabled)
			: base(text, urn)
		{
			m_Icon = icon;
			m_DisplayStyle = displayStyle;
		}

		public Icon Icon
		{
			get { return m_Icon; }
		}

		public ItemDisplayStyle DisplayStyle
		{
			get { return m_DisplayStyle; }
		}
	}

	public class CommandBarControlCollection : List<CommandBarControl>
	{
		// The control with this URN, among the sub-items too; null when there is none.
		public CommandBarControl this[string urn]
		{
			get
			{
				foreach (CommandBarControl control in this)
				{
					if (control.URN == urn)
						return control;
					CommandBarControl subItem = control.ControlCollection[urn];
					if (subItem != null)
						return subItem;
				}
				return null;
			}
		}

		public bool Contains(string urn)
		{
			return this[urn] != null;
		}
	}
}
