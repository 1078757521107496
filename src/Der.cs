using System.Formats.Asn1;

namespace Galmevia.Pki;

/// <summary>DER encoding of the ASN.1 elements the extension builder writes.</summary>
internal static class Der
{
    /// <summary>BIT STRING with the given number of unused bits in its last byte.</summary>
    public static byte[] BitString(byte[] bytes, int unusedBits) => Encode(w => w.WriteBitString(bytes, unusedBits));

    /// <summary>Primitive element with IMPLICIT context-specific tag [tag] around the given content.</summary>
    public static byte[] ContextPrimitive(int tag, byte[] content) =>
        Encode(w => w.WriteOctetString(content, new Asn1Tag(TagClass.ContextSpecific, tag)));

    /// <summary>SEQUENCE of already-encoded elements.</summary>
    public static byte[] Sequence(byte[][] items) => Encode(w =>
    {
        w.PushSequence();
        foreach (var item in items)
            w.WriteEncodedValue(item);
        w.PopSequence();
    });

    /// <summary>OCTET STRING.</summary>
    public static byte[] OctetString(byte[] bytes) => Encode(w => w.WriteOctetString(bytes));

    /// <summary>OBJECT IDENTIFIER from dotted-decimal.</summary>
    public static byte[] Oid(string dotted) => Encode(w => w.WriteObjectIdentifier(dotted));

    /// <summary>BOOLEAN.</summary>
    public static byte[] Boolean(bool value) => Encode(w => w.WriteBoolean(value));

    /// <summary>INTEGER.</summary>
    public static byte[] Integer(int value) => Encode(w => w.WriteInteger(value));

    /// <summary>Runs one write on a new DER writer and returns its encoding.</summary>
    private static byte[] Encode(Action<AsnWriter> write)
    {
        var writer = new AsnWriter(AsnEncodingRules.DER);
        write(writer);
        return writer.Encode();
    }
}
