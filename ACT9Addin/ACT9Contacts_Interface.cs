/*
 * Declares a contact interface with a fixed GUID for COM interop, whose methods mostly return a
 * bool status and pass data back through out or ref parameters, while error text and codes come
 * from separate calls.
 */
namespace ACT9Addin
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The GuidAttribute fixes the interface ID that COM clients bind to, so changing it breaks
    /// clients built against this value.
    /// </summary>
    [Guid("DAA32D46-3104-44d2-98C8-FAA181DCB8D4")]
    public interface ACT9Contacts_Interface
    {
        void GetErrorMessage(out string ErrorMessage);
        bool LogOn(string XmlPADFile, string UserName, string Password);
        void LogOff();
        bool GetContactListCount(ref int Count);
        bool BeforeGetContactGuid();
        /// <summary>
        /// The GUID comes back through the ref parameter, and the bool result says whether that
        /// value was filled in.
        /// </summary>
        bool GetContactGuid(int Index, ref Guid GUID);
        void AfterGetContactGuid();
        bool DeleteContact(ref Guid GUID);
        bool GetStringFieldValue(ref Guid GUID, ulong defineFieldID, out string FieldValue);
        bool GetDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, out DateTime FieldValue);
        bool GetBoolFieldValue(ref Guid GUID, ulong defineFieldID, out bool FieldValue);
        void CloseExistedContact();
        bool IsAddingNewContact();
        bool AddStringFieldValue(ulong defineFieldID, string FieldValue);
        bool AddDateTimeFieldValue(ulong defineFieldID, DateTime FieldValue);
        bool AddBoolFieldValue(ulong defineFieldID, bool FieldValue);
        /// <summary>
        /// Unlike the ref-based methods, the new contact's GUID is only an output here.
        /// </summary>
        bool UpdateNewContact(out Guid GUID);
        void AfterAddContact();
        bool ModifyStringFieldValue(ref Guid GUID, ulong defineFieldID, string FieldValue);
        bool ModifyDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, DateTime FieldValue);
        bool ModifyBoolFieldValue(ref Guid GUID, ulong defineFieldID, bool FieldValue);
        bool UpdateModifiedContact(ref Guid GUID);
        /// <summary>
        /// Length is passed by reference, so the caller supplies a value that the method can also
        /// change.
        /// </summary>
        bool GetMD5Hash(out string Result, ref int Length);
        void GetErrorCode(ref int ErrorCode);
    }
}
