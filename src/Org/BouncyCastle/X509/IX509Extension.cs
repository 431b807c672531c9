using System;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities.Collections;

namespace Org.BouncyCastle.X509
{
	/// <remarks>Base interface for operations on altName types.</remarks>
	public interface IX509Extension
	{
		/// <remarks>Get critical extensions.</remarks>
		/// <returns>A set of critical extension oids.</returns>
		ISet GetCriticalExtensionOids();

		/// <remarks>Get non critical extensions.</remarks>
		/// <returns>A set of non critical extension oids.</returns>
		ISet GetNonCriticalExtensionOids();

		/// <summary>Get the value of a given extension.</summary>
		/// <param name="oid">The object identifier for the particular extension.</param>
		/// <returns>
		/// An <c>Asn1OctetString</c> containing the value of the required extension.
		/// </returns>

		[Obsolete("Use version taking a DerObjectIdentifier instead")]
		Asn1OctetString GetExtensionValue(string oid);

		/// <summary>Get the value of a given extension.</summary>
		/// <param name="oid">The object identifier for the particular extension.</param>
		/// <returns>
		/// An <c>Asn1OctetString</c> containing the value of the required extension.
		/// </returns>
		Asn1OctetString GetExtensionValue(DerObjectIdentifier oid);
	}
}
