// Stand-in for the ACT! SDK's contact list, which can't be had here: a read-only list of the
// contacts a query gave.
using System.Collections.Generic;
using Act.Framework.Contacts;

namespace Act.Shared.Collections
{
	public class ContactList
	{
		private List<Contact> m_Contacts;

		internal ContactList(List<Contact> contacts)
		{
			m_Contacts = contacts;
		}

		public int Count
		{
			get { return m_Contacts.Count; }
		}

		public Contact this[int index]
		{
			get { return m_Contacts[index]; }
		}
	}
}
