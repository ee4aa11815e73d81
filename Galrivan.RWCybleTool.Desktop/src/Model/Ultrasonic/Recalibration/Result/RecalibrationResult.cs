using System;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result
{
    /// <summary>
    /// The result of a recalibration, as it is logged.
    /// </summary>
    public class RecalibrationResult
    {
        /// <summary>
        /// The id of the recalibrated meter.
        /// </summary>
        public string MeterId { get; set; }

        /// <summary>
        /// The date of the recalibration.
        /// </summary>
        public DateTime RecalibrationDate { get; set; }

        /// <summary>
        /// The recalibration data of the water meter profile.
        /// </summary>
        public UltrasonicWaterMeterRecalibrationData WaterMeterRecalibrationData { get; set; }

        /// <summary>
        /// The water temperature inside the meter.
        /// </summary>
        public float WaterTemperature { get; set; }

        /// <summary>
        /// The calibration parameters before the recalibration.
        /// </summary>
        public UltrasonicCalibrationParameters OldCalibrationParameters { get; set; }

        /// <summary>
        /// The measure error at Q3.
        /// </summary>
        public float ErrorAtQ3 { get; set; }

        /// <summary>
        /// The measure error at Q2.
        /// </summary>
        public float ErrorAtQ2 { get; set; }

        /// <summary>
        /// The calibration parameters after the recalibration.
        /// </summary>
        public UltrasonicCalibrationParameters NewCalibrationParameters { get; set; }
    }
}
