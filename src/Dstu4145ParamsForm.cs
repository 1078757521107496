namespace Galmevia.Pki;

/// <summary>DSTU 4145-2002 curve parameter encoding form.</summary>
public enum Dstu4145ParamsForm
{
    /// <summary>Explicit curve parameters (full definition in the SubjectPublicKeyInfo).</summary>
    Explicit,
    /// <summary>Named curve + DKE extension within the algorithm parameters.</summary>
    NamedCurveWithDke,
}
