namespace Veldalin.Vdc.Utilities.CredentialManager
{
    /// <summary>
    /// The Windows credential types (CRED_TYPE_*).
    /// </summary>
    public enum CredentialType
    {
        Generic = 1,
        DomainPassword = 2,
        DomainCertificate = 3,
        DomainVisiblePassword = 4
    }
}
