/*
 * Creates each cryptography service on first use and caches it in static fields, and decides
 * whether a meter's data is encrypted and whether a key exists for it. One key store is created
 * and shared by the SKTF and BKMC services. Key lookups go by protocol: FlexNet meters use the
 * SKTF service with a product id built from the id parts, and every other protocol uses BKMC with
 * the raw meter id.
 */
using Galrivan.RWCybleTool.Manager.Utils.Security.Sktf;
using Galrivan.RWCybleTool.Manager.Utils.Security.Bkmc;
using Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Intelis;
using Galrivan.RWCybleTool.Utils.Frames;
using System;
using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security
{
    public static class CryptographyFactory
    {
        static CryptographyFactory()
        {
            sktf = null;
            bkmc = null;
            store = null;
        }

        private static ISktfCryptography sktf;
        private static IBkmcCryptography bkmc;
        private static IKeyStoreManager store;
        
        public static IKeyStoreManager GetStore()
        {
            // The store is created once and then reused; GetSktf and GetBkmc both pass this same
            // instance to their service.
            return store ?? (store = KeyStoreFactory.Create());
        }

        public static ISktfCryptography GetSktf()
        {
            return sktf ?? (sktf = new SktfCryptography(GetStore()));
        }

        public static IBkmcCryptography GetBkmc()
        {
            return bkmc ?? (bkmc = new BkmcCryptography(GetStore()));
        }

        /// <summary>
        /// Decides in order: no profile, or a profile not marked encrypted, gives false; a
        /// non-Intelis meter with an encrypted profile gives true; an Intelis meter defers to
        /// IntelisCryptoKeyHelper.
        /// </summary>
        public static bool IsCrypted(ICyble miu)
        {
            if (miu == null)
                throw new ArgumentNullException("CryptographyFactory ->IsCrypted");

            if (miu.ProductProfile == null || !miu.ProductProfile.IsEncrypted)
                return false;

            if (!IntelisHelper.IsIntelis(miu))
                return true;

            return IntelisCryptoKeyHelper.IsCrypted(miu);
        }
      
        public static bool KeyExist(ICyble miu)
        {
            if (miu == null)
                throw new ArgumentNullException("CryptographyFactory ->KeyExist");

            // Reads miu.ProductProfile without a null check, unlike IsCrypted.
            ICryptography cryptography = miu.ProductProfile.ProtocolType == ProtocolType.FlexNet
                       ? (ICryptography)GetSktf()
                       : GetBkmc();
            return cryptography.KeyExist(miu); 
        }

         public static bool KeyExist(ProtocolType type, string miuId, string manufacturer, byte version, byte device)
         {
             if (String.IsNullOrEmpty(miuId))
                 throw new ArgumentNullException("CryptographyFactory ->KeyExist");

             // For FlexNet the key is looked up by the product id that DeviceIdFactory builds from
             // miuId, manufacturer, version and device; otherwise only miuId is used and the other
             // three arguments play no part.
             return type == ProtocolType.FlexNet
                        ? GetSktf().KeyExist(DeviceIdFactory.ProductId(miuId, manufacturer, version, device)) 
                        : GetBkmc().KeyExist(miuId); 
         }

        /// <summary>
        /// After the empty-id check this returns true for every input; type and norm do not affect
        /// the result.
        /// </summary>
        public static bool CanReadWithoutKey(ProductType type, FrameManager.Norm norm, string miuId)
        {
            if (String.IsNullOrEmpty(miuId))
                throw new ArgumentNullException("CryptographyFactory ->CanReadWithoutKey");

            return true;
        }
    }
}
