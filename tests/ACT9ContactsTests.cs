/*
 * Exercises ACT9Contacts end to end through its calls that return true or false. Each test first
 * writes its own PAD file and logs on to it in the constructor, then adds, modifies, reads, lists
 * or deletes contacts, and Dispose logs off and deletes the file. The helpers wrap three things:
 * the add-then-save sequence, a single field read, and the error-code check, so that a false
 * return becomes an assertion failure. The first region checks each job's result, and the last
 * checks the rules those jobs rest on: address splitting, trimming to field size, read-only
 * fields, My Record's privacy and calls made before log-on.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ACT9Addin;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The contacts library's jobs, run through ACT9Contacts on the stand-in framework. Each test
	/// logs on to a PAD file of its own, so it starts with only the user's My Record.
	/// </summary>
	public class ACT9ContactsTests : IDisposable
	{
		/// <summary>
		/// A fresh GUID in the name keeps each test's PAD file apart from every other, so no test
		/// sees contacts that another test added.
		/// </summary>
		private string m_PadFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pad");
		private ACT9Contacts m_Contacts = new ACT9Contacts();

		public ACT9ContactsTests()
		{
			// LogOn needs the file to exist, as the failed log-on to a missing path further down
			// shows; the content written here is only an empty root element.
			File.WriteAllText(m_PadFile, "<PADFile/>");
			Assert.True(m_Contacts.LogOn(m_PadFile, "Tester", "secret"));
		}

		public void Dispose()
		{
			m_Contacts.LogOff();
			File.Delete(m_PadFile);
		}

		#region helpers

		/// <summary>
		/// Follows the add sequence: adding a field opens a new contact, UpdateNewContact saves it
		/// and returns its GUID, and AfterAddContact ends the adding state so that the next
		/// AddStringFieldValue starts a separate contact.
		/// </summary>
		private Guid AddPerson(string fullName)
		{
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.FULLNAME, fullName));
			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));
			m_Contacts.AfterAddContact();
			return guid;
		}

		private string GetString(Guid guid, FieldID field)
		{
			string value;
			Assert.True(m_Contacts.GetStringFieldValue(ref guid, (ulong)field, out value));
			return value;
		}

		private void AssertError(ErrorCodes expected)
		{
			// The code starts at -1 rather than a default 0, so the assertion reflects what
			// GetErrorCode actually wrote.
			int code = -1;
			m_Contacts.GetErrorCode(ref code);
			Assert.Equal((int)expected, code);
		}

		#endregion

		#region the jobs

		[Fact]
		public void LogOnGivesTheHashOfPadAndUserUntilLogOff()
		{
			// A separate instance is used because the constructor has already logged m_Contacts
			// on, and this one must start with no session.
			ACT9Contacts fresh = new ACT9Contacts();
			string hash;
			int length = -1;
			// Before any log-on the hash is refused and its length is set to 0.
			Assert.False(fresh.GetMD5Hash(out hash, ref length));
			Assert.Equal(0, length);

			Assert.True(fresh.LogOn(m_PadFile, "Tester", ""));
			Assert.True(fresh.GetMD5Hash(out hash, ref length));
			// The expected hash is MD5 over the PAD path followed by the user name, in the default
			// encoding, written as 32 lowercase hex digits. The password is not part of it, so the
			// empty password here matches the constructor's "secret" log-on.
			byte[] expected = MD5.Create().ComputeHash(Encoding.Default.GetBytes(m_PadFile + "Tester"));
			Assert.Equal(BitConverter.ToString(expected).Replace("-", "").ToLowerInvariant(), hash);
			Assert.Equal(32, length);

			// After LogOff the hash is refused again.
			fresh.LogOff();
			Assert.False(fresh.GetMD5Hash(out hash, ref length));

			// A failed log-on to a missing file also leaves no hash, and the message reported is
			// the contact-ID error.
			Assert.False(fresh.LogOn(m_PadFile + ".missing", "Tester", ""));
			Assert.False(fresh.GetMD5Hash(out hash, ref length));
			fresh.GetErrorMessage(out hash);
			Assert.Equal("Get contact ID error.", hash);
		}

		[Fact]
		public void ContactListCountCountsMyRecordOnceAndAddedContacts()
		{
			AddPerson("Ann");
			// Logging on again to the same PAD keeps the contact added before, so the count is My
			// Record plus Ann (2), with My Record counted only once.
			Assert.True(m_Contacts.LogOn(m_PadFile, "Tester", ""));
			int count = 0;
			Assert.True(m_Contacts.GetContactListCount(ref count));
			Assert.Equal(2, count);
		}

		[Fact]
		public void ContactGuidsAreListedBetweenBeforeAndAfter()
		{
			Guid added = AddPerson("Ann");
			Guid first = Guid.Empty, second = Guid.Empty, third = Guid.Empty;
			// GetContactGuid works only between BeforeGetContactGuid and AfterGetContactGuid.
			// Indexes run from 0 to count - 1, so with My Record and Ann present, index 2 is out
			// of range.
			Assert.True(m_Contacts.BeforeGetContactGuid());
			Assert.True(m_Contacts.GetContactGuid(0, ref first));
			Assert.True(m_Contacts.GetContactGuid(1, ref second));
			Assert.False(m_Contacts.GetContactGuid(2, ref third));
			m_Contacts.AfterGetContactGuid();

			// This test leaves the order of the two GUIDs open; it only requires that Ann is one
			// of them and that they differ.
			Assert.Contains(added, new Guid[] { first, second });
			Assert.NotEqual(first, second);
			// Once AfterGetContactGuid has run, even index 0 is refused, with ErrGetContactGuid.
			Assert.False(m_Contacts.GetContactGuid(0, ref first));
			AssertError(ErrorCodes.ErrGetContactGuid);
		}

		[Fact]
		public void GetContactFillsTheWholeRecord()
		{
			// All fields added before UpdateNewContact land in the same new contact.
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.FULLNAME, "Ann Lee"));
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.NAMEPREFIX, "Dr."));
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.NAMESUFFIX, "Jr."));
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.MOBILE_PHONE, "555-0100"));
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.MOBILE_SUFFIX, "12"));
			Assert.True(m_Contacts.AddBoolFieldValue((ulong)FieldID.ISPRIVATE, true));
			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));

			ACT9ContactFields fields = new ACT9ContactFields();
			Assert.True(m_Contacts.GetContact(ref guid, ref fields));
			Assert.Equal("Ann Lee", fields.FULLNAME);
			// The library fills TYPENUM, CREATEUSERNAME, ACCESS_LEVEL and CREATEDATE itself: a new
			// contact is a Person created by the logged-on user, and ISPRIVATE set to true reads
			// back as the Private access level.
			Assert.Equal("Person", fields.TYPENUM);
			Assert.Equal("Dr.", fields.NAMEPREFIX);
			Assert.Equal("Jr.", fields.NAMESUFFIX);
			Assert.Equal("555-0100", fields.MOBILE_PHONE);
			Assert.Equal("12", fields.MOBILE_SUFFIX);
			Assert.Equal("Tester", fields.CREATEUSERNAME);
			Assert.True(fields.ISPRIVATE);
			Assert.Equal("Private", fields.ACCESS_LEVEL);
			Assert.NotEqual(DateTime.MinValue, fields.CREATEDATE);
			// A date that was never set reads back as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, fields.BIRTHDATE);
		}

		[Fact]
		public void FieldsOfOneContactAreReadIncludingComposedAddresses()
		{
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.BUSINESS_ADDRESS, "1 Main St;Springfield;IL;62701;USA"));
			// Empty pieces are accepted as long as there are five of them, and the address reads
			// back with the same empty pieces.
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.HOME_ADDRESS, ";Shelbyville;;;"));
			Assert.True(m_Contacts.AddDateTimeFieldValue((ulong)FieldID.BIRTHDATE, new DateTime(1980, 5, 17)));
			Assert.True(m_Contacts.AddBoolFieldValue((ulong)FieldID.ISIMPORTED, true));
			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));

			// Reading a whole address joins its parts back together with the separators; a single
			// part such as BUSINESS_STATE can also be read on its own.
			Assert.Equal("1 Main St;Springfield;IL;62701;USA", GetString(guid, FieldID.BUSINESS_ADDRESS));
			Assert.Equal(";Shelbyville;;;", GetString(guid, FieldID.HOME_ADDRESS));
			Assert.Equal("IL", GetString(guid, FieldID.BUSINESS_STATE));
			DateTime birthDate;
			Assert.True(m_Contacts.GetDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, out birthDate));
			Assert.Equal(new DateTime(1980, 5, 17), birthDate);
			bool imported;
			Assert.True(m_Contacts.GetBoolFieldValue(ref guid, (ulong)FieldID.ISIMPORTED, out imported));
			Assert.True(imported);
			// Reading goes through an opened existing contact (an unknown GUID fails with
			// ErrOpenContact), and CloseExistedContact releases it.
			m_Contacts.CloseExistedContact();
		}

		[Fact]
		public void AddContactSavesARecordInOneCall()
		{
			ACT9ContactFields fields = new ACT9ContactFields();
			fields.FULLNAME = "Bob Ray";
			fields.COMPANYNAME = "Acme";
			fields.MOBILE_PHONE = "555-0101";
			fields.MOBILE_SUFFIX = "7";
			fields.BIRTHDATE = new DateTime(1975, 1, 2);
			// AddContact adds and saves in one call and leaves no contact being added, as the
			// IsAddingNewContact check at the end shows.
			Assert.True(m_Contacts.AddContact(ref fields));

			Guid guid = Guid.Empty;
			Assert.True(m_Contacts.BeforeGetContactGuid());
			// Index 1 is the new contact, because the fresh PAD held only My Record, at index 0.
			Assert.True(m_Contacts.GetContactGuid(1, ref guid));
			ACT9ContactFields saved = new ACT9ContactFields();
			Assert.True(m_Contacts.GetContact(ref guid, ref saved));
			Assert.Equal("Acme", saved.COMPANYNAME);
			Assert.Equal("555-0101", saved.MOBILE_PHONE);
			Assert.Equal("7", saved.MOBILE_SUFFIX);
			Assert.Equal(new DateTime(1975, 1, 2), saved.BIRTHDATE);
			Assert.False(m_Contacts.IsAddingNewContact());
		}

		[Fact]
		public void AddingFieldByFieldSavesOnUpdateNewContact()
		{
			Assert.False(m_Contacts.IsAddingNewContact());
			// Adding the first field starts a new contact, but it is not counted until it is
			// saved, so the count stays at 1 (My Record alone).
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.JOBTITLE, "Buyer"));
			Assert.True(m_Contacts.IsAddingNewContact());
			int count = 0;
			Assert.True(m_Contacts.GetContactListCount(ref count));
			Assert.Equal(1, count);

			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));
			Assert.Equal("Buyer", GetString(guid, FieldID.JOBTITLE));
			m_Contacts.AfterAddContact();
			Assert.False(m_Contacts.IsAddingNewContact());
			// With the adding ended by AfterAddContact, UpdateNewContact has nothing to save and
			// fails with ErrAddNewContact.
			Assert.False(m_Contacts.UpdateNewContact(out guid));
			AssertError(ErrorCodes.ErrAddNewContact);
		}

		[Fact]
		public void ModifiedFieldsAreSavedByUpdateModifiedContact()
		{
			Guid guid = AddPerson("Ann");
			// Modify calls collect changes on the opened contact, and only UpdateModifiedContact
			// writes them. Setting a whole address also fills its parts, such as HOME_LINE1 and
			// HOME_COUNTRYNAME.
			Assert.True(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.FULLNAME, "Ann Lee"));
			Assert.True(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.JOBTITLE, "Buyer"));
			Assert.True(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.HOME_ADDRESS, "2 Oak Ave;Shelbyville;IL;62565;USA"));
			Assert.True(m_Contacts.ModifyDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, new DateTime(1980, 5, 17)));
			Assert.True(m_Contacts.ModifyBoolFieldValue(ref guid, (ulong)FieldID.ISPRIVATE, true));
			Assert.True(m_Contacts.UpdateModifiedContact(ref guid));
			m_Contacts.CloseExistedContact();

			ACT9ContactFields saved = new ACT9ContactFields();
			Assert.True(m_Contacts.GetContact(ref guid, ref saved));
			Assert.Equal("Ann Lee", saved.FULLNAME);
			Assert.Equal("Buyer", saved.JOBTITLE);
			Assert.Equal("2 Oak Ave", saved.HOME_LINE1);
			Assert.Equal("USA", saved.HOME_COUNTRYNAME);
			Assert.Equal(new DateTime(1980, 5, 17), saved.BIRTHDATE);
			Assert.True(saved.ISPRIVATE);
		}

		[Fact]
		public void DeleteContactDeletesPersonsOnly()
		{
			Guid person = AddPerson("Ann");
			Guid myRecord = Guid.Empty;
			Assert.True(m_Contacts.BeforeGetContactGuid());
			Assert.True(m_Contacts.GetContactGuid(0, ref myRecord));

			Assert.True(m_Contacts.DeleteContact(ref person));
			// My Record cannot be deleted, and deleting the same person a second time fails, which
			// leaves the count at 1.
			Assert.False(m_Contacts.DeleteContact(ref myRecord));
			AssertError(ErrorCodes.ErrDeleteContact);
			Assert.False(m_Contacts.DeleteContact(ref person));
			int count = 0;
			Assert.True(m_Contacts.GetContactListCount(ref count));
			Assert.Equal(1, count);
		}

		[Fact]
		public void ErrorMessageAndCodeDescribeTheLastCall()
		{
			Guid unknown = Guid.NewGuid();
			string value;
			// An unknown GUID fails when the contact is opened, giving ErrOpenContact and its
			// message.
			Assert.False(m_Contacts.GetStringFieldValue(ref unknown, (ulong)FieldID.FULLNAME, out value));
			AssertError(ErrorCodes.ErrOpenContact);
			m_Contacts.GetErrorMessage(out value);
			Assert.Equal("Open existed contact error.", value);

			int count = 0;
			// A successful call resets the code to ErrNone and the message to empty, so both
			// describe only the last call.
			Assert.True(m_Contacts.GetContactListCount(ref count));
			AssertError(ErrorCodes.ErrNone);
			m_Contacts.GetErrorMessage(out value);
			Assert.Equal(string.Empty, value);
		}

		#endregion

		#region the rules the jobs rest on

		[Fact]
		public void AddressesSplitIntoFivePieces()
		{
			// More than five pieces: the leading ones are joined into Line1, trimmed to 50.
			string street = new string('a', 30) + ";" + new string('b', 30);
			// Six pieces: the first two (30 a's and 30 b's) are joined without the separator into
			// 60 characters and cut to 50, giving 30 a's and 20 b's. The last four pieces fill the
			// city and the parts after it.
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.BUSINESS_ADDRESS, street + ";Springfield;IL;62701;USA"));
			// Four pieces are too few and fail with ErrIllegalAddress. The failure does not end
			// the contact being added, so UpdateNewContact still saves the business address.
			Assert.False(m_Contacts.AddStringFieldValue((ulong)FieldID.HOME_ADDRESS, "Springfield;IL;62701;USA"));
			AssertError(ErrorCodes.ErrIllegalAddress);
			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));
			Assert.Equal(new string('a', 30) + new string('b', 20), GetString(guid, FieldID.BUSINESS_LINE1));
			Assert.Equal("Springfield", GetString(guid, FieldID.BUSINESS_CITY));

			// Modifying takes exactly five.
			Assert.False(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.BUSINESS_ADDRESS, "1;2 Main St;Springfield;IL;62701;USA"));
			// The six-piece form that adding accepted is refused when modifying.
			AssertError(ErrorCodes.ErrIllegalAddress);
		}

		[Fact]
		public void StringsAreTrimmedToTheFieldSize()
		{
			// Strings are cut to the field's size: the 120-character name is cut to FULLNAME's
			// 100, and 60 characters to BUSINESS_LINE2's 50.
			Guid guid = AddPerson(new string('n', 120));
			Assert.Equal(100, GetString(guid, FieldID.FULLNAME).Length);
			Assert.True(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.BUSINESS_LINE2, new string('l', 60)));
			Assert.True(m_Contacts.UpdateModifiedContact(ref guid));
			Assert.Equal(50, GetString(guid, FieldID.BUSINESS_LINE2).Length);
		}

		[Fact]
		public void ReadOnlyFieldsAreSkippedAndMinValueLeavesDatesUnset()
		{
			// CREATEUSERNAME, like EDITUSERNAME below, is read-only: setting it reports success,
			// but the saved value stays the logged-on user.
			Assert.True(m_Contacts.AddStringFieldValue((ulong)FieldID.CREATEUSERNAME, "Intruder"));
			// DateTime.MinValue means leave the date alone. On add the birth date stays unset, and
			// on a later modify it keeps the 1980 date instead of clearing it.
			Assert.True(m_Contacts.AddDateTimeFieldValue((ulong)FieldID.BIRTHDATE, DateTime.MinValue));
			Guid guid;
			Assert.True(m_Contacts.UpdateNewContact(out guid));
			Assert.Equal("Tester", GetString(guid, FieldID.CREATEUSERNAME));
			DateTime birthDate;
			Assert.True(m_Contacts.GetDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, out birthDate));
			Assert.Equal(DateTime.MinValue, birthDate);

			Assert.True(m_Contacts.ModifyDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, new DateTime(1980, 5, 17)));
			Assert.True(m_Contacts.ModifyStringFieldValue(ref guid, (ulong)FieldID.EDITUSERNAME, "Intruder"));
			Assert.True(m_Contacts.UpdateModifiedContact(ref guid));
			Assert.True(m_Contacts.ModifyDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, DateTime.MinValue));
			Assert.True(m_Contacts.UpdateModifiedContact(ref guid));
			m_Contacts.CloseExistedContact();
			Assert.Equal("Tester", GetString(guid, FieldID.EDITUSERNAME));
			Assert.True(m_Contacts.GetDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, out birthDate));
			Assert.Equal(new DateTime(1980, 5, 17), birthDate);
		}

		[Fact]
		public void ChangesStayUnsavedWhenClosedOrForAnotherContact()
		{
			Guid ann = AddPerson("Ann");
			Guid bob = AddPerson("Bob");
			Assert.True(m_Contacts.ModifyStringFieldValue(ref ann, (ulong)FieldID.FULLNAME, "Ann Lee"));
			// Changes belong to the contact they were made on, so updating Bob fails with
			// ErrUpdateContact. CloseExistedContact then drops Ann's pending change, so her later
			// update fails and her name stays "Ann".
			Assert.False(m_Contacts.UpdateModifiedContact(ref bob));
			AssertError(ErrorCodes.ErrUpdateContact);
			m_Contacts.CloseExistedContact();
			Assert.False(m_Contacts.UpdateModifiedContact(ref ann));
			Assert.Equal("Ann", GetString(ann, FieldID.FULLNAME));
		}

		[Fact]
		public void MyRecordKeepsItsPrivacy()
		{
			Guid myRecord = Guid.Empty;
			Assert.True(m_Contacts.BeforeGetContactGuid());
			Assert.True(m_Contacts.GetContactGuid(0, ref myRecord));
			// Index 0 holds My Record, whose TYPENUM is MyRecord. Setting its ISPRIVATE is
			// accepted and saved, yet its access level stays Public.
			Assert.Equal("MyRecord", GetString(myRecord, FieldID.TYPENUM));
			Assert.True(m_Contacts.ModifyBoolFieldValue(ref myRecord, (ulong)FieldID.ISPRIVATE, true));
			Assert.True(m_Contacts.UpdateModifiedContact(ref myRecord));
			Assert.Equal("Public", GetString(myRecord, FieldID.ACCESS_LEVEL));
		}

		[Fact]
		public void CallsBeforeLogOnFail()
		{
			// On an instance that has not logged on, every call tried here fails and leaves a
			// non-empty error message.
			ACT9Contacts fresh = new ACT9Contacts();
			int count = 0;
			Assert.False(fresh.GetContactListCount(ref count));
			Assert.False(fresh.BeforeGetContactGuid());
			Assert.False(fresh.AddStringFieldValue((ulong)FieldID.FULLNAME, "Ann"));
			string message;
			fresh.GetErrorMessage(out message);
			Assert.NotEmpty(message);
		}

		#endregion
	}
}
