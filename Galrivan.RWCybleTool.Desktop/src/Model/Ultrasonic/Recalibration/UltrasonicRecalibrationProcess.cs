using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Correction;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Fabric;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Desktop.Model.Parameter;
using Galrivan.RWCybleTool.Utils.Cyble;
using System;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration
{
    /// <summary>
    /// The process of recalibration of a US intelis water.
    /// This process is divided on multiple steps :
    /// - Verify communication
    /// - Read Meter Info 
    /// - Verify Water Temp 
    /// - Recalibrate 
    /// </summary>
    internal class UltrasonicRecalibrationProcess : NotifyPropertyChangedBase, IUltrasonicRecalibrationProcess
    {
        /// <summary>
        /// For convenience.
        /// </summary>
        private readonly IWaterMeterRecalibrationFabric fabric;

        /// <summary>
        /// The collection of ultrasonic meter calibration data.
        /// </summary>
        private readonly IUltrasonicWaterMeterCollection waterWaterMeterCollection;

        /// <summary>
        /// Compute new calibration parameters for the meter. 
        /// </summary>
        private readonly IUltrasonicCorrectionCalculator correctionCalculator;

        /// <summary>
        /// Log the recalibration result. 
        /// </summary>
        private readonly ILogRecalibrationResult logResult;

        /// <summary>
        /// For current datetime. 
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// An instance of the Cyble corresponding to the US Intelis water meter.
        /// </summary>
        private ICyble miu;

        /// <summary>
        /// For communicating with the meter.
        /// </summary>
        private IUltrasonicRecalibrationCommunication ultrasonicCommunication;

        /// <summary>
        /// The actual calibration data of the water meter.
        /// </summary>
        private UltrasonicWaterMeterRecalibrationData recalibrationData;

        /// <summary>
        /// It has all its fields set.
        /// </summary>
        private bool canContinue;

        /// <summary>
        /// The next step of the recalibration process to be executed.
        /// </summary>
        private RecalibrationStep currentProcessStep;

        /// <summary>
        /// The DN of the meter.
        /// </summary>
        private byte meterDn;

        /// <summary>
        /// The Q3 flow of the meter.
        /// </summary>
        private float meterQ3;

        /// <summary>
        /// The ratio of the meter.
        /// </summary>
        private ushort ratio;

        /// <summary>
        /// The meter is in test mode. 
        /// </summary>
        private bool meterInTestMode;

        /// <summary>
        /// The Q3 flow at which the test mode is made in L/h.
        /// </summary>
        private float recalibrationFlowQ3;

        /// <summary>
        /// The Q2 flow at which the test mode is made in L/h.
        /// </summary>
        private float recalibrationFlowQ2;

        /// <summary>
        /// The water temperature inside the meter.
        /// </summary>
        private float waterTemperature;

        /// <summary>
        /// The temperature of the water meter it within the limit for the recalibration.
        /// </summary>
        private bool waterTemperatureOk;

        /// <summary>
        /// The measure error of the actual water metr at Q2.
        /// </summary>
        private float errorAtQ2;

        /// <summary>
        /// The measure error of the actual water metr at Q3.
        /// </summary>
        private float errorAtQ3;

        /// <summary>
        /// The number of hours to remain in test mode.
        /// </summary>
        private const int TestModeDurationInHours = 8;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fabric">For convenience.</param>
        public UltrasonicRecalibrationProcess(IWaterMeterRecalibrationFabric fabric)
        {
            // Every collaborator is taken from the fabric once, here, so one process instance
            // keeps the same collection, calculator, logger and clock for its whole life. Only the
            // communication object is chosen later, in InitializeProcess, because it depends on
            // the product type of the meter.
            this.fabric = fabric;

            waterWaterMeterCollection = this.fabric.GetMeterRecalibrationDataCollection();
            correctionCalculator = this.fabric.GetRecalibrationComputer();
            logResult = fabric.GetLogRecalibrationResult();
            dateTimeProvider = fabric.GetDateTimeProvider();
        }

        #region Parameters

        /// <summary>
        /// The DN of a water meter
        /// </summary>
        public byte MeterDn
        {
            // The setters below raise property changes so that a bound view follows each step.
            // Values are set one property at a time, so a listener can see a partly updated state.
            get
            {
                return meterDn;
            }
            private set
            {
                meterDn = value;
                OnPropertyChanged(() => MeterDn);
            }
        }

        /// <summary>
        /// The Q3 flow of a water meter in m3/h.
        /// </summary>
        public float MeterQ3
        {
            get
            {
                return meterQ3;
            }
            private set
            {
                meterQ3 = value;
                OnPropertyChanged(() => MeterQ3);
            }
        }

        /// <summary>
        /// The ratio of a water meter.
        /// </summary>
        public ushort Ratio
        {
            get
            {
                return ratio;
            }
            private set
            {
                ratio = value;
                OnPropertyChanged(() => Ratio);
            }
        }

        /// <summary>
        /// The meter is in test mode. 
        /// </summary>
        public bool MeterInTestMode
        {
            get
            {
                return meterInTestMode;
            }
            private set
            {
                meterInTestMode = value;
                OnPropertyChanged(() => MeterInTestMode);
            }
        }

        /// <summary>
        /// The water temperature inside the meter.
        /// </summary>
        public float WaterTemperature
        {
            get
            {
                return waterTemperature;
            }
            private set
            {
                waterTemperature = value;
                OnPropertyChanged(() => WaterTemperature);
            }
        }

        /// <summary>
        /// The temperature of the water meter it within the limit for the recalibration.
        /// </summary>
        public bool WaterTemperatureOk
        {
            get
            {
                return waterTemperatureOk;
            }
            private set
            {
                waterTemperatureOk = value;
                OnPropertyChanged(() => WaterTemperatureOk);
            }
        }

        /// <summary>
        /// The minimum water temperature.
        /// </summary>
        public float MiniumWaterTemperature
        {
            // The accepted water temperature range is inclusive at both ends: 10.0 and 30.0 both
            // pass the check in CheckPurge.
            get
            {
                return 10f;
            }
        }

        /// <summary>
        /// The maximum water temperature.
        /// </summary>
        public float MaxiumWaterTemperature
        {
            get
            {
                return 30f;
            }
        }
        /// <summary>
        /// The Q3 flow at which the test mode is made in L/h.
        /// </summary>
        public float RecalibrationFlowQ3
        {
            get
            {
                return recalibrationFlowQ3;
            }
            private set
            {
                recalibrationFlowQ3 = value;
                OnPropertyChanged(() => RecalibrationFlowQ3);
            }
        }

        /// <summary>
        /// The Q2 flow at which the test mode is made in L/h.
        /// </summary>
        public float RecalibrationFlowQ2
        {
            get
            {
                return recalibrationFlowQ2;
            }
            private set
            {
                recalibrationFlowQ2 = value;
                OnPropertyChanged(() => RecalibrationFlowQ2);
            }
        }

        /// <summary>
        /// The measure error of the actual water meter at Q2.
        /// </summary>
        public float ErrorAtQ2
        {
            get
            {
                return errorAtQ2;
            }
            set
            {
                errorAtQ2 = value;
                OnPropertyChanged(() => ErrorAtQ2);
            }
        }

        /// <summary>
        /// The measure error of the actual water meter at Q3.
        /// </summary>
        public float ErrorAtQ3
        {
            get
            {
                return errorAtQ3;
            }
            set
            {
                errorAtQ3 = value;
                OnPropertyChanged(() => ErrorAtQ3);
            }
        }

        /// <summary>
        /// It has all its fields set.
        /// </summary>
        public bool CanContinue
        {
            get
            {
                return canContinue;
            }
            private set
            {
                canContinue = value;
                OnPropertyChanged(() => CanContinue);
            }
        }

        /// <summary>
        /// The next step of the recalibration process to be executed.
        /// </summary>
        public RecalibrationStep CurrentProcessStep
        {
            get
            {
                return currentProcessStep;
            }
            private set
            {
                currentProcessStep = value;
                OnPropertyChanged(() => CurrentProcessStep);
            }
        }
        #endregion

        /// <summary>
        /// Initialize the process execution.
        /// </summary>
        /// <param name="miu">The Cyble associated to de US Intelis water meter.</param>
        public void InitializeProcess(ICyble miu)
        {
            // This must be called before ExecuteNextStep. It resets every displayed value and
            // CanContinue, so one instance can be reused for another meter after a finish, a
            // cancel or a failure.
            this.miu = miu;
            ultrasonicCommunication = fabric.GetProductCommunication(miu);

            // Initialize parameters
            MeterDn = 0;
            MeterQ3 = 0f;
            Ratio = 0;
            MeterInTestMode = false;
            WaterTemperature = 0f;
            WaterTemperatureOk = false;
            RecalibrationFlowQ3 = 0f;
            RecalibrationFlowQ2 = 0f;
            ErrorAtQ2 = 0f;
            ErrorAtQ3 = 0f;
            CanContinue = true;
            CurrentProcessStep = RecalibrationStep.ProcessBegining;

            // Execute first step
            ExecuteNextStep();
        }

        /// <summary>
        /// Cancel the recalibration process.
        /// </summary>
        public void CancelProcess()
        {
            // The meter is only told to leave test mode if this process put it there. A cancel
            // before EnterModeTest sends nothing to the meter.
            if (MeterInTestMode)
            {
                ExitModeTest();
            }

            CanContinue = false;
        }


        /// <summary>
        /// Execute the next step in the process.
        /// </summary>
        public void ExecuteNextStep()
        {
            // After a finish, a cancel or any failure, every further call throws until
            // InitializeProcess is called again.
            if (!CanContinue)
            {
                throw new InvalidOperationException();
            }

            try
            {
                // Each case first sets the step that is running and then calls the action. If the
                // action throws, CurrentProcessStep shows the step that failed rather than the
                // last user step.
                switch (CurrentProcessStep)
                {
                    case RecalibrationStep.ProcessBegining: // This is the first step of the process
                        CurrentProcessStep = RecalibrationStep.InitializeRecalibration;
                        InitializeRecalibration();

                        CurrentProcessStep = RecalibrationStep.UserCheckMeterProfile; // User have to check profile
                        break;

                    case RecalibrationStep.UserCheckMeterProfile:
                        CurrentProcessStep = RecalibrationStep.EnterTestMode;
                        EnterModeTest();

                        CurrentProcessStep = RecalibrationStep.UserCheckPurgeFinish; // User have to check purge
                        break;

                    case RecalibrationStep.UserCheckPurgeFinish:
                    // The temperature check repeats for as long as the water is outside the range.
                    // Each call reads the meter again, and the process only moves on once a
                    // reading is within the limits.
                    case RecalibrationStep.CheckWaterTemperature:
                        CheckPurge();

                        CurrentProcessStep = WaterTemperatureOk ? RecalibrationStep.UserInputMeasureResult : RecalibrationStep.CheckWaterTemperature;
                        

                        break;

                    // ErrorAtQ2 and ErrorAtQ3 have public setters. They must be set by the user
                    // before this step, because Recalibrate uses their current values.
                    case RecalibrationStep.UserInputMeasureResult:
                        CurrentProcessStep = RecalibrationStep.Recalibrate;
                        Recalibrate();

                        CurrentProcessStep = RecalibrationStep.UserCheckRecalibration; // User have to check recalibration
                        break;

                    case RecalibrationStep.UserCheckRecalibration:
                        CurrentProcessStep = RecalibrationStep.ExitModeTest;
                        ExitModeTest();

                        CurrentProcessStep = RecalibrationStep.ProcessFinished;
                        CanContinue = false;
                        break;

                    default:
                        throw new InvalidOperationException();
                }
            }
            catch
            {
                CanContinue = false;
                throw;
            }
        }

        /// <summary>
        /// Initialize the recalibration.
        /// </summary>
        private void InitializeRecalibration()
        {
            WaterMeterInformation meterInformation = ultrasonicCommunication.ReadMeterInformation(miu);

            MeterDn = meterInformation.Dn;
            // The raw values are scaled for display. For example, a raw Q3 of 25 becomes 2.5 m3/h,
            // and a raw ratio of 16 becomes 160.
            MeterQ3 = (float)(meterInformation.Q3 / 10.0);
            Ratio = (ushort)(meterInformation.Ratio * 10);

            // This throws UnknownUltrasonicWaterMeterProfileException when the DN, Q3 and ratio
            // read from the meter match no known profile. The process then stops here.
            recalibrationData = waterWaterMeterCollection.GetRecalibrationData(meterInformation);
            RecalibrationFlowQ3 = (float)recalibrationData.RecalibrationFlowQ3;
            // The profile gives Q2 in tenths of L/h. For example, 250 becomes 25.0 L/h.
            RecalibrationFlowQ2 = (float)(recalibrationData.RecalibrationFlowQ2 / 10.0);
        }

        /// <summary>
        /// Enter test mode
        /// </summary>
        private void EnterModeTest()
        {
            // The meter is asked to stay in test mode for 8 hours. MeterInTestMode is only set
            // once the command has returned without an exception.
            ultrasonicCommunication.EnterModeTest(miu, TestModeDurationInHours);
            MeterInTestMode = true;
        }

        /// <summary>
        /// Check the purge of the meter.
        /// </summary>
        private void CheckPurge()
        {
            WaterTemperature = ultrasonicCommunication.ReadWaterTemperature(miu);

            WaterTemperatureOk = WaterTemperature >= MiniumWaterTemperature && WaterTemperature <= MaxiumWaterTemperature;
        }

        /// <summary>
        /// Do the actual recalibration of the meter.
        /// </summary>
        private void Recalibrate()
        {
            // Read previous calibration data.
            UltrasonicCalibrationParameters oldParameters = ultrasonicCommunication.ReadCalibrationParameters(miu);

            // Compute new calibration data
            UltrasonicCalibrationParameters newParameters = correctionCalculator.ComputeNewParameters(oldParameters, recalibrationData, ErrorAtQ3, ErrorAtQ2);

            // Log the recalibration result
            logResult.Write(new RecalibrationResult()
                {
                    MeterId = miu.Id,
                    RecalibrationDate = dateTimeProvider.GetCurrentLocalDateTime(),
                    WaterMeterRecalibrationData = recalibrationData,
                    WaterTemperature = WaterTemperature,
                    ErrorAtQ3 = ErrorAtQ3,
                    ErrorAtQ2 = ErrorAtQ2,
                    OldCalibrationParameters = oldParameters,
                    NewCalibrationParameters = newParameters
                });

            // Write the new calibration
            ultrasonicCommunication.WriteNewCalibration(miu, newParameters);
        }

        /// <summary>
        /// Exit test mode
        /// </summary>
        private void ExitModeTest()
        {
            ultrasonicCommunication.ExitModeTest(miu);
            MeterInTestMode = false;
        }
    }
}
