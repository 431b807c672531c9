namespace Org.BouncyCastle.Crypto.Tls
{
    /**
     * Base interface for a TLS signer credentials SPI.
     * <p/>
     * This kind of credentials are typically used when the client needs to authenticate itself, or
     * when the server needs to do key agreement.
     */
    public interface TlsSignerCredentials : TlsCredentials
    {
        /**
         * Generate a signature for a given hash.
         * 
         * @param hash
         *            the hash to be signed.
         * @return a byte array containing the signature.
         */
        byte[] GenerateCertificateSignature(byte[] hash);

        /**
         * Get the signature and hash algorithm that will be used to generate the signature.
         * <p/>
         * This can be
         * <ul>
         * <li>null for TLS 1.0 or 1.1</li>
         * <li>otherwise it MUST be non-null</li>
         * </ul>
         * 
         * @return a {@link SignatureAndHashAlgorithm} (TLS 1.2) or null (TLS 1.0 or 1.1).
         */
        SignatureAndHashAlgorithm SignatureAndHashAlgorithm { get; }
    }
}
