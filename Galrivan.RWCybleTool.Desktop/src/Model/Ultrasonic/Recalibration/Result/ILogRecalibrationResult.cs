namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result
{
    /// <summary>
    /// Keeps the result of a recalibration.
    /// </summary>
    internal interface ILogRecalibrationResult
    {
        void Write(RecalibrationResult result);
    }
}
