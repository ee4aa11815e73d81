/*
 * Builds the key store manager with the default object provider, which loads or creates the key
 * store file under the configured storage directory.
 */
using Galrivan.Mcn.Utils.KeyStore;
using Galrivan.MBusDriver.API.Customization;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Security.KeyStore;
using Galrivan.RWCybleTool.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.KeyStore
{
    public static class KeyStoreFactory
    {
        public static IKeyStoreManager Create()
        {
            return new KeyStoreManager(new KeyStoreManagerObjectProvider());
        }
    }
}
