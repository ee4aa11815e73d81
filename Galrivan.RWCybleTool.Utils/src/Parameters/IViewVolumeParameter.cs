/*
 * Combines the volume and view parameter contracts, adding an Updating/Updated lifecycle,
 * conversions between value and update, input validation, ViewVolumeParameter.ReceivedVolume
 * listeners and volume formatting.
 */
namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IViewVolumeParameter : IVolumeParameter, IViewDataParameter
    {
        void Updating();

        void Updated();

        void UpdateFromParamValue();

        void FromParamUpdate();

        void FromParam(bool update);

        bool Input(string value);

        bool Validate(string value);

        void AddListener(ViewVolumeParameter.ReceivedVolume listener);

        void RemoveListener(ViewVolumeParameter.ReceivedVolume listener);

        string Volume();

        void ResetUpdate();

        bool VolumeZeroFormatWithPulse(); 
    }
}
