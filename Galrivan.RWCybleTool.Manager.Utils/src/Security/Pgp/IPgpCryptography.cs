/*
 * Adds PGP key loading, logging through a callback and returning success as a flag.
 */
using System;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Pgp
{
    public interface IPgpCryptography : ICryptography
    {
        bool LoadKeys(Action<string> log, string path, string certificate, string pgpFile);
    }
}
