/*
 * Kinds of cryptographic files; the trailing aliases reuse earlier values, so Ssl equals Bkmc.
 */
namespace Galrivan.RWCybleTool.Manager.Utils.Security
{
    public enum CryptoFileType
    {
        Bkmc, Sktf, SktfMapping, SktfRsaKey, Pgp, Unknown,
        AES, IP, SECURIDIAN,
        Ssl = Bkmc, EtsCert = Sktf, Upk = SktfRsaKey, Kmid = SktfMapping, Undefined = Unknown
    }
}
