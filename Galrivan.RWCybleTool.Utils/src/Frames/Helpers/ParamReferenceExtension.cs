/*
 * Maps ParamReference values to MBusDataId.
 */
using Galrivan.RWCybleTool.Utils.MBus.Data;


namespace Galrivan.RWCybleTool.Utils.Frames.Helpers
{
    public static class ParamReferenceExtension
    {
        /// <summary>
        /// ManufacturerBitField, VolumeFdiv and PulseValue become the ids of the same name.
        /// </summary>
        public static MBusDataId ToDataId(this ParamReference id)
        {
            switch (id)
            {
                case ParamReference.ManufacturerBitField:
                        return MBusDataId.ManufacturerBitField;
                case ParamReference.VolumeFdiv:
                        return MBusDataId.VolumeFdiv;
                case ParamReference.PulseValue:
                        return MBusDataId.PulseValue;
            }
            // Every other reference falls through the switch to MBusDataId.Unknown.
            return MBusDataId.Unknown;
        }
    }
}
