namespace Galmevia.Pki;

/// <summary>X.509 KeyUsage flags (RFC 5280 section 4.2.1.3).</summary>
[Flags]
public enum KeyUsageFlags
{
    /// <summary>Flags not set.</summary>
    None                 = 0,
    /// <summary>digitalSignature - verification of digital signatures, except certificate/CRL signatures.</summary>
    DigitalSignature     = 1 << 0,
    /// <summary>nonRepudiation (contentCommitment) - digital signature as proof of intent.</summary>
    NonRepudiation       = 1 << 1,
    /// <summary>keyEncipherment - encipherment of symmetric keys.</summary>
    KeyEncipherment      = 1 << 2,
    /// <summary>dataEncipherment - direct encipherment of user data.</summary>
    DataEncipherment     = 1 << 3,
    /// <summary>keyAgreement - key agreement.</summary>
    KeyAgreement         = 1 << 4,
    /// <summary>keyCertSign - verification of certificate/CRL signatures.</summary>
    KeyCertSign          = 1 << 5,
    /// <summary>cRLSign - verification of CRL signatures.</summary>
    CrlSign              = 1 << 6,
    /// <summary>encipherOnly - used only together with keyAgreement.</summary>
    EncipherOnly         = 1 << 7,
    /// <summary>decipherOnly - used only together with keyAgreement.</summary>
    DecipherOnly         = 1 << 8,
}
