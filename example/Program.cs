using System.Net;
using Galmevia.Pki;

// Fills a collection and prints each built extension: OID, critical flag and value in hex.
var collection = new X509ExtensionCollection
{
    SubjectKeyIdentifier = [0x01, 0x02, 0x03, 0x04],
    KeyUsage = KeyUsageFlags.DigitalSignature | KeyUsageFlags.NonRepudiation,
    KeyAttestate = [0x30, 0x00],
};
collection.ExtendedKeyUsage.Add("1.3.6.1.5.5.7.3.2");
collection.DnsNames.Add("host.example.org");
collection.EmailAddresses.Add("user@example.org");
collection.Uris.Add("https://example.org/");
collection.IpAddresses.Add(IPAddress.Parse("192.0.2.1"));

foreach (var extension in collection.Build())
    Console.WriteLine($"{extension.Oid} critical={extension.Critical} {Convert.ToHexString(extension.Value)}");
