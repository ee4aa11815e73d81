/*
 * Drives an ultrasonic water meter recalibration for a WPF view. The constructor takes a
 * recalibration process and a frame manager from one fabric object, watches the process's property
 * changes and registers a frame listener. InitProcess checks that a key exists for the meter
 * before starting initialization as a background task. NextStepCmd then advances the process, but
 * only while it reports CanContinue. Background task failures are turned into localized UI
 * messages, and WaterTemperatureMeasured follows the process step so the view can bind to it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Galrivan.Mcn.Utils.Wpf.Commands;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Fabric;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant;
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Frames;
using ManagerResources = Galrivan.RWCybleTool.Manager.Utils.Resources;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;
using RecalibrationModel = Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product.Ultrasonic.Recalibration
{
    internal class UltrasonicRecalibrationContext : NotifyPropertyChangedBase
    {
        private bool waterTemperatureMeasured;
        private bool isServiceStarted;

        private IFrameManager frameManager;

        public UltrasonicRecalibrationContext()
        {
            // The frame manager and the process both come from this one fabric instance, built
            // from FrameManager.GetInstance() and the configured storage path.
            var recalibrationFabric = new WaterMeterRecalibrationFabric(FrameManager.GetInstance(), Utils.Configuration.StoragePath);
            frameManager = recalibrationFabric.GetFrameManager();
            RecalibrationProcess = new UltrasonicRecalibrationProcess(recalibrationFabric);
            RecalibrationProcess.PropertyChanged += RecalibrationProcessOnPropertyChanged;
            // The can-execute delegate reads CanContinue each time the command is queried, so the
            // command's enabled state follows the process.
            NextStepCmd = new UICommand(arg => NextStepRequestAsync(), o => RecalibrationProcess.CanContinue);

            // Listening starts as soon as the object is built; StopService must be called to
            // detach the handler.
            StartService();
        }

        public UICommand NextStepCmd { get; set; }

        public IUltrasonicRecalibrationProcess RecalibrationProcess { get; private set; }

        private void RecalibrationProcessOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "CurrentProcessStep")
            {
                // Enum comparison makes this true for MeasureComplete and every later step, and
                // false again if the process returns to an earlier step.
                WaterTemperatureMeasured = RecalibrationProcess.CurrentProcessStep >= RecalibrationModel.ProcessStep.MeasureComplete;
            }
        }

        public bool WaterTemperatureMeasured
        {
            get
            {
                return waterTemperatureMeasured;
            }
            private set
            {
                waterTemperatureMeasured = value;
                OnPropertyChanged(() => WaterTemperatureMeasured);
            }
        }

        internal void StartService()
        {
            // The flag makes repeated calls harmless, so the same handler is never added twice.
            if (isServiceStarted)
            {
                return;
            }

            frameManager.AddListener(OnFrameReceived);
            isServiceStarted = true;
        }

        internal void StopService()
        {
            // Stopping a service that was never started does nothing.
            if (!isServiceStarted)
            {
                return;
            }

            frameManager.RemoveListener(OnFrameReceived);
            isServiceStarted = false;
        }

        private void OnFrameReceived(IFrame frame)
        {
        }

        public void InitProcess(ICyble miu)
        {
            // This check runs on the caller's thread, so a missing key throws straight to the
            // caller and does not go through OnTaskException.
            if (!CryptographyFactory.KeyExist(miu))
            {
                throw new ApplicationException(ResxErrors.ProductKeyUnknown);
            }

            TaskHelper.StartTask(ManagerResources.ResxStrings.ReadingMessage, () => RecalibrationProcess.InitializeProcess(miu), OnTaskException, true);
        }

        public void ExitProcess()
        {
            RecalibrationProcess.CancelProcess();
        }

        private Task NextStepRequestAsync()
        {
            return TaskHelper.StartTask(ManagerResources.ResxStrings.ReadingMessage, RecalibrationProcess.ExecuteNextStep, OnTaskException, true);
        }

        private void OnTaskException(AggregateException exception)
        {
            // One message is logged per inner exception, so two failures give two messages; any
            // other exception type gets the generic Error text.
            foreach (var innerException in exception.InnerExceptions)
            {
                string message = ResxStrings.Error;
                if (innerException is UnknownUltrasonicWaterMeterProfileException)
                {
                    message = ResxErrors.UnknownUltrasonicWaterMeterProfile;
                }
                else if (innerException is MissingKeyForEncryptedMbusException)
                {
                    message = ResxErrors.ProductKeyUnknown;
                }

                Logger.UIMessage(message);
            }
        }
    }
}
