/*
 * Maps the DN, Q3 and ratio read from a meter to a fixed recalibration profile whose Clq
 * sensitivity feeds the correction calculator. The profile list is built once per instance. A
 * lookup needs an exact match on all three values, and any unmatched combination stops the
 * recalibration with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant
{
    /// <summary>
    /// The content of this class is seen in the customer specification :
    /// RW-17UssIntM107-IntelisUltraSonic_MIU_Water_Specification-v1.01.00-20170530.pdf
    /// Section 6.2.3
    /// </summary>
    internal class UltrasonicWaterMeterCollection : IUltrasonicWaterMeterCollection
    {
        /// <summary>
        /// Each entry is (DN, Q3 in tenths of m3/h, ratio divided by ten, Clq sensitivity). For
        /// example, (20, 40, 25, 0.029f) is DN 20 at 4.0 m3/h with ratio 250, giving a Q2 flow of
        /// 40*160/25 = 256 tenths of L/h. Sensitivities must stay nonzero because the calculator
        /// divides by them.
        /// </summary>
        private readonly List<UltrasonicWaterMeterRecalibrationData> waterMeters = new List<UltrasonicWaterMeterRecalibrationData>()
        {
            /* Q3 = 2.5 m3/h */
            new UltrasonicWaterMeterRecalibrationData(15, 25, 16, 0.030f),
            new UltrasonicWaterMeterRecalibrationData(15, 25, 25, 0.044f),
            new UltrasonicWaterMeterRecalibrationData(15, 25, 32, 0.054f),
            new UltrasonicWaterMeterRecalibrationData(15, 25, 40, 0.066f),
            new UltrasonicWaterMeterRecalibrationData(20, 25, 16, 0.030f),
            new UltrasonicWaterMeterRecalibrationData(20, 25, 40, 0.066f),

            /* Q3 = 4.0 m3/h */
            new UltrasonicWaterMeterRecalibrationData(20, 40, 16, 0.019f),
            new UltrasonicWaterMeterRecalibrationData(20, 40, 20, 0.024f),
            new UltrasonicWaterMeterRecalibrationData(20, 40, 25, 0.029f),
            new UltrasonicWaterMeterRecalibrationData(20, 40, 40, 0.044f),
            new UltrasonicWaterMeterRecalibrationData(20, 40, 63, 0.065f)
        };

        public virtual UltrasonicWaterMeterRecalibrationData GetRecalibrationData(WaterMeterInformation waterMeterInformation)
        {
            // The first match wins, so a duplicated triple would hide any later entry.
            UltrasonicWaterMeterRecalibrationData waterMeter = waterMeters.FirstOrDefault(x => x.Dn == waterMeterInformation.Dn &&
                                                                                               x.Q3 == waterMeterInformation.Q3 &&
                                                                                               x.Ratio == waterMeterInformation.Ratio);

            if (waterMeter == null)
            {
                throw new UnknownUltrasonicWaterMeterProfileException();
            }

            return waterMeter;
        }
    }

    public class UnknownUltrasonicWaterMeterProfileException : Exception
    {
    }
}
