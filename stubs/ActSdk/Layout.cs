// Stand-in for the ACT! application's layout designer, which can't be had here: the contact
// layouts are the files of a layouts folder, and the first of them is current at the start.
using System;
using System.IO;

namespace Act.UI
{
	public static class LayoutDesigner
	{
		public enum LayoutType
		{
			Contact
		}

		public class LayoutFileInfo
		{
			public string fileName;
		}
	}
}

namespace Act.UI.Designer.Layout
{
	public class UILayoutDesignerManager
	{
		private string m_Folder;
		private LayoutDesigner.LayoutFileInfo m_CurrentLayout;

		public UILayoutDesignerManager(string folder)
		{
			m_Folder = folder;
			m_CurrentLayout = GetAvailableLayouts(LayoutDesigner.LayoutType.Contact)[0];
		}

		public LayoutDesigner.LayoutFileInfo GetCurrentLayout(LayoutDesigner.LayoutType layoutType)
		{
			return m_CurrentLayout;
		}

		// The layout files, in name order.
		public LayoutDesigner.LayoutFileInfo[] GetAvailableLayouts(LayoutDesigner.LayoutType layoutType)
		{
			string[] files = Directory.GetFiles(m_Folder);
			Array.Sort(files, StringComparer.Ordinal);
			return Array.ConvertAll(files, file => new LayoutDesigner.LayoutFileInfo { fileName = file });
		}

		public void SetCurrentLayout(LayoutDesigner.LayoutFileInfo layout)
		{
			m_CurrentLayout = layout;
		}
	}
}
