namespace Galmevia.Pki;

/// <summary>Request signer that provides its own SubjectKeyIdentifier.</summary>
public interface ISubjectKeyIdentifierSource
{
    /// <summary>
    /// Supplies the signer's own key identifier; null means it has none to give.
    /// </summary>
    byte[]? SubjectKeyIdentifier { get; }
}
