using System.ComponentModel;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration
{
    /// <summary>
    /// The steps of a recalibration, in their order; the User ones wait for the user.
    /// </summary>
    public enum RecalibrationStep
    {
        ProcessBegining,
        InitializeRecalibration,
        UserCheckMeterProfile,
        EnterTestMode,
        UserCheckPurgeFinish,
        CheckWaterTemperature,
        UserInputMeasureResult,
        Recalibrate,
        UserCheckRecalibration,
        ExitModeTest,
        ProcessFinished
    }

    /// <summary>
    /// Landmarks of the process.
    /// </summary>
    public static class ProcessStep
    {
        /// <summary>
        /// From this step on, the water temperature was measured within its limits.
        /// </summary>
        public const RecalibrationStep MeasureComplete = RecalibrationStep.UserInputMeasureResult;
    }

    /// <summary>
    /// The recalibration of an ultrasonic Intelis meter, step by step.
    /// </summary>
    public interface IUltrasonicRecalibrationProcess : INotifyPropertyChanged
    {
        byte MeterDn { get; }

        float MeterQ3 { get; }

        ushort Ratio { get; }

        bool MeterInTestMode { get; }

        float WaterTemperature { get; }

        bool WaterTemperatureOk { get; }

        float MiniumWaterTemperature { get; }

        float MaxiumWaterTemperature { get; }

        float RecalibrationFlowQ3 { get; }

        float RecalibrationFlowQ2 { get; }

        float ErrorAtQ2 { get; set; }

        float ErrorAtQ3 { get; set; }

        bool CanContinue { get; }

        RecalibrationStep CurrentProcessStep { get; }

        void InitializeProcess(ICyble miu);

        void CancelProcess();

        void ExecuteNextStep();
    }
}
