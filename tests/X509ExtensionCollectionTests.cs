/*
 * Tests the extension collection by building it and decoding each result, either through the
 * platform's X509 extension classes or by reading raw DER. Decoding this way keeps the checks
 * independent of the builder's own encoder. The tests pin the output order, the default and
 * overridden critical flags, the exact bytes for key usage and basic constraints, how alternative
 * names are grouped, and when a collection counts as empty.
 */
using System.Formats.Asn1;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Galmevia.Pki.Tests;

public class X509ExtensionCollectionTests
{
    [Fact]
    public void Build_FilledCollection_GivesExtensionsInFixedOrderThatDecode()
    {
        var collection = new X509ExtensionCollection
        {
            SubjectKeyIdentifier = [0x01, 0x02, 0x03, 0x04],
            KeyUsage = KeyUsageFlags.DigitalSignature | KeyUsageFlags.KeyEncipherment,
            KeyAttestate = [0x05, 0x00],
        };
        collection.ExtendedKeyUsage.Add("1.3.6.1.5.5.7.3.2");
        collection.DnsNames.Add("host.example.org");
        collection.IpAddresses.Add(IPAddress.Parse("192.0.2.1"));

        var built = collection.Build();

        // The expected order is subject key identifier, key usage, extended key usage, subject
        // alternative name, then the attestation extension, whatever order the properties were set
        // in.
        Assert.Equal(["2.5.29.14", "2.5.29.15", "2.5.29.37", "2.5.29.17", "1.3.6.1.4.1.54069.3.1.1.1"],
            built.Select(e => e.Oid));
        // Of these five, only key usage comes out critical by default.
        Assert.Equal([false, true, false, false, false], built.Select(e => e.Critical));

        var ski = new X509SubjectKeyIdentifierExtension(new AsnEncodedData(built[0].Value), false);
        Assert.Equal("01020304", ski.SubjectKeyIdentifier);
        var keyUsage = new X509KeyUsageExtension(new AsnEncodedData(built[1].Value), true);
        Assert.Equal(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, keyUsage.KeyUsages);
        var eku = new X509EnhancedKeyUsageExtension(new AsnEncodedData(built[2].Value), false);
        Assert.Equal(["1.3.6.1.5.5.7.3.2"], eku.EnhancedKeyUsages.Cast<Oid>().Select(o => o.Value));
        var san = new X509SubjectAlternativeNameExtension(built[3].Value, false);
        Assert.Equal(["host.example.org"], san.EnumerateDnsNames());
        Assert.Equal([IPAddress.Parse("192.0.2.1")], san.EnumerateIPAddresses());
        // The attestation bytes 05 00 come back wrapped in an OCTET STRING: tag 04, length 02,
        // then the content unchanged.
        Assert.Equal([0x04, 0x02, 0x05, 0x00], built[4].Value);
    }

    [Theory]
    [InlineData(KeyUsageFlags.DigitalSignature | KeyUsageFlags.KeyEncipherment, "030205A0")]
    [InlineData(KeyUsageFlags.KeyAgreement | KeyUsageFlags.DecipherOnly, "0303070880")]
    public void Build_KeyUsage_IsBitStringTrimmedAfterHighestBit(KeyUsageFlags flags, string expectedHex)
    {
        var built = new X509ExtensionCollection { KeyUsage = flags }.Build();

        Assert.Equal(expectedHex, Convert.ToHexString(Assert.Single(built).Value));
    }

    [Fact]
    public void Build_SubjectAltName_GroupsNamesByTypeWhateverTheOrderAdded()
    {
        var collection = new X509ExtensionCollection();
        collection.IpAddresses.Add(IPAddress.Parse("::1"));
        collection.Uris.Add("https://example.org/");
        collection.DnsNames.Add("a.example.org");
        collection.EmailAddresses.Add("user@example.org");
        collection.DnsNames.Add("b.example.org");

        // ReadSequence steps inside the alternative-name SEQUENCE, and each pass peeks one
        // GeneralName's context tag before skipping that whole element.
        var reader = new AsnReader(Assert.Single(collection.Build()).Value, AsnEncodingRules.DER).ReadSequence();
        var tags = new List<int>();
        while (reader.HasData)
        {
            tags.Add(reader.PeekTag().TagValue);
            reader.ReadEncodedValue();
        }

        // Tags 1, 2, 6 and 7 are the GeneralName choices for e-mail, DNS, URI and IP address, so
        // names are grouped by type rather than by the order they were added.
        Assert.Equal([1, 2, 2, 6, 7], tags);
    }

    [Fact]
    public void Build_NothingSet_IsEmptyAndKeyUsageNoneAddsNoExtension()
    {
        var collection = new X509ExtensionCollection();
        Assert.True(collection.IsEmpty);
        Assert.Empty(collection.Build());

        collection.SubjectKeyIdentifier = [0x01];
        // KeyUsage None adds no extension, yet the one-byte subject key identifier alone makes the
        // collection non-empty.
        collection.KeyUsage = KeyUsageFlags.None;
        Assert.False(collection.IsEmpty);
        Assert.Equal(["2.5.29.14"], collection.Build().Select(e => e.Oid));
    }

    [Fact]
    public void Build_BasicConstraints_OmitsCaFalseAndWritesPathLengthWhenSet()
    {
        var ca = new X509ExtensionCollection();
        ca.SetBasicConstraints(true, 0);
        var built = Assert.Single(ca.Build());
        // The decoder is handed built.Critical, so this checks that a CA's basic constraints
        // default to critical.
        var decoded = new X509BasicConstraintsExtension(new AsnEncodedData(built.Value), built.Critical);
        Assert.Equal("2.5.29.19", built.Oid);
        Assert.True(decoded.Critical);
        Assert.True(decoded.CertificateAuthority);
        Assert.True(decoded.HasPathLengthConstraint);
        Assert.Equal(0, decoded.PathLengthConstraint);

        var endEntity = new X509ExtensionCollection();
        endEntity.SetBasicConstraints(false);
        // 30 00 is an empty SEQUENCE: cA FALSE is omitted as the DER default, and no path length
        // was given.
        Assert.Equal("3000", Convert.ToHexString(Assert.Single(endEntity.Build()).Value));
        endEntity.SetBasicConstraints(false, 2);
        // 30 03 02 01 02 holds only INTEGER 2, the path length, which is written even though cA
        // stays false.
        Assert.Equal("3003020102", Convert.ToHexString(Assert.Single(endEntity.Build()).Value));
    }

    [Fact]
    public void Build_CriticalitySettersAndFreeFormExtension_AreBuiltInOrder()
    {
        var freeForm = new X509Extension("1.2.3.4", true, [0x05, 0x00]);
        var only = new X509ExtensionCollection();
        only.Add(freeForm);
        Assert.False(only.IsEmpty);

        var collection = new X509ExtensionCollection
        {
            KeyUsage = KeyUsageFlags.DigitalSignature,
            KeyAttestate = [0x05, 0x00],
        };
        collection.ExtendedKeyUsage.Add("1.3.6.1.5.5.7.3.2");
        collection.DnsNames.Add("host.example.org");
        collection.SetKeyUsageCritical(false);
        collection.SetExtendedKeyUsageCritical(true);
        collection.SetSubjectAltNameCritical(true);
        collection.SetBasicConstraints(false, critical: false);
        collection.Add(freeForm);

        var built = collection.Build();

        // Each setter's flag overrides the default. Basic constraints follows the alternative
        // names, and the free-form extension precedes the attestation extension.
        Assert.Equal(["2.5.29.15", "2.5.29.37", "2.5.29.17", "2.5.29.19", "1.2.3.4", "1.3.6.1.4.1.54069.3.1.1.1"],
            built.Select(e => e.Oid));
        Assert.Equal([false, true, true, false, true, false], built.Select(e => e.Critical));
        // Same, not Equal: the added record is returned as the very instance passed in.
        Assert.Same(freeForm, built[4]);
    }
}
