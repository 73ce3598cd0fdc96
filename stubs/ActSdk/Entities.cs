// Stand-in for the ACT! SDK's entity field access, which can't be had here: the Fields[name, true]
// indexer of a contact, writing through the column's descriptor.
using Act.Framework.Contacts;

namespace Act.Framework.Entities
{
	public class EntityFields
	{
		private Contact m_Contact;
		private ContactManager m_Manager;

		internal EntityFields(Contact contact, ContactManager manager)
		{
			m_Contact = contact;
			m_Manager = manager;
		}

		public object this[string name, bool isQualifiedName]
		{
			set { m_Manager.GetContactFieldDescriptor(name, isQualifiedName).SetValue(m_Contact, value); }
		}
	}
}
