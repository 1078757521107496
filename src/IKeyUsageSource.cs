namespace Galmevia.Pki;

/// <summary>Request signer that provides its own keyUsage.</summary>
public interface IKeyUsageSource
{
    /// <summary>
    /// Supplies the keyUsage flags the signer itself declares for its key.
    /// </summary>
    KeyUsageFlags KeyUsage { get; }
}
