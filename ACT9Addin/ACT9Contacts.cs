/*
 * Wraps one ACT! framework session as a COM object that logs on, walks contact GUIDs, reads
 * contact fields, creates contacts and edits existing ones, with public methods returning false on
 * failure and leaving the details in a stored error code and message. Callers follow staged
 * sequences. BeforeGetContactGuid, GetContactGuid and AfterGetContactGuid walk one list of all
 * contacts. Add*FieldValue calls build one pending new contact that UpdateNewContact saves and
 * AfterAddContact releases. Modify*FieldValue calls open one existing contact by GUID and queue
 * values in a hashtable that UpdateModifiedContact writes. String input is cut to the length the
 * field descriptor's StringSizeAttribute reports.
 */
using System;

using System.Security.Cryptography;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace ACT9Addin
{
	/// <summary>
	/// ClassInterfaceType.None exposes no generated class interface, so COM clients reach this
	/// object only through ACT9Contacts_Interface. ComSourceInterfaces names ACT9Contacts_Events as
	/// its event source. The fixed Guid is the class identity that registered clients bind to.
	/// </summary>
	[
	ComSourceInterfaces(typeof(ACT9Contacts_Events)),
	Guid("28CF476B-1264-4f11-BAEA-AD6070FD5ACE"),
	ClassInterface(ClassInterfaceType.None)]
	public class ACT9Contacts : ACT9Contacts_Interface
	{
		#region private properties and methods

		/// <summary>
		/// One framework object is created in the constructor and shared by every method for
		/// lookups, field descriptors and saves; LogOn and LogOff switch users on it rather than
		/// replacing it.
		/// </summary>
		private ActFramework m_ActFramework;	// ACT 9 SDK ActFramework object.
		
		/// <summary>
		/// Lowercase hex MD5 of the pad path plus the user name. A successful LogOn sets it, and
		/// LogOff or a failed LogOn empties it; GetMD5Hash treats an empty value as having no hash
		/// to return.
		/// </summary>
		private string m_MD5Hash = string.Empty;					// MD5 code of current logon user.
		
		// Error member variables.
		private string m_ErrorMessage;
		/// <summary>
		/// This pair is read back by GetErrorMessage and GetErrorCode. SetErrorMessage sets both
		/// for known codes, while every catch block stores the exception text and leaves the code
		/// at ErrNone, so after a false return the message carries the detail.
		/// </summary>
		private int m_ErrorCode;

		/// <summary>
		/// Holds all contacts fetched by BeforeGetContactGuid, indexed by GetContactGuid and
		/// released by AfterGetContactGuid; null means no walk is in progress.
		/// </summary>
		private ContactList m_GetContactGuid;	// Contact list for getting contact GUIDs.
		/// <summary>
		/// The contact currently open for reading or modifying; OpenExistedContact replaces it
		/// whenever a different GUID is requested.
		/// </summary>
		private Contact m_ExistedContact;	// Reference to existed contact.
		/// <summary>
		/// Pending edits keyed by bare field name, such as "HOME_CITY", without the table prefix,
		/// and written by UpdateFields; the table is cleared when another contact is opened or the
		/// open one is closed.
		/// </summary>
		private System.Collections.Hashtable m_ModifyFields = new System.Collections.Hashtable();	// Modified fields.

		/// <summary>
		/// The contact being built by the Add*FieldValue calls. It is created by the first such
		/// call and released by AfterAddContact.
		/// </summary>
		private Contact m_NewContact;	// New added contact.
		/// <summary>
		/// ID captured when m_NewContact is created; BeforeAddContact, UpdateNewContact and
		/// IsAddingNewContact treat the pending contact as live only while its ID still equals this
		/// value.
		/// </summary>
		private Guid m_NewContactGuid = Guid.Empty; // New added contact GUID.

		/// <summary>
		/// Resolves a qualified "TABLE.COLUMN" name through the framework's field descriptor and
		/// returns the raw value, which may be null; any exception from the lookup reaches the
		/// public caller's catch block.
		/// </summary>
		private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
		{
			ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
			return fieldDescriptor.GetValue(CurrentContact);
		}


		// Following four functions are used to retrieve field value from contact.
		private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out string OutputValue)
		{
			object resultValue = RetrieveFieldValue(CurrentContact, FieldName);

			// Null maps to an empty string; a non-null value that is not a string throws
			// InvalidCastException instead of being converted.
			OutputValue = (resultValue == null) ? string.Empty : (string)resultValue;
		}

		private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out int OutputValue)
		{
			object resultValue = RetrieveFieldValue(CurrentContact, FieldName);

			// Null becomes 0; unboxing succeeds only if the stored object is exactly an int.
			OutputValue = (resultValue != null) ? (int)resultValue : 0;
		}

		private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out DateTime OutputValue)
		{
			object resultValue = RetrieveFieldValue(CurrentContact, FieldName);

			// Null becomes DateTime.MinValue, the same marker that AddFieldValue and
			// UpdateFieldValue treat as no date, so an empty date copied back is never written.
			OutputValue = (resultValue == null) ? DateTime.MinValue : (DateTime)resultValue;
		}

		private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out bool OutputValue)
		{
			object resultValue = RetrieveFieldValue(CurrentContact, FieldName);

			// Null reads as false, so a missing flag cannot be told apart from an explicit false.
			OutputValue = (resultValue != null) ? (bool)resultValue : false;
		}
		

		// Get contact reference by GUID.
		private Contact GetContactReference(ref Guid GUID)
		{
			// get contact
			Guid[] guids = {GUID};
			// Queries with a one-element ID array and passes null as the first argument.
			ContactList contacts = m_ActFramework.Contacts.GetContactsByID(null, guids);

			// An empty result returns null. GetContact and DeleteContact dereference the result
			// inside their try blocks, so a missing contact shows up there as a caught exception.
			if (contacts.Count < 1)
				return null;

			return contacts[0];
		}


		// Intialize
		public ACT9Contacts()
		{
			// The framework object lives as long as this wrapper; nothing is logged on until LogOn
			// is called.
			m_ActFramework = new ActFramework();
		}


		// Get MD5 hash of input string.
		private string GetMD5Hash(string input)
		{
			// Create MD5 hash code.
			MD5 md5 = System.Security.Cryptography.MD5.Create();

			// Compute byte array from input string.
			Byte[] buffer = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

			// Convert into hex string.
			System.Text.StringBuilder hash = new System.Text.StringBuilder();
			// Each hash byte becomes two lowercase hex digits through "x2", so MD5's 16 bytes give
			// a 32-character string; for example, byte 0x0A becomes "0a". The input bytes come
			// from Encoding.Default, which depends on the runtime and system settings.
			for (int i = 0; i < buffer.Length; i++)
			{
				hash.Append(buffer[i].ToString("x2"));
			}
			
			return hash.ToString();
		}

		#endregion

		#region ACT9Contacts ACT9_Interface methods.

		// Log on ACT! 9
		public bool LogOn(string XmlPADFile, string UserName, string Password)
		{
			// Any open session is ended before the new logon. If LogOn then throws, the earlier
			// session is already gone and the catch clears the hash.
			try 
			{
				// If currently logon with another user, logoff first.
				if(m_ActFramework.IsLoggedOn == true)
					m_ActFramework.LogOff();

				// Logon with new user.
				m_ActFramework.LogOn(XmlPADFile, UserName, Password);

				// Calculate MD5 hash.
				// Use pad file and user name combination to calculate MD5 hash.
				// Will not get user passwd (in original ACT-API 4.0 MD5 hash is calculated by passwd).
				m_MD5Hash = GetMD5Hash(XmlPADFile + UserName);

				// A successful logon sets ErrNone and an empty message, clearing whatever an
				// earlier call left behind.
				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch(Exception ex)
			{
				// On failure the exception text becomes the message while the code stays ErrNone.
				// The stale hash is dropped, so GetMD5Hash reports failure until the next
				// successful LogOn.
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				m_MD5Hash = string.Empty;

				return false;
			}
		}


		// Log off ACT! 9.
		public void LogOff()
		{
			// The hash is cleared and the session ended only when one is open; SuppressFinalize
			// runs in both cases.
			if (m_ActFramework.IsLoggedOn == true)
			{
				// Clear MD5 hash.
				m_MD5Hash = string.Empty;

				// LogOff.
				m_ActFramework.LogOff();
			}

			// Request the GC not to call the object's finalizer.
			GC.SuppressFinalize(this);
		}


		// Get MD5 Hash Code.
		public bool GetMD5Hash(out string Result, ref int Length)
		{
			// If MD5 hash code is reclaimed.
			if (this.m_MD5Hash.Length > 0)
			{
				// Length is the string length, 32 for any hash that LogOn produced.
				Result = this.m_MD5Hash;
				Length = this.m_MD5Hash.Length;

				SetErrorMessage((int)ErrorCodes.ErrNone);

				return true;
			}
			else    // MD5 hash code is NOT reclaimed.
			{
				// On this branch both outputs are reset and the code becomes ErrGetMD5Hash, whose
				// text comes from SetErrorMessage.
				Length = 0;
				Result = string.Empty;

				SetErrorMessage((int)ErrorCodes.ErrGetMD5Hash);

				return false;
			}
		}


		// Get how many contacts in ALL contact list.
		public bool GetContactListCount(ref int Count)
		{
			// Fetches the full contact list with a null argument and reports its Count; on an
			// exception, Count is forced to 0.
			try
			{
				// Get from start.
				ContactList contacts = m_ActFramework.Contacts.GetContacts(null);
				Count = contacts.Count;

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				Count = 0;

				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		// Get error message.
		public void GetErrorMessage(out string ErrorMessage)
		{
			// Returns what the last call stored; before any call has set it, this is null because
			// the field starts uninitialised.
			ErrorMessage = this.m_ErrorMessage;
		}


		// Get error code.
		public void GetErrorCode(ref int ErrorCode)
		{
			ErrorCode = this.m_ErrorCode;
		}


		// Set error message by error code.
		private void SetErrorMessage(int ErrorCode)
		{
			// Maps each known code to fixed English text. An unrecognised code is replaced by
			// ErrNone and the previous message text is left in place.
			m_ErrorCode = ErrorCode;

			// Set error message.
			switch (ErrorCode)
			{
				case (int)ErrorCodes.ErrNone:
					m_ErrorMessage = string.Empty;
					break;

				case (int)ErrorCodes.ErrGetMD5Hash:
					m_ErrorMessage = "Get contact ID error.";
					break;

				case (int)ErrorCodes.ErrGetContactGuid:
					m_ErrorMessage = "Get contact GUID error.";
					break;

				case (int)ErrorCodes.ErrOpenContact:
					m_ErrorMessage = "Open existed contact error.";
					break;

				case (int)ErrorCodes.ErrBeforeGetContactGuid:
					m_ErrorMessage = "Prepare getting contact GUID error.";
					break;

				case (int)ErrorCodes.ErrUpdateContact:
					m_ErrorMessage = "Modify contact error.";
					break;

				case (int)ErrorCodes.ErrBeforeAddContact:
					m_ErrorMessage = "Prepare adding contact error.";
					break;

				case (int)ErrorCodes.ErrIllegalAddress:
					m_ErrorMessage = "Illegal address value.";
					break;

				case (int)ErrorCodes.ErrAddNewContact:
					m_ErrorMessage = "Add new contact error.";
					break;

				case (int)ErrorCodes.ErrDeleteContact:
					m_ErrorMessage = "Delete contact error.";
					break;

				default:
					m_ErrorCode = (int)ErrorCodes.ErrNone;
					break;
			}
		}


		#region Get contact GUIDs

		// Before get contact GUIDs
		public bool BeforeGetContactGuid()
		{
			// Clear old contact.
			if (m_GetContactGuid != null)
				m_GetContactGuid = null;

			try
			{
				// Each call replaces any earlier list, so the indexes given to GetContactGuid
				// refer to the list from the most recent call. A null list sets only the message
				// and leaves the previous code.
				m_GetContactGuid = m_ActFramework.Contacts.GetContacts(null);

				if (m_GetContactGuid == null)
				{
					m_ErrorMessage = "Start to get contact GUID error.";
					return false;
				}

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		// Get one contact GUID by index.
		public bool GetContactGuid(int Index, ref Guid GUID)
		{
			try
			{
				if (m_GetContactGuid != null)
				{
					// Index is zero-based, from 0 to the list's Count minus one; an index out of
					// range throws and the catch returns Guid.Empty.
					GUID = m_GetContactGuid[Index].ID;

					SetErrorMessage((int)ErrorCodes.ErrNone);
					return true;
				}

				// Reached when BeforeGetContactGuid has not been called or AfterGetContactGuid has
				// already released the list.
				GUID = Guid.Empty;
				SetErrorMessage((int)ErrorCodes.ErrGetContactGuid);

				return false;
			}
			catch (Exception ex)
			{
				GUID = Guid.Empty;

				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		// After getting contact GUIDs from contact list.
		public void AfterGetContactGuid()
		{
			// After this, GetContactGuid fails with ErrGetContactGuid until BeforeGetContactGuid
			// runs again.
			m_GetContactGuid = null;
		}

		#endregion

		
		#region Existed contact and its fields

		// Get contact entity using given GUID.
		public bool GetContact(ref Guid GUID, ref ACT9ContactFields Fields)
		{
			try
			{
				// Looks the contact up again instead of using m_ExistedContact, so an open edit is
				// left alone. For an unknown GUID, theContact is null and the first property read
				// throws; any Fields members already written stay in the caller's struct.
				Contact theContact = GetContactReference(ref GUID);

				Fields.FULLNAME = theContact.FullName;
				Fields.COMPANYNAME = theContact.Company;
				Fields.TYPENUM = theContact.ContactType.ToString();

				// Each call resolves to the RetrieveFieldValue overload that matches the struct
				// member's type. Nulls become "", 0, DateTime.MinValue or false, and a stored
				// value of a different type throws and ends the whole read.
				RetrieveFieldValue(theContact, "TBL_CONTACT.CREATEUSERNAME", out Fields.CREATEUSERNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.EDITUSERNAME", out Fields.EDITUSERNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.MANAGERUSERNAME", out Fields.MANAGERUSERNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_LINE2", out Fields.BUSINESS_LINE2);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BIRTHDATE", out Fields.BIRTHDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_LINE3", out Fields.HOME_LINE3);
				RetrieveFieldValue(theContact, "TBL_CONTACT.MOBILE_PHONE", out Fields.MOBILE_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.ALTERNATE_PHONE", out Fields.ALTERNATE_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.CONTACTWEBADDRESS", out Fields.CONTACTWEBADDRESS);
				RetrieveFieldValue(theContact, "TBL_CONTACT.SPOUSENAME", out Fields.SPOUSENAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_PHONE", out Fields.BUSINESS_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", out Fields.BUSINESS_COUNTRYNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.DEPARTMENT", out Fields.DEPARTMENT);
				RetrieveFieldValue(theContact, "TBL_CONTACT.FAX_SUFFIX", out Fields.FAX_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.NAMESUFFIX", out Fields.NAMESUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.CATEGORY", out Fields.CATEGORY);
				RetrieveFieldValue(theContact, "TBL_CONTACT.MOBILE_SUFFIX", out Fields.MOBILE_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER5", out Fields.USER5);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER3", out Fields.USER3);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_LINE1", out Fields.HOME_LINE1);
				RetrieveFieldValue(theContact, "TBL_CONTACT.NAMEPREFIX", out Fields.NAMEPREFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_LINE1", out Fields.BUSINESS_LINE1);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_CITY", out Fields.HOME_CITY);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTATTEMPTDATE", out Fields.LASTATTEMPTDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTRESULTS", out Fields.LASTRESULTS);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTEMAILDATE", out Fields.LASTEMAILDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTMEETDATE", out Fields.LASTMEETDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.PERSONAL_EMAIL", out Fields.PERSONAL_EMAIL);
				RetrieveFieldValue(theContact, "TBL_CONTACT.EDITDATE", out Fields.EDITDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_PHONE", out Fields.HOME_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.INSTANTMSGID", out Fields.INSTANTMSGID);
				RetrieveFieldValue(theContact, "TBL_CONTACT.FIRSTNAME", out Fields.FIRSTNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_SUFFIX", out Fields.BUSINESS_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.PAGER_SUFFIX", out Fields.PAGER_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.SALUTATION", out Fields.SALUTATION);
				RetrieveFieldValue(theContact, "TBL_CONTACT.PAGER_PHONE", out Fields.PAGER_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTNAME", out Fields.LASTNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.FAX_PHONE", out Fields.FAX_PHONE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_LINE2", out Fields.HOME_LINE2);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_EMAIL", out Fields.BUSINESS_EMAIL);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_COUNTRYNAME", out Fields.HOME_COUNTRYNAME);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_SUFFIX", out Fields.HOME_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTREACHDATE", out Fields.LASTREACHDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_STATE", out Fields.BUSINESS_STATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.ISIMPORTED", out Fields.ISIMPORTED);
				RetrieveFieldValue(theContact, "TBL_CONTACT.REFERREDBY", out Fields.REFERREDBY);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER10", out Fields.USER10);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER7", out Fields.USER7);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER6", out Fields.USER6);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER4", out Fields.USER4);
				RetrieveFieldValue(theContact, "TBL_CONTACT.CREATEDATE", out Fields.CREATEDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER2", out Fields.USER2);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER1", out Fields.USER1);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_CITY", out Fields.BUSINESS_CITY);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_LINE3", out Fields.BUSINESS_LINE3);
				RetrieveFieldValue(theContact, "TBL_CONTACT.ISPRIVATE", out Fields.ISPRIVATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER9", out Fields.USER9);
				RetrieveFieldValue(theContact, "TBL_CONTACT.USER8", out Fields.USER8);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_STATE", out Fields.HOME_STATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.ALTERNATE_SUFFIX", out Fields.ALTERNATE_SUFFIX);
				RetrieveFieldValue(theContact, "TBL_CONTACT.JOBTITLE", out Fields.JOBTITLE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.LASTLETTERDATE", out Fields.LASTLETTERDATE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.HOME_POSTALCODE", out Fields.HOME_POSTALCODE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.BUSINESS_POSTALCODE", out Fields.BUSINESS_POSTALCODE);
				RetrieveFieldValue(theContact, "TBL_CONTACT.MIDDLENAME", out Fields.MIDDLENAME);
				// Access level comes from VWT_CONTACTACCESS instead of TBL_CONTACT, so its name is
				// written out in full rather than built from a FieldID.
				RetrieveFieldValue(theContact, "VWT_CONTACTACCESS.ACCESS_LEVEL", out Fields.ACCESS_LEVEL);

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}
		

		// Open existed contact, need provide contact GUID.
		bool OpenExistedContact(ref Guid GUID)
		{
			// If opened contact is NOT the wanted contact, close it.
			if (m_ExistedContact != null && m_ExistedContact.ID != GUID)
				m_ExistedContact = null;

			// If wanted contact is closed, open it.
			if (m_ExistedContact == null)
			{
				// Repeated calls with one GUID reuse the cached contact and need only one lookup.
				// Asking for another GUID first drops the cached contact and any queued edits,
				// then loads the new one.
				m_ExistedContact = GetContactReference(ref GUID);

				// And clear modified field list.
				if (m_ModifyFields.Count > 0)
					m_ModifyFields.Clear();
			}


			// Check whether the wanted contact is opened.
			if (m_ExistedContact != null && m_ModifyFields != null)
				return true;

			// Reached when the GUID matched no contact; m_ExistedContact stays null, so the next
			// call tries the lookup again.
			SetErrorMessage((int)ErrorCodes.ErrOpenContact);
			return false;
		}


		// Get string field value of OPENED contact.
		// Must be called between OpenContact and CloseContact.
		public bool GetStringFieldValue(ref Guid GUID, ulong defineFieldID, out string FieldValue)
		{
			try
			{
				if (OpenExistedContact(ref GUID) == false)
				{
					FieldValue = string.Empty;
					return false;
				}

				// The caller's number is cast straight to FieldID, and the member's name is later
				// used as the column name. Enum member names therefore have to match TBL_CONTACT
				// column names exactly.
				FieldID fieldID = (FieldID)defineFieldID;
				switch (fieldID)
				{
					// GetContactFullName / GetCompanyName.
					case FieldID.FULLNAME:
						FieldValue = this.m_ExistedContact.FullName;
						break;

					case FieldID.COMPANYNAME:
						FieldValue = this.m_ExistedContact.Company;
						break;

					// Get contact type.
					case FieldID.TYPENUM:
						FieldValue = this.m_ExistedContact.ContactType.ToString();
						break;

					// Get access level.
					case FieldID.ACCESS_LEVEL:
						RetrieveFieldValue(m_ExistedContact, "VWT_CONTACTACCESS.ACCESS_LEVEL", out FieldValue);
						break;

					// Get whole business address.	<Line1, Line2, Line3, City, State, PostalCode, CountryName>
					case FieldID.BUSINESS_ADDRESS:
					{
						// Non-empty lines are joined by ", ", then city, state, postal code and
						// country follow, each after a ";". For example, lines "1 Main St", "" and
						// "Suite 5" with Springfield, IL, 62701 and USA give "1 Main St, Suite
						// 5;Springfield;IL;62701;USA", the five-piece shape that the Add and
						// Modify string methods split again.
						System.Text.StringBuilder address = new System.Text.StringBuilder();
						bool needComma = false;

						string value;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE1", out value);
						if (value.Length > 0)
						{
							address.Append(value);
							value = string.Empty;
							needComma = true;	// important
						}

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE2", out value);
						if (value.Length > 0)
						{
							address.AppendFormat("{0}{1}", (needComma == true ? ", " : ""), value);
							value = string.Empty;
							needComma = true;
						}

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE3", out value);
						if (value.Length > 0)
						{
							address.AppendFormat("{0}{1}", (needComma == true ? ", " : ""), value);
							value = string.Empty;
						}
	
						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_CITY", out value);
						// City, state, postal code and country are appended even when empty, which
						// keeps their positions fixed; if every part is empty the result is
						// ";;;;".
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_STATE", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_POSTALCODE", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						FieldValue = address.ToString();
						break;
					}

					// Get whole home address.		<Line1, Line2, Line3, City, State, PostalCode, CountryName>
					case FieldID.HOME_ADDRESS:
					{
						// Same layout as the business address, built from the HOME_ columns.
						System.Text.StringBuilder address = new System.Text.StringBuilder();
						bool needComma = false;

						string value;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE1", out value);
						if (value.Length > 0)
						{
							address.Append(value);
							value = string.Empty;
							needComma = true;
						}

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE2", out value);
						if (value.Length > 0)
						{
							address.AppendFormat("{0}{1}", (needComma == true ? ", " : ""), value);
							value = string.Empty;
							needComma = true;
						}

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE3", out value);
						if (value.Length > 0)
						{
							address.AppendFormat("{0}{1}", (needComma == true ? ", " : ""), value);
							value = string.Empty;
						}
	
						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_CITY", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_STATE", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_POSTALCODE", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_COUNTRYNAME", out value);
						address.AppendFormat(";{0}", value);
						value = string.Empty;

						FieldValue = address.ToString();
						break;
					}

					default:
					{
						// Any other ID reads TBL_CONTACT plus the enum name, for example
						// "TBL_CONTACT.JOBTITLE"; a number with no named member formats as its
						// digits.
						string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
						RetrieveFieldValue(m_ExistedContact, fieldName, out FieldValue);
						break;
					}
				}

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				FieldValue = string.Empty;
				return false;
			}
		}


		// Get date/time field value of OPENED contact.
		// Must be called between OpenContact and CloseContact.
		public bool GetDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, out DateTime FieldValue)
		{
			try
			{
				if (OpenExistedContact(ref GUID) == false)
				{
					FieldValue = DateTime.MinValue;
					return false;
				}

				// The column name comes from the FieldID name; if the column's value is not a
				// DateTime, the unboxing throws and the catch returns MinValue with false.
				FieldID fieldID = (FieldID)defineFieldID;

				string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
				RetrieveFieldValue(m_ExistedContact, fieldName, out FieldValue);

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				FieldValue = DateTime.MinValue;
				return false;
			}
		}


		// Get boolean field value of OPENED contact.
		// Must be called between OpenContact and CloseContact.
		public bool GetBoolFieldValue(ref Guid GUID, ulong defineFieldID, out bool FieldValue)
		{
			try
			{
				if (OpenExistedContact(ref GUID) == false)
				{
					FieldValue = false;
					return false;
				}

				// Same naming rule as the date getter; a non-bool value throws and the catch
				// returns false.
				FieldID fieldID = (FieldID)defineFieldID;

				string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
				RetrieveFieldValue(m_ExistedContact, fieldName, out FieldValue);

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				FieldValue = false;
				return false;
			}
		}


		// Close OPENED contact.
		// Must be called between OpenContact and CloseContact.
		public void CloseExistedContact()
		{
			// Drops the cached contact and all queued edits without saving; anything not yet
			// written by UpdateModifiedContact is lost.
			m_ExistedContact = null;

			// Clear modify field list.
			if (m_ModifyFields.Count > 0)
				m_ModifyFields.Clear();
		}
		

		// Also as delete private contact.
		public bool DeleteContact(ref Guid GUID)
		{
			try
			{
				// Deletes only contacts whose ContactType is Person; any other type returns false
				// with ErrDeleteContact, and an unknown GUID throws inside the try.
				Contact theContact = GetContactReference(ref GUID);

				// Only management can delete person contact.
				if (theContact.ContactType == ContactType.Person)
				{
					m_ActFramework.Contacts.DeleteContact(theContact);

					SetErrorMessage((int)ErrorCodes.ErrNone);
					return true;
				}

				SetErrorMessage((int)ErrorCodes.ErrDeleteContact);
				return false;
			}
			catch(Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}

		#endregion

		#region Add new contact and its fields

		// Check whether the field is read-only field.
		private bool IsReadOnlyField(ref string FieldName)
		{
			// Reads the descriptor's IsReadOnly on every call, so AddFieldValue skips whichever
			// columns the framework marks read-only.
			ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
			return fieldDescriptor.IsReadOnly;
		}


		// Add new field value to contact
		private void AddFieldValue(Contact CurrentContact, string FieldName, object FieldValue)
		{
			// Null values and read-only columns are skipped without any error, so a caller cannot
			// tell a skipped field from one that was written.
			if (FieldValue != null && this.IsReadOnlyField(ref FieldName) == false)
			{ 
				CurrentContact.Fields[ FieldName ,true] = FieldValue;
			}
		}

		private void AddFieldValue(Contact CurrentContact, string FieldName, DateTime FieldValue)
		{
			// DateTime.MinValue counts as not set, which matches what RetrieveFieldValue returns
			// for a null date.
			if (FieldValue != DateTime.MinValue && this.IsReadOnlyField(ref FieldName) == false)
			{
				CurrentContact.Fields[ FieldName, true] = FieldValue;
			}
		}


		// Add new contact.
		public bool AddContact(ref ACT9ContactFields Fields)
		{
			try
			{
				// Create a new contact.
				Contact newContact = m_ActFramework.Contacts.CreateContact();

				// Add fields.
				newContact.FullName = Fields.FULLNAME;
				// Builds and saves a contact in one call without touching the m_NewContact
				// staging. Unlike the staged path, values are not cut by FilterStringSize. The
				// list leaves out the name parts, audit and last-activity columns that GetContact
				// fills, so the name comes only from FULLNAME.
				newContact.Company = Fields.COMPANYNAME;

				// Date members resolve to the DateTime overload and all others to the object
				// overload, so null strings and MinValue dates are left unset.
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE2", Fields.BUSINESS_LINE2);
				AddFieldValue(newContact, "TBL_CONTACT.BIRTHDATE", Fields.BIRTHDATE);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE3", Fields.HOME_LINE3);
				AddFieldValue(newContact, "TBL_CONTACT.MOBILE_PHONE", Fields.MOBILE_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.ALTERNATE_PHONE", Fields.ALTERNATE_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.CONTACTWEBADDRESS", Fields.CONTACTWEBADDRESS);
				AddFieldValue(newContact, "TBL_CONTACT.SPOUSENAME", Fields.SPOUSENAME);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_PHONE", Fields.BUSINESS_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", Fields.BUSINESS_COUNTRYNAME);
				AddFieldValue(newContact, "TBL_CONTACT.DEPARTMENT", Fields.DEPARTMENT);
				AddFieldValue(newContact, "TBL_CONTACT.FAX_SUFFIX", Fields.FAX_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.CATEGORY", Fields.CATEGORY);
				AddFieldValue(newContact, "TBL_CONTACT.MOBILE_SUFFIX", Fields.MOBILE_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.USER5", Fields.USER5);
				AddFieldValue(newContact, "TBL_CONTACT.USER3", Fields.USER3);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE1", Fields.HOME_LINE1);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE1", Fields.BUSINESS_LINE1);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_CITY", Fields.HOME_CITY);
				AddFieldValue(newContact, "TBL_CONTACT.LASTRESULTS", Fields.LASTRESULTS);
				AddFieldValue(newContact, "TBL_CONTACT.PERSONAL_EMAIL", Fields.PERSONAL_EMAIL);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_PHONE", Fields.HOME_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.INSTANTMSGID", Fields.INSTANTMSGID);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_SUFFIX", Fields.BUSINESS_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.PAGER_SUFFIX", Fields.PAGER_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.SALUTATION", Fields.SALUTATION);
				AddFieldValue(newContact, "TBL_CONTACT.PAGER_PHONE", Fields.PAGER_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.FAX_PHONE", Fields.FAX_PHONE);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE2", Fields.HOME_LINE2);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_EMAIL", Fields.BUSINESS_EMAIL);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_COUNTRYNAME", Fields.HOME_COUNTRYNAME);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_SUFFIX", Fields.HOME_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_STATE", Fields.BUSINESS_STATE);
				AddFieldValue(newContact, "TBL_CONTACT.REFERREDBY", Fields.REFERREDBY);
				AddFieldValue(newContact, "TBL_CONTACT.USER10", Fields.USER10);
				AddFieldValue(newContact, "TBL_CONTACT.USER7", Fields.USER7);
				AddFieldValue(newContact, "TBL_CONTACT.USER6", Fields.USER6);
				AddFieldValue(newContact, "TBL_CONTACT.USER4", Fields.USER4);
				AddFieldValue(newContact, "TBL_CONTACT.USER2", Fields.USER2);
				AddFieldValue(newContact, "TBL_CONTACT.USER1", Fields.USER1);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_CITY", Fields.BUSINESS_CITY);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE3", Fields.BUSINESS_LINE3);
				AddFieldValue(newContact, "TBL_CONTACT.ISPRIVATE", Fields.ISPRIVATE);
				AddFieldValue(newContact, "TBL_CONTACT.USER9", Fields.USER9);
				AddFieldValue(newContact, "TBL_CONTACT.USER8", Fields.USER8);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_STATE", Fields.HOME_STATE);
				AddFieldValue(newContact, "TBL_CONTACT.ALTERNATE_SUFFIX", Fields.ALTERNATE_SUFFIX);
				AddFieldValue(newContact, "TBL_CONTACT.JOBTITLE", Fields.JOBTITLE);
				AddFieldValue(newContact, "TBL_CONTACT.HOME_POSTALCODE", Fields.HOME_POSTALCODE);
				AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_POSTALCODE", Fields.BUSINESS_POSTALCODE);
				
				// A single Update saves everything; if it throws, the catch returns false and the
				// unsaved local contact is not kept anywhere.
				newContact.Update();

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		#region Call AddString/DateTime/BoolFieldValue() before using another interface.

		// Before add new contact.
		bool BeforeAddContact()
		{
			// First time call this interface.
			if (m_NewContact == null)
			{
				// Create contact.
				m_NewContact = m_ActFramework.Contacts.CreateContact();

				// Hold the GUID.
				m_NewContactGuid = m_NewContact.ID;
			}

			// Check whether the contact is created.
			if (m_NewContact != null && m_NewContact.ID == m_NewContactGuid)
				return true;

			// Reached only if the held contact's ID no longer equals the ID captured at creation.
			SetErrorMessage((int)ErrorCodes.ErrBeforeAddContact);
			return false;
		}


		/// <summary>
		/// Every call writes into the same pending contact, and nothing is saved until
		/// UpdateNewContact. String values are cut to the column's declared size before they are
		/// set.
		/// </summary>
		public bool AddStringFieldValue(ulong defineFieldID, string FieldValue)
		{
			try
			{
				if (BeforeAddContact() == false)
					return false;
				
				FieldID fieldID = (FieldID)defineFieldID;

				switch (fieldID)
				{
					case FieldID.FULLNAME:
						// FULLNAME has 100 limitation.
						m_NewContact.FullName = FilterStringSize("TBL_CONTACT.FULLNAME", ref FieldValue);
						break;

					case FieldID.COMPANYNAME:
						// COMPANYNAME has 100 limitation.
						m_NewContact.Company = FilterStringSize("TBL_CONTACT.COMPANYNAME", ref FieldValue);
						break;


					// Address field added here is special.
					// It is composed by some fields.
					// Must be separated.

					case FieldID.BUSINESS_ADDRESS:	// <Line1; Line2; Line3; City; State; PostalCode; CountryName>
					{
						// Separate address to pieces.
						string[] addressPieces = FieldValue.Split(';');

						// Get piece number.
						int pieceCount = addressPieces.Length;

						// At least has 5 pieces.
						if (pieceCount >= 5)
						{
							// Pieces are read from the end, so the last four always become
							// country, postal code, state and city. For example,
							// "A;B;C;Springfield;IL;62701;USA" has seven pieces and maps USA,
							// 62701, IL and Springfield here.
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME",	FilterStringSize("TBL_CONTACT.BUSINESS_COUNTRYNAME", ref addressPieces[ pieceCount - 1 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_POSTALCODE",	FilterStringSize("TBL_CONTACT.BUSINESS_POSTALCODE", ref addressPieces[ pieceCount - 2 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_STATE",		FilterStringSize("TBL_CONTACT.BUSINESS_STATE", ref addressPieces[ pieceCount - 3 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_CITY",		FilterStringSize("TBL_CONTACT.BUSINESS_CITY", ref addressPieces[ pieceCount - 4 ]));

							// There is just 5 pieces (Line 1 <=> addressPieces[0]).
							if (pieceCount == 5)
								AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE1",	FilterStringSize("TBL_CONTACT.BUSINESS_LINE1", ref addressPieces[ pieceCount - 5 ]));
							else if (pieceCount > 5)
							{
								System.Text.StringBuilder summary = new System.Text.StringBuilder();
								for (int i = pieceCount; i >= 5; i--)	// 0 ~ (pieceCount - 5)
									summary.Append(addressPieces[pieceCount - i]);

								// Also apply size limitation on summarized value.
								AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE1", summary.ToString(0, FilterStringSize("TBL_CONTACT.BUSINESS_LINE1", summary.Length)));
							}

							// Init BusinessLine 2 and 3.
							// Both have 50 character limitation.
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE2", "");
							AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE3", "");
							break;
						}
						
						// Fewer than five pieces, such as a plain "Main St" with no semicolons,
						// writes no address column and returns false with ErrIllegalAddress; the
						// pending contact itself remains.
						SetErrorMessage((int)ErrorCodes.ErrIllegalAddress);
						return false;
					}


					// Same parsing as the business address, aimed at the HOME_ columns.
					case FieldID.HOME_ADDRESS:	// <Line1; Line2; Line3; City; State; PostalCode; CountryName>
					{
						// Separate address to pieces.
						string[] addressPieces = FieldValue.Split(';');

						// Get piece number.
						int pieceCount = addressPieces.Length;

						// At least has 5 pieces.
						if (pieceCount >= 5)
						{
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_COUNTRYNAME",	FilterStringSize("TBL_CONTACT.HOME_COUNTRYNAME", ref addressPieces[ pieceCount - 1 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_POSTALCODE",	FilterStringSize("TBL_CONTACT.HOME_POSTALCODE", ref addressPieces[ pieceCount - 2 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_STATE",		FilterStringSize("TBL_CONTACT.HOME_STATE", ref addressPieces[ pieceCount - 3 ]));
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_CITY",		FilterStringSize("TBL_CONTACT.HOME_CITY", ref addressPieces[ pieceCount - 4 ]));

							if (pieceCount == 5)
								AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE1",	FilterStringSize("TBL_CONTACT.HOME_LINE1", ref addressPieces[ pieceCount - 5 ]));
							else if (pieceCount > 5)
							{
								System.Text.StringBuilder summary = new System.Text.StringBuilder();
								for (int i = pieceCount; i >= 5; i--)	// 0 ~ (pieceCount - 5)
									summary.Append(addressPieces[pieceCount - i]);

								// Also apply size limitation on summarized value.
								AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE1", summary.ToString(0, FilterStringSize("TBL_CONTACT.HOME_LINE1", summary.Length)));
							}

							// Init HomeLine 2 and 3.
							// Both have 50 character limitation.
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE2", "");
							AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE3", "");
							break;
						}
						SetErrorMessage((int)ErrorCodes.ErrIllegalAddress);
						return false;
					}

					default:
					{
						// Any other ID is written to the column named after the enum member, after
						// being cut to its declared size.
						string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
						AddFieldValue(m_NewContact, fieldName, FilterStringSize(fieldName, ref FieldValue));
						break;
					}
				}

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		/// <summary>
		/// Passing DateTime.MinValue leaves the field unset, because the DateTime overload of
		/// AddFieldValue skips it.
		/// </summary>
		public bool AddDateTimeFieldValue(ulong defineFieldID, DateTime FieldValue)
		{
			try
			{
				if (BeforeAddContact() == false)
					return false;
				
				FieldID fieldID = (FieldID)defineFieldID;

				string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
				AddFieldValue(m_NewContact, fieldName, FieldValue);

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		/// <summary>
		/// The bool is boxed and goes through the object overload, so false is written just like
		/// true; only read-only columns are skipped.
		/// </summary>
		public bool AddBoolFieldValue(ulong defineFieldID, bool FieldValue)
		{
			try
			{
				if (BeforeAddContact() == false)
					return false;

				FieldID fieldID = (FieldID)defineFieldID;

				string fieldName = string.Format("TBL_CONTACT.{0}", fieldID.ToString());
				AddFieldValue(m_NewContact, fieldName, FieldValue);

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}
		
		#endregion 


		// Update new contact to database. After this will get new contact GUID.
		public bool UpdateNewContact(out Guid GUID)
		{
			try
			{
				// The GUID returned is the ID captured when BeforeAddContact created the contact.
				// The contact stays held after Update, so further Add calls change it and another
				// UpdateNewContact saves it again until AfterAddContact runs.
				if (m_NewContact != null && m_NewContact.ID == m_NewContactGuid)
				{
					GUID = m_NewContact.ID;

					m_NewContact.Update();

					SetErrorMessage((int)ErrorCodes.ErrNone);
					return true;
				}

				// With no pending contact, because no Add call was made or AfterAddContact already
				// ran, the result is Guid.Empty with ErrAddNewContact.
				GUID = Guid.Empty;
				SetErrorMessage((int)ErrorCodes.ErrAddNewContact);

				return false;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				GUID = Guid.Empty;
				return false;
			}
		}


		// After add new contact.
		// Clear GUID of new contact.
		public void AfterAddContact()
		{
			// Calling this before UpdateNewContact discards the unsaved contact, and the next Add
			// call starts a new one.
			m_NewContactGuid = Guid.Empty;
			m_NewContact = null;
		}


		// Check whether the contact is creating.
		// *** Must be call when LogOff ***.
		public bool IsAddingNewContact()
		{
			// True from the first Add*FieldValue call until AfterAddContact, so a caller can check
			// whether an unsaved staged contact would be lost.
			if (m_NewContact != null && m_NewContact.ID == m_NewContactGuid)
				return true;

			return false;
		}

		#endregion

		#region Modify exist contact and fields

		// Update field value.
		private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue, FieldType type)
		{
			// Ignore NULL value field.
			if (FieldValue == null)
				return;

			// Check DateTime value whether null.
			if (type == FieldType.DateTime)
				if ((DateTime)FieldValue == DateTime.MinValue)
					return;

			// Reached only for a queued value that is present and, for dates, not MinValue; absent
			// entries cost no descriptor lookup.
			ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

			// Ignore read-only field.
			if (fieldDescriptor.IsReadOnly == false)
			{ 
				// The declared type picks the typed SetValue overload. If the queued object has a
				// different type, the cast throws and UpdateFields ends in its catch.
				switch (type)
				{
					case FieldType.Boolean:
						fieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
						break;

					case FieldType.DateTime:
						fieldDescriptor.SetValue(CurrentContact, (DateTime)FieldValue);
						break;

					case FieldType.Int32:
						fieldDescriptor.SetValue(CurrentContact, (int)FieldValue);
						break;

					case FieldType.String:
						fieldDescriptor.SetValue(CurrentContact, (string)FieldValue);
						break;

					default:
						fieldDescriptor.SetValue(CurrentContact, FieldValue);
						break;
				}

				// Each written field is saved by its own Update call, so a failure part-way leaves
				// the earlier fields already stored.
				CurrentContact.Update();
			}
		}
		
		// Modify contact fields.
		private bool UpdateFields()
		{
			// The first Update saves changes made directly on the contact object, namely the
			// FULLNAME and COMPANYNAME set by ModifyStringFieldValue, before the queued hashtable
			// entries are applied.
			try
			{
				// If got data, update into database.
				if (m_ExistedContact != null)
				{
					// Update contact
					m_ExistedContact.Update();

					// 1. 把read-only之外資料輸入資料庫裡面.
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE2",			m_ModifyFields["BUSINESS_LINE2"], FieldType.String);
					// Hashtable returns null for an absent key, so fields that were never modified
					// are skipped. Only the keys listed here are read; a value queued under any
					// other FieldID name stays in the table and is never written, and BIRTHDATE is
					// the only date key.
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BIRTHDATE",					m_ModifyFields["BIRTHDATE"], FieldType.DateTime);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE3",				m_ModifyFields["HOME_LINE3"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.MOBILE_PHONE",				m_ModifyFields["MOBILE_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ALTERNATE_PHONE",			m_ModifyFields["ALTERNATE_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.CONTACTWEBADDRESS",			m_ModifyFields["CONTACTWEBADDRESS"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.SPOUSENAME",				m_ModifyFields["SPOUSENAME"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_PHONE",			m_ModifyFields["BUSINESS_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME",		m_ModifyFields["BUSINESS_COUNTRYNAME"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.DEPARTMENT",				m_ModifyFields["DEPARTMENT"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.FAX_SUFFIX",				m_ModifyFields["FAX_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.CATEGORY",					m_ModifyFields["CATEGORY"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.MOBILE_SUFFIX",				m_ModifyFields["MOBILE_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER5",						m_ModifyFields["USER5"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER3",						m_ModifyFields["USER3"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE1",				m_ModifyFields["HOME_LINE1"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE1",			m_ModifyFields["BUSINESS_LINE1"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_CITY",					m_ModifyFields["HOME_CITY"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.LASTRESULTS",				m_ModifyFields["LASTRESULTS"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PERSONAL_EMAIL",			m_ModifyFields["PERSONAL_EMAIL"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_PHONE",				m_ModifyFields["HOME_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.INSTANTMSGID",				m_ModifyFields["INSTANTMSGID"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_SUFFIX",			m_ModifyFields["BUSINESS_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PAGER_SUFFIX",				m_ModifyFields["PAGER_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.SALUTATION",				m_ModifyFields["SALUTATION"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PAGER_PHONE",				m_ModifyFields["PAGER_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.FAX_PHONE",					m_ModifyFields["FAX_PHONE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE2",				m_ModifyFields["HOME_LINE2"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_EMAIL",			m_ModifyFields["BUSINESS_EMAIL"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_COUNTRYNAME",			m_ModifyFields["HOME_COUNTRYNAME"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_SUFFIX",				m_ModifyFields["HOME_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_STATE",			m_ModifyFields["BUSINESS_STATE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.REFERREDBY",				m_ModifyFields["REFERREDBY"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER10",					m_ModifyFields["USER10"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER7",						m_ModifyFields["USER7"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER6",						m_ModifyFields["USER6"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER4",						m_ModifyFields["USER4"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER2",						m_ModifyFields["USER2"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER1",						m_ModifyFields["USER1"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_CITY",				m_ModifyFields["BUSINESS_CITY"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE3",			m_ModifyFields["BUSINESS_LINE3"], FieldType.String);

					// Only person contact type has this field.
					if (m_ExistedContact.ContactType == ContactType.Person)
						UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ISPRIVATE",				m_ModifyFields["ISPRIVATE"], FieldType.Boolean);

					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER9",						m_ModifyFields["USER9"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER8",						m_ModifyFields["USER8"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_STATE",				m_ModifyFields["HOME_STATE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ALTERNATE_SUFFIX",			m_ModifyFields["ALTERNATE_SUFFIX"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.JOBTITLE",					m_ModifyFields["JOBTITLE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_POSTALCODE",			m_ModifyFields["HOME_POSTALCODE"], FieldType.String);
					UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_POSTALCODE",		m_ModifyFields["BUSINESS_POSTALCODE"], FieldType.String);

					// Success returns without setting an error; UpdateModifiedContact sets the
					// code afterwards.
					return true;
				}

				// Reached only when no contact is open.
				SetErrorMessage((int)ErrorCodes.ErrUpdateContact);
				return false;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		#region Function: Filter String Field Limitation <Private>		// DO NOT use override, it has declaimer attribute.

		// Get max length of specified string field.
		private ushort GetSizeOfStringField(ref ContactFieldDescriptor field)
		{
			// Starts at 0 and stays 0 if no StringSizeAttribute is found, in which case
			// FilterStringSize cuts any non-empty value to an empty string.
			ushort maxLength = 0;

			// The given field has multiple attributes.
			for (int i = 0; i < field.Attributes.Count; i++)
			{
				// Target is StringSizeAttribute attribute.
				AttributeCollection attributes = field.Attributes;
				// Attributes are matched by type name, and the first match wins.
				if (attributes[i].GetType().Name.Equals("StringSizeAttribute"))
				{
					StringSizeAttribute stringSize = (StringSizeAttribute)attributes[i];

					maxLength = stringSize.Size;
					break;
				}
			}

			return maxLength;
		}


		// Eliminate input string if its length beyond field limitation.
		// Only use for some specified string fields.
		private string FilterStringSize(string FieldName, ref string FieldValue)
		{
			ContactFieldDescriptor theField = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
			ushort maxLength = GetSizeOfStringField(ref theField);

			// For example, a 120-character value against a size of 100 returns its first 100
			// characters; shorter values are returned unchanged.
			if (FieldValue.Length > maxLength)
				return FieldValue.Substring(0, maxLength);

			return FieldValue;
		}


		/// <summary>
		/// Length-only variant for text still held in a StringBuilder: it returns the smaller of
		/// StringLength and the field size, which becomes the count passed to ToString(0, n).
		/// </summary>
		private int FilterStringSize(string FieldName, int StringLength)
		{
			ContactFieldDescriptor theField = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
			ushort maxLength = GetSizeOfStringField(ref theField);

			if (StringLength > maxLength)
				return maxLength;

			return StringLength;
		}

		#endregion

		
		#region Call ModifyStringFieldValue() before using another interface.

		// Modify string field value. provide contact GUID.
		public bool ModifyStringFieldValue(ref Guid GUID, ulong defineFieldID, string FieldValue)
		{
			// Nothing here touches the database. Name and company are set on the cached contact
			// object, other values are queued in m_ModifyFields, and UpdateModifiedContact saves
			// both. A GUID other than the open one discards the pending edits first.
			try
			{
				if (OpenExistedContact(ref GUID) == false)
					return false;

				FieldID fieldID = (FieldID)defineFieldID;

				switch (fieldID)
				{
					case FieldID.FULLNAME:
						// FULLNAME has 100 character limitation
						m_ExistedContact.FullName = FilterStringSize("TBL_CONTACT.FULLNAME", ref FieldValue);
						break;

					case FieldID.COMPANYNAME:
						// COMPANYNAME has 100 character limitation
						m_ExistedContact.Company = FilterStringSize("TBL_CONTACT.COMPANYNAME", ref FieldValue);
						break;


					// Address field added here is special.
					// It is composed by some fields.
					// Must be separated.

					case FieldID.BUSINESS_ADDRESS:	// <Line1; Line2; Line3; City; State; PostalCode; CountryName>
					{
						// Separate address to pieces.
						string[] addressPieces = FieldValue.Split(';');

						// Get piece number.
						int pieceCount = addressPieces.Length;

						if (pieceCount == 5)	// There are 5 pieces needing update.
						{
							// Store into temp hash table, update it later.
							m_ModifyFields["BUSINESS_COUNTRYNAME"] = FilterStringSize("TBL_CONTACT.BUSINESS_COUNTRYNAME", ref addressPieces[pieceCount - 1]);
							m_ModifyFields["BUSINESS_POSTALCODE"] = FilterStringSize("TBL_CONTACT.BUSINESS_POSTALCODE", ref addressPieces[pieceCount - 2]);
							m_ModifyFields["BUSINESS_STATE"] = FilterStringSize("TBL_CONTACT.BUSINESS_STATE", ref addressPieces[pieceCount - 3]);
							m_ModifyFields["BUSINESS_CITY"] = FilterStringSize("TBL_CONTACT.BUSINESS_CITY", ref addressPieces[pieceCount - 4]);

							// There is just 5 pieces (Line 1 <=> addressPieces[0]).
							if (pieceCount == 5)
								m_ModifyFields["BUSINESS_LINE1"] = FilterStringSize("TBL_CONTACT.BUSINESS_LINE1", ref addressPieces[pieceCount - 5]);

							// Init BusinessLine 2 and 3.
							// Both have 50 character limitation.
							m_ModifyFields["BUSINESS_LINE2"] = "";
							m_ModifyFields["BUSINESS_LINE3"] = "";
							break;
						}

						// Any other piece count queues nothing for this address.
						SetErrorMessage((int)ErrorCodes.ErrIllegalAddress);
						return false;
					}


					case FieldID.HOME_ADDRESS:	// <Line1; Line2; Line3; City; State; PostalCode; CountryName>
					{
						// Separate address to pieces.
						string[] addressPieces = FieldValue.Split(';');

						// Get piece number.
						int pieceCount = addressPieces.Length;

						// There are 5 pieces needing update.
						if (pieceCount == 5)
						{
							// Store into temp hash table, update it later.
							m_ModifyFields["HOME_COUNTRYNAME"] = FilterStringSize("TBL_CONTACT.HOME_COUNTRYNAME", ref addressPieces[pieceCount - 1]);
							m_ModifyFields["HOME_POSTALCODE"] = FilterStringSize("TBL_CONTACT.HOME_POSTALCODE", ref addressPieces[pieceCount - 2]);
							m_ModifyFields["HOME_STATE"] = FilterStringSize("TBL_CONTACT.HOME_STATE", ref addressPieces[pieceCount - 3]);
							m_ModifyFields["HOME_CITY"] = FilterStringSize("TBL_CONTACT.HOME_CITY", ref addressPieces[pieceCount - 4]);

							// There is just 5 pieces (Line 1 <=> addressPieces[0]).
							if (pieceCount == 5)
								m_ModifyFields["HOME_LINE1"] = FilterStringSize("TBL_CONTACT.HOME_LINE1", ref addressPieces[pieceCount - 5]);

							// Init HomeLine 2 and 3.
							// Both have 50 character limitation.
							m_ModifyFields["HOME_LINE2"] = "";
							m_ModifyFields["HOME_LINE3"] = "";
							break;
						}
						SetErrorMessage((int)ErrorCodes.ErrIllegalAddress);
						return false;
					}

					default:
					{
						// The key is the bare enum name; since UpdateFields reads a fixed set of
						// keys, the value is saved only when the name is one of them.
						string fieldName = fieldID.ToString();
						m_ModifyFields[fieldName] = FilterStringSize(string.Format("TBL_CONTACT.{0}", fieldName), ref FieldValue);
						break;
					}
				}

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		public bool ModifyDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, DateTime FieldValue)
		{
			try
			{
				if (OpenExistedContact(ref GUID) == false)
					return false;

				FieldID fieldID = (FieldID)defineFieldID;

				// Queued as a boxed DateTime; UpdateFields applies only the BIRTHDATE key and
				// skips MinValue there.
				m_ModifyFields[ fieldID.ToString() ] = FieldValue;

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}


		public bool ModifyBoolFieldValue(ref Guid GUID, ulong defineFieldID, bool FieldValue)
		{
			try
			{
				if (OpenExistedContact(ref GUID) == false)
					return false;

				FieldID fieldID = (FieldID)defineFieldID;

				// Queued as a boxed bool; only the ISPRIVATE key is applied, and only for Person
				// contacts.
				m_ModifyFields[ fieldID.ToString() ] = FieldValue;

				SetErrorMessage((int)ErrorCodes.ErrNone);
				return true;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}
		
		#endregion


		// Update modified fields to database.
		public bool UpdateModifiedContact(ref Guid GUID)
		{
			try
			{
				// Requires that this GUID is the contact already opened by an earlier Get or
				// Modify call; this method does not open one itself.
				if (m_ExistedContact == null || m_ExistedContact.ID != GUID)
				{
					SetErrorMessage((int)ErrorCodes.ErrUpdateContact);
					return false;
				}
				
				// Queued values stay in m_ModifyFields after success, so a second call writes them
				// again until CloseExistedContact or a different GUID clears them.
				bool result = UpdateFields();

				// Set error message.
				if (result == false)
					SetErrorMessage((int)ErrorCodes.ErrUpdateContact);
				else
					SetErrorMessage((int)ErrorCodes.ErrNone);

				// When UpdateFields fails inside its own catch, the exception text it stored has
				// already been replaced by the generic ErrUpdateContact message set just above.
				return result;
			}
			catch (Exception ex)
			{
				m_ErrorMessage = ex.Message;
				m_ErrorCode = (int)ErrorCodes.ErrNone;

				return false;
			}
		}

		#endregion
		#endregion
	}
}
