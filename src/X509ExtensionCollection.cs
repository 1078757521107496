using System.Net;
using System.Text;

namespace Galmevia.Pki;

/// <summary>List and typed builder for X.509 v3 extensions.</summary>
public class X509ExtensionCollection
{
    private readonly List<X509Extension> extensions = [];
    private bool keyUsageCritical = true;
    private bool extendedKeyUsageCritical;
    private bool subjectAltNameCritical;
    private bool? basicConstraintsCa;
    private int? basicConstraintsPathLength;
    private bool basicConstraintsCritical = true;

    /// <summary>KeyUsage bits. If not None, keyUsage extension is created automatically.</summary>
    public KeyUsageFlags KeyUsage { get; set; }
    /// <summary>If true, keyUsage extension will be marked as critical.</summary>
    public bool KeyUsageCritical => keyUsageCritical;
    /// <summary>ExtendedKeyUsage OIDs in dotted-decimal. If present, extKeyUsage extension is created.</summary>
    public List<string> ExtendedKeyUsage { get; } = [];
    /// <summary>If true, extKeyUsage extension will be marked as critical.</summary>
    public bool ExtendedKeyUsageCritical => extendedKeyUsageCritical;
    /// <summary>DNS names for subjectAltName. If present, subjectAltName extension is created.</summary>
    public List<string> DnsNames { get; } = [];
    /// <summary>Email addresses for subjectAltName.</summary>
    public List<string> EmailAddresses { get; } = [];
    /// <summary>URIs for subjectAltName.</summary>
    public List<string> Uris { get; } = [];
    /// <summary>IP addresses for subjectAltName.</summary>
    public List<IPAddress> IpAddresses { get; } = [];
    /// <summary>If true, subjectAltName extension will be marked as critical.</summary>
    public bool SubjectAltNameCritical => subjectAltNameCritical;
    /// <summary>basicConstraints cA value. true adds the cA flag; pathLen is added when set. Null = don't create.</summary>
    public bool? BasicConstraintsCa => basicConstraintsCa;
    /// <summary>Max number of non-self-issued intermediate CAs (pathLenConstraint). null = unset.</summary>
    public int? BasicConstraintsPathLength => basicConstraintsPathLength;
    /// <summary>If true, basicConstraints extension will be marked as critical.</summary>
    public bool BasicConstraintsCritical => basicConstraintsCritical;
    /// <summary>SubjectKeyIdentifier (OID 2.5.29.14). If present, the extension is added.</summary>
    public byte[]? SubjectKeyIdentifier { get; set; }
    /// <summary>Inner value (without OCTET STRING wrapper) of the key attestation extension 1.3.6.1.4.1.54069.3.1.1.1. If present, the extension is added.</summary>
    public byte[]? KeyAttestate { get; set; }

    /// <summary>Sets whether the keyUsage extension is marked as critical.</summary>
    public void SetKeyUsageCritical(bool critical) => keyUsageCritical = critical;

    /// <summary>Sets whether the extKeyUsage extension is marked as critical.</summary>
    public void SetExtendedKeyUsageCritical(bool critical) => extendedKeyUsageCritical = critical;

    /// <summary>Sets whether the subjectAltName extension is marked as critical.</summary>
    public void SetSubjectAltNameCritical(bool critical) => subjectAltNameCritical = critical;

    /// <summary>Sets basicConstraints (cA, optional pathLenConstraint and criticality), so the extension is created.</summary>
    public void SetBasicConstraints(bool ca, int? pathLength = null, bool critical = true)
    {
        basicConstraintsCa = ca;
        basicConstraintsPathLength = pathLength;
        basicConstraintsCritical = critical;
    }

    /// <summary>Appends a free-form extension, built after basicConstraints and before key attestation.</summary>
    public void Add(X509Extension extension) => extensions.Add(extension);

    /// <summary>Encodes keyUsage flags as a DER BIT STRING.</summary>
    internal static byte[] EncodeKeyUsage(KeyUsageFlags flags)
    {
        int bits = (int)flags;
        int highest = -1;
        // Only bits 0..8 are scanned, so flags above DecipherOnly are ignored.
        for (int i = 0; i <= 8; i++)
            if ((bits & (1 << i)) != 0) highest = i;
        // No bits set encodes as an empty BIT STRING with zero unused bits; Build never reaches
        // this because it skips None.
        if (highest < 0) return Der.BitString([], 0);
        // Bit 8 (DecipherOnly) spills into a second byte, e.g. highest 8 gives 2 bytes.
        var bytes = new byte[highest / 8 + 1];
        for (int i = 0; i <= highest; i++)
            if ((bits & (1 << i)) != 0) bytes[i / 8] |= (byte)(0x80 >> (i % 8));
        // Trailing unused bits follow the highest set bit, e.g. DigitalSignature|KeyEncipherment
        // (highest 2) gives 0xA0 with 5 unused.
        return Der.BitString(bytes, 7 - highest % 8);
    }

    /// <summary>Builds subjectAltName extension contents (SEQUENCE of GeneralName in implicit tagging). Returns null if the list is empty.</summary>
    private byte[]? EncodeSubjectAltName()
    {
        // Names are grouped by type (emails, DNS, URIs, IPs) whatever order the caller added them
        // in.
        var names = new List<byte[]>();
        foreach (var email in EmailAddresses)
            names.Add(Der.ContextPrimitive(1, Encoding.ASCII.GetBytes(email))); // rfc822Name
        foreach (var dns in DnsNames)
            names.Add(Der.ContextPrimitive(2, Encoding.ASCII.GetBytes(dns)));   // dNSName
        foreach (var uri in Uris)
            names.Add(Der.ContextPrimitive(6, Encoding.ASCII.GetBytes(uri)));   // uniformResourceIdentifier
        foreach (var ip in IpAddresses)
            names.Add(Der.ContextPrimitive(7, ip.GetAddressBytes()));           // iPAddress
        return names.Count > 0 ? Der.Sequence([.. names]) : null;
    }

    /// <summary>True when no extension would be built.</summary>
    public bool IsEmpty =>
        extensions.Count == 0 &&
        KeyUsage == KeyUsageFlags.None &&
        ExtendedKeyUsage.Count == 0 &&
        DnsNames.Count == 0 &&
        EmailAddresses.Count == 0 &&
        Uris.Count == 0 &&
        IpAddresses.Count == 0 &&
        BasicConstraintsCa == null &&
        SubjectKeyIdentifier == null &&
        KeyAttestate == null;

    /// <summary>Builds the final extension list (typed fields + free-form ones).</summary>
    public List<X509Extension> Build()
    {
        // Fixed order: SKI, keyUsage, extKeyUsage, SAN, basicConstraints, free-form entries, then
        // key attestation last.
        var result = new List<X509Extension>();

        // subjectKeyIdentifier
        if (SubjectKeyIdentifier != null)
            result.Add(new X509Extension("2.5.29.14", false, Der.OctetString(SubjectKeyIdentifier)));

        // keyUsage
        if (KeyUsage != KeyUsageFlags.None)
            result.Add(new X509Extension("2.5.29.15", KeyUsageCritical, EncodeKeyUsage(KeyUsage)));

        // extKeyUsage
        if (ExtendedKeyUsage.Count > 0)
        {
            var oids = new List<byte[]>();
            foreach (var oid in ExtendedKeyUsage)
                oids.Add(Der.Oid(oid));
            result.Add(new X509Extension("2.5.29.37", ExtendedKeyUsageCritical, Der.Sequence([.. oids])));
        }

        // subjectAltName
        var san = EncodeSubjectAltName();
        // SAN is omitted entirely when all four name lists are empty.
        if (san != null)
            result.Add(new X509Extension("2.5.29.17", SubjectAltNameCritical, san));

        // basicConstraints
        if (BasicConstraintsCa is { } cA)
        {
            var items = new List<byte[]>();
            // cA false is left out rather than encoded, since DER omits DEFAULT values; false
            // yields an empty SEQUENCE.
            if (cA) items.Add(Der.Boolean(true));
            // pathLen is written whenever set, even when cA is false.
            if (BasicConstraintsPathLength is { } pl)
                items.Add(Der.Integer(pl));
            result.Add(new X509Extension("2.5.29.19", BasicConstraintsCritical, Der.Sequence([.. items])));
        }

        // free-form extensions
        result.AddRange(extensions);

        // The stored value is wrapped in an OCTET STRING here, so callers pass it unwrapped.
        if (KeyAttestate != null)
            result.Add(new X509Extension("1.3.6.1.4.1.54069.3.1.1.1", false, Der.OctetString(KeyAttestate)));

        return result;
    }
}
