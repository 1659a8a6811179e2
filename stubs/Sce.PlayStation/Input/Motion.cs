// Stands in for the device runtime's motion sensor API (Sce.PlayStation.Core.Input); the
// acceleration comes from the input script's tilt command (see InputScript).
namespace Sce.PlayStation.Core.Input
{
	public struct MotionData
	{
		public Vector3 Acceleration;
	}

	public static class Motion
	{
		public static MotionData GetData(int deviceIndex)
		{
			return InputScript.Sensor;
		}
	}
}
