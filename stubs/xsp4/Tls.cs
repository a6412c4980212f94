/*
 * Stand-in for the Mono.Security.Protocol.Tls types that Debian's xsp4.exe (mono-xsp4 4.2) was
 * built against and that Mono 6.8's Mono.Security no longer holds; without them xsp4 stops at
 * start with a TypeLoadException. build.sh points xsp4's references at this assembly. Only
 * plain http is served: asking xsp4 for https (--https) ends in NotSupportedException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    [Flags]
    public enum SecurityProtocolType
    {
        Default = unchecked((int)0xc0000000),
        Ssl2 = 12,
        Ssl3 = 48,
        Tls = 192,
    }

    public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string targetHost);

    public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] certificateErrors);

    // Never constructed (SslServerStream's constructor throws); concrete because Mono refuses to
    // compile a method that news up an abstract class.
    public class SslStreamBase : Stream
    {
        public int CipherStrength { get { throw Refused(); } }
        public int KeyExchangeStrength { get { throw Refused(); } }
        public override bool CanRead { get { throw Refused(); } }
        public override bool CanSeek { get { throw Refused(); } }
        public override bool CanWrite { get { throw Refused(); } }
        public override long Length { get { throw Refused(); } }
        public override long Position { get { throw Refused(); } set { throw Refused(); } }
        public override void Flush() { throw Refused(); }
        public override int Read(byte[] buffer, int offset, int count) { throw Refused(); }
        public override long Seek(long offset, SeekOrigin origin) { throw Refused(); }
        public override void SetLength(long value) { throw Refused(); }
        public override void Write(byte[] buffer, int offset, int count) { throw Refused(); }

        internal static Exception Refused()
        {
            return new NotSupportedException("https is not available in this xsp4: serve plain http");
        }
    }

    public class SslServerStream : SslStreamBase
    {
        public SslServerStream(Stream stream, X509Certificate certificate, bool clientCertificateRequired, bool ownsStream)
        {
            throw Refused();
        }

        public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }
        public CertificateValidationCallback ClientCertValidationDelegate { get; set; }
    }
}
