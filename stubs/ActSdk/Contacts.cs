// Stand-in for the ACT! SDK's contact classes, which can't be had here: a contact manager over the
// logged-on database's saved contacts, the contacts it hands out, and the descriptors of their
// columns. Only the members that the contacts library calls are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
	public enum ContactType
	{
		Person,
		MyRecord
	}

	public class ContactManager
	{
		private ActFramework m_Framework;

		internal ContactManager(ActFramework framework)
		{
			m_Framework = framework;
		}

		// A new person contact with a fresh ID; nothing is saved until its Update.
		public Contact CreateContact()
		{
			// Reading the store throws while nobody is logged on.
			Dictionary<Guid, Contact> store = m_Framework.Store;
			return new Contact(this, ContactType.Person);
		}

		// All saved contacts, as fresh copies. The stand-in keeps no sort order of its own.
		public ContactList GetContacts(object sortCriteria)
		{
			return GetContactsByID(sortCriteria, m_Framework.Store.Keys.ToArray());
		}

		// Fresh copies of the saved contacts among the given IDs; unknown IDs are left out.
		public ContactList GetContactsByID(object sortCriteria, Guid[] ids)
		{
			Dictionary<Guid, Contact> store = m_Framework.Store;
			List<Contact> contacts = new List<Contact>();
			foreach (Guid id in ids)
			{
				Contact saved;
				if (store.TryGetValue(id, out saved))
					contacts.Add(new Contact(saved));
			}
			return new ContactList(contacts);
		}

		public void DeleteContact(Contact contact)
		{
			m_Framework.Store.Remove(contact.ID);
		}

		// The descriptor of a qualified column name such as TBL_CONTACT.JOBTITLE.
		public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool isQualifiedName)
		{
			return ContactFieldDescriptor.Find(name);
		}

		// Saves a new or an existing contact, filling the columns the host keeps itself.
		internal void Save(Contact contact)
		{
			Dictionary<Guid, Contact> store = m_Framework.Store;
			DateTime now = DateTime.Now;
			if (!store.ContainsKey(contact.ID))
			{
				contact.SetValue("TBL_CONTACT.CREATEUSERNAME", m_Framework.UserName);
				contact.SetValue("TBL_CONTACT.CREATEDATE", now);
			}
			contact.SetValue("TBL_CONTACT.EDITUSERNAME", m_Framework.UserName);
			contact.SetValue("TBL_CONTACT.EDITDATE", now);
			contact.SetValue("VWT_CONTACTACCESS.ACCESS_LEVEL", true.Equals(contact.GetValue("TBL_CONTACT.ISPRIVATE")) ? "Private" : "Public");
			store[contact.ID] = new Contact(contact);
		}
	}

	public class Contact
	{
		private ContactManager m_Manager;
		private Guid m_ID;
		private ContactType m_ContactType;
		private Dictionary<string, object> m_Values;	// Column values by qualified name; unset ones are absent.

		internal Contact(ContactManager manager, ContactType contactType)
		{
			m_Manager = manager;
			m_ID = Guid.NewGuid();
			m_ContactType = contactType;
			m_Values = new Dictionary<string, object>();
		}

		// A copy that shares nothing with the source, as a new read from the database would.
		internal Contact(Contact source)
		{
			m_Manager = source.m_Manager;
			m_ID = source.m_ID;
			m_ContactType = source.m_ContactType;
			m_Values = new Dictionary<string, object>(source.m_Values);
		}

		public Guid ID
		{
			get { return m_ID; }
		}

		public ContactType ContactType
		{
			get { return m_ContactType; }
		}

		public string FullName
		{
			get { return (string)GetValue("TBL_CONTACT.FULLNAME"); }
			set { SetValue("TBL_CONTACT.FULLNAME", value); }
		}

		public string Company
		{
			get { return (string)GetValue("TBL_CONTACT.COMPANYNAME"); }
			set { SetValue("TBL_CONTACT.COMPANYNAME", value); }
		}

		public EntityFields Fields
		{
			get { return new EntityFields(this, m_Manager); }
		}

		public void Update()
		{
			m_Manager.Save(this);
		}

		internal object GetValue(string column)
		{
			object value;
			m_Values.TryGetValue(column, out value);
			return value;
		}

		internal void SetValue(string column, object value)
		{
			if (value == null)
				m_Values.Remove(column);
			else
				m_Values[column] = value;
		}
	}

	public class ContactFieldDescriptor
	{
		#region The contact columns

		private static readonly string[] s_DateColumns = { "BIRTHDATE", "CREATEDATE", "EDITDATE", "LASTATTEMPTDATE", "LASTEMAILDATE", "LASTLETTERDATE", "LASTMEETDATE", "LASTREACHDATE" };
		private static readonly string[] s_BoolColumns = { "ISIMPORTED", "ISPRIVATE" };
		private static readonly string[] s_StringColumns =
		{
			"FULLNAME", "COMPANYNAME", "FIRSTNAME", "MIDDLENAME", "LASTNAME", "NAMEPREFIX", "NAMESUFFIX", "SALUTATION", "SPOUSENAME",
			"JOBTITLE", "DEPARTMENT", "CATEGORY", "REFERREDBY", "LASTRESULTS", "CREATEUSERNAME", "EDITUSERNAME", "MANAGERUSERNAME",
			"BUSINESS_LINE1", "BUSINESS_LINE2", "BUSINESS_LINE3", "BUSINESS_CITY", "BUSINESS_STATE", "BUSINESS_POSTALCODE", "BUSINESS_COUNTRYNAME",
			"HOME_LINE1", "HOME_LINE2", "HOME_LINE3", "HOME_CITY", "HOME_STATE", "HOME_POSTALCODE", "HOME_COUNTRYNAME",
			"BUSINESS_PHONE", "BUSINESS_SUFFIX", "HOME_PHONE", "HOME_SUFFIX", "MOBILE_PHONE", "MOBILE_SUFFIX", "FAX_PHONE", "FAX_SUFFIX",
			"PAGER_PHONE", "PAGER_SUFFIX", "ALTERNATE_PHONE", "ALTERNATE_SUFFIX", "BUSINESS_EMAIL", "PERSONAL_EMAIL", "CONTACTWEBADDRESS", "INSTANTMSGID",
			"USER1", "USER2", "USER3", "USER4", "USER5", "USER6", "USER7", "USER8", "USER9", "USER10"
		};
		// The columns the host fills itself on each save.
		private static readonly string[] s_ReadOnlyColumns = { "TBL_CONTACT.CREATEUSERNAME", "TBL_CONTACT.EDITUSERNAME", "TBL_CONTACT.CREATEDATE", "TBL_CONTACT.EDITDATE", "VWT_CONTACTACCESS.ACCESS_LEVEL" };

		private static Dictionary<string, ContactFieldDescriptor> s_Descriptors = CreateDescriptors();

		private static Dictionary<string, ContactFieldDescriptor> CreateDescriptors()
		{
			Dictionary<string, ContactFieldDescriptor> descriptors = new Dictionary<string, ContactFieldDescriptor>();
			foreach (string column in s_DateColumns.Concat(s_BoolColumns))
				descriptors.Add("TBL_CONTACT." + column, new ContactFieldDescriptor("TBL_CONTACT." + column, new AttributeCollection()));
			foreach (string column in s_StringColumns)
				descriptors.Add("TBL_CONTACT." + column, new ContactFieldDescriptor("TBL_CONTACT." + column, new AttributeCollection(new StringSizeAttribute(GetStringSize(column)))));
			descriptors.Add("VWT_CONTACTACCESS.ACCESS_LEVEL", new ContactFieldDescriptor("VWT_CONTACTACCESS.ACCESS_LEVEL", new AttributeCollection(new StringSizeAttribute(16))));
			return descriptors;
		}

		private static ushort GetStringSize(string column)
		{
			if (column == "FULLNAME" || column == "COMPANYNAME")
				return 100;
			if (column.EndsWith("EMAIL") || column == "CONTACTWEBADDRESS" || column == "INSTANTMSGID")
				return 128;
			if (column.EndsWith("_PHONE"))
				return 32;
			if (column.EndsWith("SUFFIX") || column.EndsWith("POSTALCODE"))
				return 16;
			// Address lines and the rest.
			return 50;
		}

		internal static ContactFieldDescriptor Find(string name)
		{
			ContactFieldDescriptor descriptor;
			if (!s_Descriptors.TryGetValue(name, out descriptor))
				throw new ArgumentException(string.Format("Unknown contact field {0}.", name), "name");
			return descriptor;
		}

		#endregion

		private string m_Name;
		private AttributeCollection m_Attributes;

		private ContactFieldDescriptor(string name, AttributeCollection attributes)
		{
			m_Name = name;
			m_Attributes = attributes;
		}

		public bool IsReadOnly
		{
			get { return Array.IndexOf(s_ReadOnlyColumns, m_Name) >= 0; }
		}

		public AttributeCollection Attributes
		{
			get { return m_Attributes; }
		}

		// Null when the contact has no value in this column.
		public object GetValue(Contact contact)
		{
			return contact.GetValue(m_Name);
		}

		public void SetValue(Contact contact, object value)
		{
			if (IsReadOnly)
				throw new InvalidOperationException(string.Format("The field {0} is read-only.", m_Name));
			contact.SetValue(m_Name, value);
		}
	}
}
