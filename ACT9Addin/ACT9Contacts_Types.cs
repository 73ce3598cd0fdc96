using System;
using System.Runtime.InteropServices;

namespace ACT9Addin
{
	/// <summary>
	/// Error codes that GetErrorCode reports; SetErrorMessage gives each its message.
	/// </summary>
	public enum ErrorCodes
	{
		ErrNone = 0,
		ErrGetMD5Hash,
		ErrGetContactGuid,
		ErrOpenContact,
		ErrBeforeGetContactGuid,
		ErrUpdateContact,
		ErrBeforeAddContact,
		ErrIllegalAddress,
		ErrAddNewContact,
		ErrDeleteContact
	}

	/// <summary>
	/// Field ids that callers pass as defineFieldID. A column's member name equals its column
	/// name, since the default branches build TBL_CONTACT.{name} from it.
	/// </summary>
	public enum FieldID : ulong
	{
		// Fields composed or held outside TBL_CONTACT's plain columns.
		FULLNAME,
		COMPANYNAME,
		TYPENUM,
		ACCESS_LEVEL,
		BUSINESS_ADDRESS,	// <Line1;City;State;PostalCode;CountryName>
		HOME_ADDRESS,		// <Line1;City;State;PostalCode;CountryName>

		// Name and job.
		FIRSTNAME, MIDDLENAME, LASTNAME, NAMEPREFIX, NAMESUFFIX, SALUTATION, SPOUSENAME,
		JOBTITLE, DEPARTMENT, CATEGORY, REFERREDBY, LASTRESULTS,
		CREATEUSERNAME, EDITUSERNAME, MANAGERUSERNAME,

		// Addresses.
		BUSINESS_LINE1, BUSINESS_LINE2, BUSINESS_LINE3, BUSINESS_CITY, BUSINESS_STATE, BUSINESS_POSTALCODE, BUSINESS_COUNTRYNAME,
		HOME_LINE1, HOME_LINE2, HOME_LINE3, HOME_CITY, HOME_STATE, HOME_POSTALCODE, HOME_COUNTRYNAME,

		// Phones, e-mail and web.
		BUSINESS_PHONE, BUSINESS_SUFFIX, HOME_PHONE, HOME_SUFFIX, MOBILE_PHONE, MOBILE_SUFFIX, FAX_PHONE, FAX_SUFFIX,
		PAGER_PHONE, PAGER_SUFFIX, ALTERNATE_PHONE, ALTERNATE_SUFFIX, BUSINESS_EMAIL, PERSONAL_EMAIL, CONTACTWEBADDRESS, INSTANTMSGID,

		// User fields.
		USER1, USER2, USER3, USER4, USER5, USER6, USER7, USER8, USER9, USER10,

		// Dates.
		BIRTHDATE, CREATEDATE, EDITDATE, LASTATTEMPTDATE, LASTEMAILDATE, LASTLETTERDATE, LASTMEETDATE, LASTREACHDATE,

		// Flags.
		ISIMPORTED, ISPRIVATE
	}

	/// <summary>
	/// A whole contact record: GetContact fills it and AddContact reads it.
	/// </summary>
	public struct ACT9ContactFields
	{
		public string FULLNAME, COMPANYNAME, TYPENUM, ACCESS_LEVEL;

		public string FIRSTNAME, MIDDLENAME, LASTNAME, NAMEPREFIX, NAMESUFFIX, SALUTATION, SPOUSENAME;
		public string JOBTITLE, DEPARTMENT, CATEGORY, REFERREDBY, LASTRESULTS;
		public string CREATEUSERNAME, EDITUSERNAME, MANAGERUSERNAME;

		public string BUSINESS_LINE1, BUSINESS_LINE2, BUSINESS_LINE3, BUSINESS_CITY, BUSINESS_STATE, BUSINESS_POSTALCODE, BUSINESS_COUNTRYNAME;
		public string HOME_LINE1, HOME_LINE2, HOME_LINE3, HOME_CITY, HOME_STATE, HOME_POSTALCODE, HOME_COUNTRYNAME;

		public string BUSINESS_PHONE, BUSINESS_SUFFIX, HOME_PHONE, HOME_SUFFIX, MOBILE_PHONE, MOBILE_SUFFIX, FAX_PHONE, FAX_SUFFIX;
		public string PAGER_PHONE, PAGER_SUFFIX, ALTERNATE_PHONE, ALTERNATE_SUFFIX, BUSINESS_EMAIL, PERSONAL_EMAIL, CONTACTWEBADDRESS, INSTANTMSGID;

		public string USER1, USER2, USER3, USER4, USER5, USER6, USER7, USER8, USER9, USER10;

		public DateTime BIRTHDATE, CREATEDATE, EDITDATE, LASTATTEMPTDATE, LASTEMAILDATE, LASTLETTERDATE, LASTMEETDATE, LASTREACHDATE;

		public bool ISIMPORTED, ISPRIVATE;
	}

	/// <summary>
	/// Value types that UpdateFieldValue casts a queued value to.
	/// </summary>
	public enum FieldType
	{
		Boolean,
		DateTime,
		Int32,
		String
	}

	/// <summary>
	/// COM event interface of ACT9Contacts. No event is raised, so it has no members.
	/// </summary>
	[Guid("5B0E8C52-7A4D-4F3B-9C61-2E8D4A7F1B93"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ACT9Contacts_Events
	{
	}
}
