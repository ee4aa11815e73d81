/*
 * Base for recalibration communication with a meter unit. Subclasses supply the reads, the
 * test-mode calls, the unlock and lock, and the actual writes, while this class fixes the order of
 * a calibration write: unlock, write parameters, write lab info, then relock.
 */
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication
{
	internal abstract class X61RecalibrationCommunicationCommon : IUltrasonicRecalibrationCommunication
	{
		/// <summary>
		/// Set once by the constructor and shared with subclasses.
		/// </summary>
		protected readonly IFrameManager FrameManager;

		public abstract WaterMeterInformation ReadMeterInformation(ICyble miu);

		public abstract void EnterModeTest(ICyble miu, int durationInHours);

		public abstract void ExitModeTest(ICyble miu);

		public abstract float ReadWaterTemperature(ICyble miu);

		public abstract UltrasonicCalibrationParameters ReadCalibrationParameters(ICyble miu);

		protected abstract void UnlockPartial(ICyble miu);

		protected abstract void LockProduct(ICyble miu);

		protected abstract void WriteCalibrationParameters(ICyble miu, UltrasonicCalibrationParameters calibrationParameters);

		protected abstract void WriteLaboInfos(ICyble miu);

		protected X61RecalibrationCommunicationCommon(IFrameManager frameManager)
		{
			FrameManager = frameManager;
		}

		/// <summary>
		/// Exiting ignores durationInHours.
		/// </summary>
		protected virtual void EnterOrExitTestMode(ICyble miu, bool enter, int durationInHours = 0)
		{
			if (enter)
			{
				FrameManager.TestModeEnter(miu, durationInHours);
			}
			else
			{
				FrameManager.TestModeExit(miu);
			}
		}

		public virtual void WriteNewCalibration(ICyble miu, UltrasonicCalibrationParameters calibrationParameters)
		{
			UnlockPartial(miu);
			// LockProduct runs even if either write throws. If UnlockPartial itself throws, no
			// lock is attempted.
			try
			{
				WriteCalibrationParameters(miu, calibrationParameters);
				WriteLaboInfos(miu);
			}
			finally
			{
				LockProduct(miu);
			}
		}
	}
}
