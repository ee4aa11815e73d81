/*
 * Keeps a volume and a pulse value in step for display and editing. Entering a volume as text sets
 * the volume, asks the converter for the matching pulse value and copies it into inputPulse, while
 * entering a pulse as text replaces inputPulse directly. Reading Volume recomputes the volume in
 * pulses from inputVolume and the two pulse fields and passes it to the converter for formatting,
 * on a ×10 scale when pulseX10 is set. InitVolumePulses loads both values from device text.
 */
using System;
using System.Globalization;
using System.Text;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Resources;


namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public class VolumePulseInput
    {
        /// <summary>
        /// Both pulse fields start at -1 until a volume, a pulse or InitVolumePulses sets them.
        /// </summary>
        private int inputVolumePulse = -1;
        private int inputPulse = -1;
        private decimal inputVolume = 0;
        private int nbrDigits = 8;
        private readonly IVolumeConverter volumeConverter;
        private bool pulseX10;

        public VolumePulseInput(EnumModuleCom module,int nbrDigits = 8 , bool pulseX10 = false)
        {
            volumeConverter = VolumeConverter.Converter(module);
            this.nbrDigits = nbrDigits;
            this.pulseX10 = pulseX10;
        }

        public string Volume
        {
            get { return GetVolume(); }
            set { UpdateInputVolume(value);  }
        }

        public string Pulse
        {
            get { return GetPulse(); }
            set { UpdateInputPulse(value); }
        }

        private string GetVolume()
        {
            if (!pulseX10)
            {
                return VolumeFromated();
            }
            return VolumePulseX10Formated();
        }

        private string GetPulse()
        {
            return inputPulse.ToString(CultureInfo.CurrentCulture);
        }

        private void UpdateInputVolume(string value)
        {
            double d;

            if (!double.TryParse(value, out d))
            {
                return;
            }
            // Entering the current volume again leaves both pulse fields unchanged.
            if (Math.Abs((double)inputVolume - d) < float.Epsilon)
            {
                return;
            }
            inputVolume = (decimal)d;
            inputVolumePulse = volumeConverter.PulseValueFromVolume(value);
            // With pulseX10 the stored pulse is one above the converter's value, and
            // VolumePulseX10Formated subtracts that one again.
            inputPulse = pulseX10 ? inputVolumePulse+1 : inputVolumePulse; 
        }
        public void InitVolumePulses(string nbrPulses, string pulse)
        {
            int nbrPulsesResult;
            // Nothing changes unless both strings parse as integers.
            if (!int.TryParse(nbrPulses, out nbrPulsesResult))
            {
                return;
            }

            var volInPulses = nbrPulsesResult;

            if (!int.TryParse(pulse, out nbrPulsesResult))
            {
                return;
            }
            inputPulse = nbrPulsesResult;
            ComputeInitialVolume(volInPulses);
        }

        private void UpdateInputPulse(string value)
        {
            int n;
            // Text that is not an integer restores the pulse derived from the last volume.
            inputPulse = int.TryParse(value, out n) ? n : inputVolumePulse;
        }

        private void ComputeInitialVolume(int volInPulses)
        {
            var offsetVolumePulse = volumeConverter.ComputeOffset;
            // Example: offset 3 and pulse 1 give div 100, so 1250 pulses become a volume of 12.5.
            // A very negative exponent can make div zero, and the state is then left as it was.
            var div = (decimal)Math.Pow(10, offsetVolumePulse - inputPulse);
            if (0 == div)
            {
                return;
            }
            inputVolume =  volInPulses / div;
            inputVolumePulse = inputPulse;
        }

        public string UpdatePulseFromVolume(string volume)
        {
            UpdateInputVolume(volume);
            return GetPulse();
        }


        public string UpdateVolumeFromPulse(string pulse)
        {
            UpdateInputPulse(pulse);
            return GetVolume();
        }

        public int VolumeInPulse()
        {
            try
            {
                var offsetInitial = volumeConverter.ComputeOffset;

                // The two powers multiply to 10^(offset − inputPulse). With offset 3, inputPulse 1
                // and volume 12.5, v is 1250, and with 8 digits the limit is 100000000.
                var mulInit = (decimal)(Math.Pow(10, offsetInitial - inputVolumePulse) *
                        Math.Pow(10, inputVolumePulse - inputPulse));

                var v = inputVolume * mulInit;

                var max = (decimal)Math.Pow(10, nbrDigits);

                // Any failure, including this overflow, is logged and rethrown as an
                // ApplicationException carrying the volume-too-big message. The returned result is
                // truncated to an int.
                if (v >= max)
                {
                    throw new OverflowException();
                }

                return (int)v;
            }
            catch (Exception e)
            {
                Log(Logger.Level.Debug, "VolumeInPulse " + e.Message);
                throw new ApplicationException(ResxErrors.ErrVolumeValueTooBig);
            }
        }

        private string VolumePulseX10Formated()
        {
            // Returns no text while the pulse is unset or not positive.
            if (inputPulse <= 0)
            {
                return string.Empty;
            }

            var volumeInPulse = VolumeInPulse();
            return volumeConverter.Convert(volumeInPulse * 10 , inputPulse - 1);
        }
 

        private string VolumeFromated()
        {
            return volumeConverter.Convert(VolumeInPulse(), inputPulse);
        }
        private static void Log(Logger.Level level, string msg)
        {
            var logger = Logger.Instance;
            if (logger == null)
            {
                return;
            }
            var fullmsg = "VolumePulseInput " + msg;

            logger.Log(Logger.Module.Cybles, level, fullmsg);
        }
    }

}
