// Stand-in for the ACT! SDK's framework object, which can't be had here. It keeps each PAD
// file's contacts in memory for the life of the process and knows only the members that the
// contacts library and the plug-in call.
using System;
using System.Collections.Generic;
using System.IO;
using Act.Framework.Contacts;

namespace Act.Framework
{
	public class ActFramework
	{
		#region private members

		// Saved contacts of each PAD file, keyed by the file's full path.
		private static Dictionary<string, Dictionary<Guid, Contact>> s_Databases = new Dictionary<string, Dictionary<Guid, Contact>>();

		private Dictionary<Guid, Contact> m_Store;	// Saved contacts of the logged-on database.
		private string m_UserName;					// Logged-on user.
		private ContactManager m_Contacts;
		private Act.Framework.Database.DatabaseManager m_Database = new Act.Framework.Database.DatabaseManager();

		#endregion

		public ActFramework()
		{
			m_Contacts = new ContactManager(this);
		}

		public bool IsLoggedOn
		{
			get { return m_Store != null; }
		}

		public ContactManager Contacts
		{
			get { return m_Contacts; }
		}

		public Act.Framework.Database.DatabaseManager Database
		{
			get { return m_Database; }
		}

		public void LogOn(string padFile, string userName, string password)
		{
			// The PAD file names the database; there is nothing to open without it.
			if (!File.Exists(padFile))
				throw new FileNotFoundException(string.Format("The PAD file {0} was not found.", padFile), padFile);

			string key = Path.GetFullPath(padFile);
			Dictionary<Guid, Contact> store;
			if (!s_Databases.TryGetValue(key, out store))
			{
				store = new Dictionary<Guid, Contact>();
				s_Databases[key] = store;
			}
			m_Store = store;
			m_UserName = userName;

			// Each user gets a My Record contact at the first logon, created by that user.
			foreach (Contact contact in store.Values)
			{
				if (contact.ContactType == ContactType.MyRecord && userName.Equals(contact.GetValue("TBL_CONTACT.CREATEUSERNAME")))
					return;
			}
			Contact myRecord = new Contact(m_Contacts, ContactType.MyRecord);
			myRecord.FullName = userName;
			myRecord.Update();
		}

		public void LogOff()
		{
			m_Store = null;
			m_UserName = null;
		}

		#region Access for the contact manager

		// The saved contacts; contact calls throw while nobody is logged on.
		internal Dictionary<Guid, Contact> Store
		{
			get
			{
				if (m_Store == null)
					throw new InvalidOperationException("Not logged on to a database.");
				return m_Store;
			}
		}

		internal string UserName
		{
			get { return m_UserName; }
		}

		#endregion
	}
}
