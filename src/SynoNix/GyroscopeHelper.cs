using UnityEngine;

namespace SynoNix
{
	/// <summary>
	/// Reads the device tilt. GetCorrectedRotation gives the gyroscope attitude in Unity's axes, plus
	/// ManualRotation (degrees) for testing without a device.
	/// </summary>
	public class GyroscopeHelper
	{
		public Vector3 ManualRotation;

		public bool CanUseGyroscope { get { return SystemInfo.supportsGyroscope; } }

		public bool CanUseAccelerometer { get { return SystemInfo.supportsAccelerometer; } }

		public void Enable()
		{
			if (this.CanUseGyroscope)
			{
				Input.gyro.enabled = true;
			}
		}

		public void Disable()
		{
			if (this.CanUseGyroscope)
			{
				Input.gyro.enabled = false;
			}
		}

		public Quaternion GetCorrectedRotation()
		{
			Quaternion attitude = Input.gyro.attitude;
			// The attitude is right-handed and Unity is left-handed: mirroring it flips the pitch
			// and yaw and keeps the roll (z), the tilt the game steers with.
			return new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w) * Quaternion.Euler(this.ManualRotation);
		}
	}
}
