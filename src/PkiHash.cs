namespace Galmevia.Pki;

/// <summary>PKI hash algorithm identifier.</summary>
public enum PkiHash
{
    /// <summary>Not set; use the caller's default.</summary>
    Default,
    /// <summary>SHA-1.</summary>
    Sha1,
    /// <summary>SHA-256.</summary>
    Sha256,
    /// <summary>SHA-384.</summary>
    Sha384,
    /// <summary>SHA-512.</summary>
    Sha512,
    /// <summary>DSTU 4162-2007 / GOST 34.311.</summary>
    Gost34311,
    /// <summary>Kupyna (DSTU 7564) 256.</summary>
    Kupyna256,
    /// <summary>Kupyna (DSTU 7564) 384.</summary>
    Kupyna384,
    /// <summary>Kupyna (DSTU 7564) 512.</summary>
    Kupyna512,
}
