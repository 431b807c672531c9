/*
 * Contract for a TLS session: export its parameters, read its ID bytes, invalidate it and check
 * whether it can be resumed.
 */
using Org.BouncyCastle.Utilities;

namespace Org.BouncyCastle.Crypto.Tls
{
    /**
     * Abstraction for a (resumable) TLS session.
     */
    public interface TlsSession
    {
        SessionParameters ExportSessionParameters();

        byte[] SessionID { get; }

        void Invalidate();

        bool IsResumable { get; }
    }
}
