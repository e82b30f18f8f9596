/*
 * Builds and removes the self-signed certificate that the Wi-Fi/LAN channel uses, in the current
 * user's personal store. CreateExtraDataBuffer packs three values into 24 bytes, and
 * GenerateSelfSignedCertificate turns those bytes plus the passcode into the last
 * enhanced-key-usage OID. GenerateSelfSignedCertificate calls RemoveSelfSignedCertificate first,
 * so a store keeps at most the newest certificate under a name. Both methods log a
 * CryptographicException and return false instead of throwing.
 */
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ThunderboltShare;

// The self-signed certificate of the Wi-Fi/LAN channel, kept in the current user's store. Its extended key usage
// holds the two Thunderbolt Share OIDs and, at its end, one more OID made of the extra data and the passcode.
public class CertificateManager
{
    // hardware id, install id and usage date (seconds since 1970, UTC), little-endian
    public static byte[] CreateExtraDataBuffer(ulong hardwareId, ulong installId, DateTime usageDate)
    {
        // Fixed layout of 8 + 8 + 8 bytes, for example hardwareId 1 gives bytes 0 to 7 as 01 00 00
        // 00 00 00 00 00.
        var buffer = new byte[24];
        BinaryPrimitives.WriteUInt64LittleEndian(buffer.AsSpan(0), hardwareId);
        BinaryPrimitives.WriteUInt64LittleEndian(buffer.AsSpan(8), installId);
        // ToUniversalTime treats a date of Unspecified kind as local time, so the stored seconds
        // depend on how the caller made usageDate.
        BinaryPrimitives.WriteInt64LittleEndian(buffer.AsSpan(16), new DateTimeOffset(usageDate.ToUniversalTime()).ToUnixTimeSeconds());
        return buffer;
    }

    public bool GenerateSelfSignedCertificate(string certName, string ekuOid1, string ekuOid2, byte[] extraData, string passcode)
    {
        try
        {
            // The passcode's UTF-8 bytes follow the 24 extra-data bytes in one array.
            byte[] secret = extraData.Concat(System.Text.Encoding.UTF8.GetBytes(passcode)).ToArray();
            var usages = new OidCollection { new Oid(ekuOid1), new Oid(ekuOid2), new Oid(ekuOid2 + "." + string.Join(".", secret)) };

            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + certName, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Not a certificate authority, and there is no path-length limit.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(usages, false));
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

            // Any earlier certificate with the same subject is dropped before the new one is
            // added.
            RemoveSelfSignedCertificate(certName);
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // The Pfx round trip with PersistKeySet and UserKeySet keeps the private key in the
            // user's key store after the ephemeral key object is disposed.
            store.Add(new X509Certificate2(certificate.Export(X509ContentType.Pfx), (string?)null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet));
            return true;
        }
        catch (CryptographicException ex)
        {
            ThunderboltShareCore.LogError("Cannot create the certificate " + certName + ": " + ex.Message);
            return false;
        }
    }

    public bool RemoveSelfSignedCertificate(string certName)
    {
        try
        {
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // validOnly is false, so expired or untrusted matches are removed too, and so is every
            // certificate carrying that exact subject.
            X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=" + certName, false);
            store.RemoveRange(found);
            // True only when at least one certificate was found and removed.
            return found.Count > 0;
        }
        catch (CryptographicException ex)
        {
            ThunderboltShareCore.LogError("Cannot remove the certificate " + certName + ": " + ex.Message);
            return false;
        }
    }
}
