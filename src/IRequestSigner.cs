namespace Galmevia.Pki;

/// <summary>Signer of certificate / CRL requests, independent of key source (HSM, file, etc.).</summary>
public interface IRequestSigner
{
    /// <summary>SubjectPublicKeyInfo (RFC 3280 section 4.1.2.7) in DER.</summary>
    byte[] SubjectPublicKeyInfo { get; }
    /// <summary>AlgorithmIdentifier for the body signature (with parameters if present).</summary>
    byte[] SignatureAlgorithm { get; }
    /// <summary>Signs the DER-encoded body of the request.</summary>
    byte[] SignData(byte[] data);
}
