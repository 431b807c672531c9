// Plug-in replacement for BestHTTP: the credential kinds named by src/BestHTTP/Authentication/Credentials.cs.
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown
    }
}
