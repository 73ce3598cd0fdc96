/*
 * Runs the contacts library through one session on the Contacts.pad file beside the program: it
 * logs on, adds a contact field by field, lists contact GUIDs, reads the fields back, modifies and
 * saves, deletes, and logs off. Every call's bool result goes through Report, which prints it with
 * a value or with GetErrorMessage's text. Only a failed LogOn stops the run; other failures are
 * printed and the steps go on.
 */
using System;
using System.IO;
using ACT9Addin;

namespace ContactsExample
{
	/// <summary>
	/// Does the scanner program's part: logs on, adds a contact field by field, lists, reads,
	/// modifies and deletes it, then logs off, printing each result.
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Shared by Main, PrintContact and Report, so Report asks the same instance for its
		/// message right after a call on it fails.
		/// </summary>
		private static ACT9Contacts_Interface m_Contacts = new ACT9Contacts();

		public static int Main()
		{
			string padFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contacts.pad");
			// A failed logon ends the program with exit code 1.
			if (!Report("LogOn", m_Contacts.LogOn(padFile, "Scanner", "")))
				return 1;

			string hash;
			int length = 0;
			// The hash is printed again after LogOff, so the two lines can be compared.
			Report("GetMD5Hash", m_Contacts.GetMD5Hash(out hash, ref length), hash);

			// Add a contact field by field, then save it.
			Report("AddStringFieldValue FULLNAME", m_Contacts.AddStringFieldValue((ulong)FieldID.FULLNAME, "Jane Doe"));
			Report("AddStringFieldValue COMPANYNAME", m_Contacts.AddStringFieldValue((ulong)FieldID.COMPANYNAME, "Acme Trading"));
			// One string of five parts split by semicolons, in the order
			// Line1;City;State;PostalCode;CountryName.
			Report("AddStringFieldValue BUSINESS_ADDRESS", m_Contacts.AddStringFieldValue((ulong)FieldID.BUSINESS_ADDRESS, "1 Main St;Springfield;IL;62701;USA"));
			Report("AddStringFieldValue BUSINESS_EMAIL", m_Contacts.AddStringFieldValue((ulong)FieldID.BUSINESS_EMAIL, "jane@example.com"));
			Report("AddDateTimeFieldValue BIRTHDATE", m_Contacts.AddDateTimeFieldValue((ulong)FieldID.BIRTHDATE, new DateTime(1980, 5, 17)));
			Guid guid;
			// The GUID given out here is the one that every later read, modify and delete uses.
			Report("UpdateNewContact", m_Contacts.UpdateNewContact(out guid), guid.ToString());
			m_Contacts.AfterAddContact();

			// List the contacts.
			int count = 0;
			Report("GetContactListCount", m_Contacts.GetContactListCount(ref count), count.ToString());
			Report("BeforeGetContactGuid", m_Contacts.BeforeGetContactGuid());
			// Indexes run from 0 to count - 1, between BeforeGetContactGuid and
			// AfterGetContactGuid; when count is 0 nothing is listed.
			for (int i = 0; i < count; i++)
			{
				Guid listed = Guid.Empty;
				Report("GetContactGuid " + i, m_Contacts.GetContactGuid(i, ref listed), listed.ToString());
			}
			m_Contacts.AfterGetContactGuid();

			// Read the fields back.
			PrintContact(guid);

			// Modify and save.
			Report("ModifyStringFieldValue JOBTITLE", m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.JOBTITLE, "Buyer"));
			Report("ModifyStringFieldValue BUSINESS_ADDRESS", m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.BUSINESS_ADDRESS, "2 Oak Ave;Shelbyville;IL;62565;USA"));
			Report("UpdateModifiedContact", m_Contacts.UpdateModifiedContact(ref guid));
			PrintContact(guid);

			// Delete, and see that it is gone.
			Report("DeleteContact", m_Contacts.DeleteContact(ref guid));
			Report("GetContactListCount", m_Contacts.GetContactListCount(ref count), count.ToString());
			string value;
			// Reads from the deleted GUID, so the printed result shows whether it still resolves.
			Report("GetStringFieldValue FULLNAME", m_Contacts.GetStringFieldValue(ref guid, (ulong)FieldID.FULLNAME, out value), value);

			m_Contacts.LogOff();
			Report("GetMD5Hash after LogOff", m_Contacts.GetMD5Hash(out hash, ref length), hash);
			return 0;
		}

		private static void PrintContact(Guid guid)
		{
			string value;
			foreach (FieldID field in new FieldID[] { FieldID.FULLNAME, FieldID.COMPANYNAME, FieldID.BUSINESS_ADDRESS, FieldID.BUSINESS_EMAIL, FieldID.JOBTITLE, FieldID.ACCESS_LEVEL })
				Report("GetStringFieldValue " + field, m_Contacts.GetStringFieldValue(ref guid, (ulong)field, out value), value);
			DateTime birthDate;
			// With the birth date added above read back unchanged, this prints 1980-05-17.
			Report("GetDateTimeFieldValue BIRTHDATE", m_Contacts.GetDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, out birthDate), birthDate.ToString("yyyy-MM-dd"));
			m_Contacts.CloseExistedContact();
		}

		// Prints a call's result, with the error message where it failed.
		private static bool Report(string call, bool result, string value = null)
		{
			// With no value the line reads like "LogOn: ok"; with one, like "GetContactListCount:
			// ok 3".
			if (result)
			{
				Console.WriteLine("{0}: ok{1}", call, value == null ? "" : " " + value);
			}
			else
			{
				string message;
				m_Contacts.GetErrorMessage(out message);
				Console.WriteLine("{0}: failed ({1})", call, message);
			}
			return result;
		}
	}
}
