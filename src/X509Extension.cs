namespace Galmevia.Pki;

/// <summary>One built X.509 v3 extension.</summary>
/// <param name="Oid">Extension OID in dotted-decimal.</param>
/// <param name="Critical">If true, the extension is marked as critical.</param>
/// <param name="Value">DER held by the extnValue OCTET STRING (without that wrapper).</param>
public record X509Extension(string Oid, bool Critical, byte[] Value);
