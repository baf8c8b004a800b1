/*
 * Turns LDAP error codes into named descriptions and wraps failures in the project's
 * LDAPException. A lazily created singleton fills a static table of LDAPExceptionInfo entries the
 * first time Instance is read. Resolve looks an error code up in that table, and ResolveThrow uses
 * the result to pick which LDAPException constructor builds the exception it returns. Codes that
 * are not in the table resolve to null and produce an LDAPException built from the original
 * exception alone.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Collections.Generic;

namespace TelneLor.Server.LDAP
{
	// See http://www.ldapexplorer.com/en/manual/109050000-ldap-c-sharp-error-codes.htm for more detail.
	public class LDAPExceptionInfo
	{
		/// <summary>
		/// Held as UInt16; compared with LdapException.ErrorCode, an int, it is widened, so
		/// negative codes or codes above 65535 never find an entry.
		/// </summary>
		public UInt16 ErrorCode { get; set; }
		/// <summary>
		/// Symbolic constant name such as LDAP_TIMEOUT; like Description it is stored for callers
		/// and never used in lookup.
		/// </summary>
		public string Name { get; set; }
		public string Description { get; set; } 
		/// <summary>
		/// Stores the three values without checks, so a null name or description is kept as given.
		/// </summary>
		public LDAPExceptionInfo(UInt16 code, string name, string desc)
		{
			ErrorCode = code; Name = name; Description = desc;
		}
	}
	/// <summary>
	/// Maps numeric LDAP result and client error codes to LDAPExceptionInfo entries and builds
	/// LDAPException objects from them. Resolve and ResolveThrow are instance methods, so callers
	/// go through Instance, which guarantees the table has been filled first.
	/// </summary>
	public class LDAPExceptionResolver
	{
		/// <summary>
		/// Lazy&lt;T&gt; in its default mode runs the private constructor at most once, on the
		/// first read of Instance, even when threads race; that single run is what keeps the static
		/// table free of repeated entries.
		/// </summary>
		private static readonly Lazy<LDAPExceptionResolver> instance = new Lazy<LDAPExceptionResolver>(() => new LDAPExceptionResolver());
		public static LDAPExceptionResolver Instance { get { return instance.Value; } }
		/// <summary>
		/// Static and shared by the one instance; it stays empty until Instance is first read,
		/// because only the constructor fills it.
		/// </summary>
		private static List<LDAPExceptionInfo> codeStore = new List<LDAPExceptionInfo>();

		/// <summary>
		/// Private so the Lazy factory is its only caller. Entries are appended in two blocks: the
		/// client-side codes 81 to 97 first, then the result codes 0 to 80.
		/// </summary>
		private LDAPExceptionResolver()
		{
			// The client-side block is contiguous: every code from 81 through 97 has an entry, 17
			// in all.
			codeStore.Add(new LDAPExceptionInfo(81, "LDAP_SERVER_DOWN", "Indicates that the LDAP libraries cannot establish an initial connection with the LDAP server. Either the LDAP server is down or the specified host name or port number is incorrect."));
			codeStore.Add(new LDAPExceptionInfo(82, "LDAP_LOCAL_ERROR", "Indicates that the LDAP client has an error. This is usually a failed dynamic memory allocation error or failed certificate validation."));
			codeStore.Add(new LDAPExceptionInfo(83, "LDAP_ENCODING_ERROR", "Indicates that the LDAP client encountered errors when encoding an LDAP request intended for the LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(84, "LDAP_DECODING_ERROR", "Indicates that the LDAP client encountered errors when decoding an LDAP response from the LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(85, "LDAP_TIMEOUT", "Indicates that the time limit of the LDAP client was exceeded while waiting for a result."));
			codeStore.Add(new LDAPExceptionInfo(86, "LDAP_AUTH_UNKNOWN", "Indicates that the ldap_bind or ldap_bind_s function was called with an unknown authentication method."));
			codeStore.Add(new LDAPExceptionInfo(87, "LDAP_FILTER_ERROR", "Indicates that the ldap_search function was called with an invalid search filter."));
			codeStore.Add(new LDAPExceptionInfo(88, "LDAP_USER_CANCELLED", "Indicates that the user cancelled the LDAP operation."));
			codeStore.Add(new LDAPExceptionInfo(89, "LDAP_PARAM_ERROR", "Indicates that an LDAP function was called with an invalid parameter value (for example, the ld parameter is NULL)."));
			codeStore.Add(new LDAPExceptionInfo(90, "LDAP_NO_MEMORY", "Indicates that a dynamic memory allocation function failed when calling an LDAP function."));
			codeStore.Add(new LDAPExceptionInfo(91, "LDAP_CONNECT_ERROR", "Indicates that the LDAP client has lost either its connection or cannot establish a connection to the LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(92, "LDAP_NOT_SUPPORTED", "Indicates that the requested functionality is not supported by the client. For example, if the LDAP client is established as an LDAPv2 client, the libraries set this error code when the client requests LDAPv3 functionality."));
			codeStore.Add(new LDAPExceptionInfo(93, "LDAP_CONTROL_NOT_FOUND", "Indicates that the client requested a control that the libraries cannot find in the list of supported controls sent by the LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(94, "LDAP_NO_RESULTS_RETURNED", "Indicates that the LDAP server sent no results. When the ldap_parse_result function is called, no result code is included in the server's response."));
			codeStore.Add(new LDAPExceptionInfo(95, "LDAP_MORE_RESULTS_TO_RETURN", "Indicates that more results are chained in the result message. The libraries set this code when the call to the ldap_parse_result function reveals that additional result codes are available."));
			codeStore.Add(new LDAPExceptionInfo(96, "LDAP_CLIENT_LOOP", "Indicates the LDAP libraries detected a loop. Usually this happens when following referrals."));
			codeStore.Add(new LDAPExceptionInfo(97, "LDAP_REFERRAL_LIMIT_EXCEEDED", "Indicates that the referral exceeds the hop limit. The hop limit determines how many servers the client can hop through to retrieve data."));

			// The result-code block has gaps: 9, 15, 22 to 31, 37 to 47, 55 to 63 and 72 to 79
			// have no entry, so Resolve returns null for them and ResolveThrow falls back to the
			// one-argument LDAPException. Code 0 has an entry too, so an exception carrying 0
			// resolves to it rather than to null.
			codeStore.Add(new LDAPExceptionInfo(0,	  "LDAP_SUCCESS", "Indicates the requested client operation completed successfully."));
			codeStore.Add(new LDAPExceptionInfo(1,	  "LDAP_OPERATIONS_ERROR", "Indicates an internal error. The server is unable to respond with a more specific error and is also unable to properly respond to a request. It does not indicate that the client has sent an erroneous message. In NDS 8.3x through NDS 7.xx,this was the default error for NDS errors that did not map to an LDAP error code. To conform to the new LDAP drafts, NDS 8.5 uses 80 (0x50) for such errors."));
			codeStore.Add(new LDAPExceptionInfo(2,	  "LDAP_PROTOCOL_ERROR", "Indicates that the server has received an invalid or malformed request from the client."));
			codeStore.Add(new LDAPExceptionInfo(3,	  "LDAP_TIMELIMIT_EXCEEDED", "Indicates that the operation's time limit specified by either the client or the server has been exceeded. On search operations, incomplete results are returned."));
			codeStore.Add(new LDAPExceptionInfo(4,	  "LDAP_SIZELIMIT_EXCEEDED", "Indicates that in a search operation, the size limit specified by the client or the server has been exceeded. Incomplete results are returned."));
			// Codes 0, 5, 6, 10 and 14 are described by their own entries as non-error outcomes;
			// lookup does not tell them apart from failures, and ResolveThrow builds an
			// LDAPException for them the same way.
			codeStore.Add(new LDAPExceptionInfo(5,	  "LDAP_COMPARE_FALSE", "Does not indicate an error condition. Indicates that the results of a compare operation are false."));
			codeStore.Add(new LDAPExceptionInfo(6,	  "LDAP_COMPARE_TRUE", "Does not indicate an error condition. Indicates that the results of a compare operation are true."));
			codeStore.Add(new LDAPExceptionInfo(7,	  "LDAP_AUTH_METHOD_NOT_SUPPORTED", "Indicates that during a bind operation the client requested an authentication method not supported by the LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(8,	  "LDAP_STRONG_AUTH_REQUIRED", "Indicates one of the following: In bind requests, the LDAP server accepts only strong authentication. In a client request, the client requested an operation such as delete that requires strong authentication. In an unsolicited notice of disconnection, the LDAP server discovers the security protecting the communication between the client and server has unexpectedly failed or been compromised."));
			codeStore.Add(new LDAPExceptionInfo(10,	  "LDAP_REFERRAL", "Does not indicate an error condition. In LDAPv3, indicates that the server does not hold the target entry of the request, but that the servers in the referral field may."));
			codeStore.Add(new LDAPExceptionInfo(11,	  "LDAP_ADMINLIMIT_EXCEEDED", "Indicates that an LDAP server limit set by an administrative authority has been exceeded."));
			codeStore.Add(new LDAPExceptionInfo(12,	  "LDAP_UNAVAILABLE_CRITICAL_EXTENSION", "Indicates that the LDAP server was unable to satisfy a request because one or more critical extensions were not available. Either the server does not support the control or the control is not appropriate for the operation type."));
			codeStore.Add(new LDAPExceptionInfo(13,	  "LDAP_CONFIDENTIALITY_REQUIRED", "Indicates that the session is not protected by a protocol such as Transport Layer Security (TLS), which provides session confidentiality."));
			codeStore.Add(new LDAPExceptionInfo(14,	  "LDAP_SASL_BIND_IN_PROGRESS", "Does not indicate an error condition, but indicates that the server is ready for the next step in the process. The client must send the server the same SASL mechanism to continue the process."));
			codeStore.Add(new LDAPExceptionInfo(16,	  "LDAP_NO_SUCH_ATTRIBUTE", "Indicates that the attribute specified in the modify or compare operation does not exist in the entry."));
			codeStore.Add(new LDAPExceptionInfo(17,	  "LDAP_UNDEFINED_TYPE", "Indicates that the attribute specified in the modify or add operation does not exist in the LDAP server's schema."));
			codeStore.Add(new LDAPExceptionInfo(18,	  "LDAP_INAPPROPRIATE_MATCHING", "Indicates that the matching rule specified in the search filter does not match a rule defined for the attribute's syntax."));
			codeStore.Add(new LDAPExceptionInfo(19,	  "LDAP_CONSTRAINT_VIOLATION", "Indicates that the attribute value specified in a modify, add, or modify DN operation violates constraints placed on the attribute. The constraint can be one of size or content (string only, no binary)."));
			codeStore.Add(new LDAPExceptionInfo(20,	  "LDAP_TYPE_OR_VALUE_EXISTS", "Indicates that the attribute value specified in a modify or add operation already exists as a value for that attribute."));
			codeStore.Add(new LDAPExceptionInfo(21,	  "LDAP_INVALID_SYNTAX", "Indicates that the attribute value specified in an add, compare, or modify operation is an unrecognized or invalid syntax for the attribute."));
			codeStore.Add(new LDAPExceptionInfo(32,	  "LDAP_NO_SUCH_OBJECT", "Indicates the target object cannot be found.this code is not returned on following operations: Search operations that find the search base but cannot find any entries that match the search filter. Bind operations."));
			codeStore.Add(new LDAPExceptionInfo(33,	  "LDAP_ALIAS_PROBLEM", "Indicates that an error occurred when an alias was dereferenced."));
			codeStore.Add(new LDAPExceptionInfo(34,	  "LDAP_INVALID_DN_SYNTAX", "Indicates that the syntax of the DN is incorrect. (If the DN syntax is correct, but the LDAP server's structure rules do not permit the operation, the server returns LDAP_UNWILLING_TO_PERFORM.)"));
			codeStore.Add(new LDAPExceptionInfo(35,	  "LDAP_IS_LEAF", "Indicates that the specified operation cannot be performed on a leaf entry. (codeStore code is not currently in the LDAP specifications, but is reserved forthis constant.)"));
			codeStore.Add(new LDAPExceptionInfo(36,	  "LDAP_ALIAS_DEREF_PROBLEM", "Indicates that during a search operation, either the client does not have access rights to read the aliased object's name or dereferencing is not allowed."));
			codeStore.Add(new LDAPExceptionInfo(48,	  "LDAP_INAPPROPRIATE_AUTH", "Indicates that during a bind operation, the client is attempting to use an authentication method that the client cannot use correctly. For example, either of the following causethis error: The client returns simple credentials when strong credentials are required...OR...The client returns a DN and a password for a simple bind when the entry does not have a password defined."));
			codeStore.Add(new LDAPExceptionInfo(49,	  "LDAP_INVALID_CREDENTIALS", "Indicates that during a bind operation one of the following occurred: The client passed either an incorrect DN or password, or the password is incorrect because it has expired, intruder detection has locked the account, or another similar reason. See the data code for more information."));
			codeStore.Add(new LDAPExceptionInfo(50,	  "LDAP_INSUFFICIENT_ACCESS", "Indicates that the caller does not have sufficient rights to perform the requested operation."));
			codeStore.Add(new LDAPExceptionInfo(51,	  "LDAP_BUSY", "Indicates that the LDAP server is too busy to process the client request at this time but if the client waits and resubmits the request, the server may be able to process it then."));
			codeStore.Add(new LDAPExceptionInfo(52,	  "LDAP_UNAVAILABLE", "Indicates that the LDAP server cannot process the client's bind request, usually because it is shutting down."));
			codeStore.Add(new LDAPExceptionInfo(53,	  "LDAP_UNWILLING_TO_PERFORM", "Indicates that the LDAP server cannot process the request because of server-defined restrictions.this error is returned for the following reasons: The add entry request violates the server's structure rules...OR...The modify attribute request specifies attributes that users cannot modify...OR...Password restrictions prevent the action...OR...Connection restrictions prevent the action."));
			codeStore.Add(new LDAPExceptionInfo(54,	  "LDAP_LOOP_DETECT", "Indicates that the client discovered an alias or referral loop, and is thus unable to complete this request."));
			codeStore.Add(new LDAPExceptionInfo(64,	  "LDAP_NAMING_VIOLATION", "Indicates that the add or modify DN operation violates the schema's structure rules. For example,The request places the entry subordinate to an alias. The request places the entry subordinate to a container that is forbidden by the containment rules. The RDN for the entry uses a forbidden attribute type."));
			codeStore.Add(new LDAPExceptionInfo(65,	  "LDAP_OBJECT_CLASS_VIOLATION", "Indicates that the add, modify, or modify DN operation violates the object class rules for the entry. For example, the following types of request returnthis error: The add or modify operation tries to add an entry without a value for a required attribute. The add or modify operation tries to add an entry with a value for an attribute which the class definition does not contain. The modify operation tries to remove a required attribute without removing the auxiliary class that defines the attribute as required."));
			codeStore.Add(new LDAPExceptionInfo(66,	  "LDAP_NOT_ALLOWED_ON_NONLEAF", "Indicates that the requested operation is permitted only on leaf entries. For example, the following types of requests return this error: The client requests a delete operation on a parent entry. The client request a modify DN operation on a parent entry."));
			codeStore.Add(new LDAPExceptionInfo(67,	  "LDAP_NOT_ALLOWED_ON_RDN", "Indicates that the modify operation attempted to remove an attribute value that forms the entry's relative distinguished name."));
			codeStore.Add(new LDAPExceptionInfo(68,	  "LDAP_ALREADY_EXISTS", "Indicates that the add operation attempted to add an entry that already exists, or that the modify operation attempted to rename an entry to the name of an entry that already exists."));
			codeStore.Add(new LDAPExceptionInfo(69,	  "LDAP_NO_OBJECT_CLASS_MODS", "Indicates that the modify operation attempted to modify the structure rules of an object class."));
			codeStore.Add(new LDAPExceptionInfo(70,	  "LDAP_RESULTS_TOO_LARGE", "Reserved for CLDAP."));
			codeStore.Add(new LDAPExceptionInfo(71,	  "LDAP_AFFECTS_MULTIPLE_DSAS", "Indicates that the modify DN operation moves the entry from one LDAP server to another and requires more than one LDAP server."));
			codeStore.Add(new LDAPExceptionInfo(80,	  "LDAP_OTHER", "Indicates an unknown error condition.this is the default value for NDS error codes which do not map to other LDAP error codes."));
		}

		/// <summary>
		/// Builds an LDAPException for ex and returns it rather than throwing it; the caller
		/// throws. With a table entry the info is passed alongside ex, otherwise only ex is
		/// wrapped.
		/// </summary>
		public Exception ResolveThrow(LdapException ex)
		{
			var info = Resolve(ex);
			// Example: ErrorCode 81 finds the LDAP_SERVER_DOWN entry and takes this branch;
			// ErrorCode 9 finds nothing and takes the else branch.
			if (info != null)
			{
				return new LDAPException(info, ex);
			}
			else
			{
				// Without an entry the resulting exception gets no name or description from the
				// table.
				return new LDAPException(ex);
			}
		}
		/// <summary>
		/// Same as the other overload, but the code comes from the caller instead of the exception,
		/// so any Exception type can be paired with a table entry. Example: code 49 attaches the
		/// LDAP_INVALID_CREDENTIALS entry to ex.
		/// </summary>
		public Exception ResolveThrow(Exception ex, ushort code)
		{
			// The ushort overload is used, so the code argument alone decides the entry, whatever
			// code ex itself may carry.
			var info = Resolve(code);
			if (info != null)
			{
				return new LDAPException(info, ex);
			}
			else
			{
				return new LDAPException(ex);
			}
		}

		/// <summary>
		/// Linear search of the table by ex.ErrorCode. It returns the shared entry object itself,
		/// and its properties have public setters, so a change made through one result is seen by
		/// every later lookup. A null ex throws NullReferenceException inside the predicate, since
		/// the table is never empty once constructed.
		/// </summary>
		public LDAPExceptionInfo Resolve(LdapException ex)
		{
			// Find returns the first entry with a matching code; every code in the table appears
			// once, so the order the entries were added does not change the result.
			var info = codeStore.Find((x) => x.ErrorCode == ex.ErrorCode);
			if (info != null)
				return info;
			else
				/*This is not DirectoryOperationException but LdapException so that server code cannot be non-zero value.
				 * It means it is not returned from AD server but from WinLDAP API Wrapper
				 * So the value indicates other errors rather than LDAP Spec errors. 
				 * */
				return null;
		}
		/// <summary>
		/// Private overload used by ResolveThrow(Exception, ushort); any ushort is accepted, but
		/// only codes present in the table match.
		/// </summary>
		private LDAPExceptionInfo Resolve(ushort code)
		{
			var info = codeStore.Find((x) => x.ErrorCode == code);
			// Find already yields null when nothing matches, so both branches return Find's
			// result.
			if (info != null)
				return info;
			else
				return null;
		}
	}
}
