/*
 * Binds the RF address parameter to the default control behaviour and adds no parsing or
 * validation of its own.
 */
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Configuration.Components.Commun
{
    class RfAddressControlViewModel : DefaultControlViewModel
    {
        public RfAddressControlViewModel() : base(ParamReference.RfAddress) { }
    }
}
