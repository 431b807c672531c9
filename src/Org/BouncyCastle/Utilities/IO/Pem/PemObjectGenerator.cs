namespace Org.BouncyCastle.Utilities.IO.Pem
{
    /// <summary>
    /// The base interface for classes that can generate PEM objects.
    /// </summary>
    public interface PemObjectGenerator
    {
        /// <summary>
        /// Generate a PemObject.
        /// </summary>
        /// <returns>A PemObject</returns>
        PemObject Generate();
    }
}
