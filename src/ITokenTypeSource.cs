namespace Galmevia.Pki;

/// <summary>Request signer that provides the key token type OID.</summary>
public interface ITokenTypeSource
{
    /// <summary>
    /// Dotted OID of the key token type; null means none is declared.
    /// </summary>
    string? TokenTypeOid { get; }
}
