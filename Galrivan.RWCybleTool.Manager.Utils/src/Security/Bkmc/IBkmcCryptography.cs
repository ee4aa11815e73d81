/*
 * Adds Bkmc file decryption with a logging callback, plus key lookup by MIU id.
 */
using System;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Bkmc
{
    public interface IBkmcCryptography : ICryptography
    {
        void DecryptFile(string path, string cert, Action<string> log, bool loadFromFile = false, string certPass = null);
        bool KeyExist(string miuId);
    }
}
