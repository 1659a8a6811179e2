// Stands in for the device runtime's system events (Sce.PlayStation.Core.Environment): each
// CheckEvents is one frame, which takes the next frame of input from the input script.
using System.IO;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		public static void CheckEvents()
		{
			InputScript.NextFrame();
		}

		/// Test hook, not on the device: reads the input script from reader instead of standard input; with
		/// exitAtEnd false the end of input gives empty frames (InputEnded) instead of ending the process.
		public static void SetInput(TextReader reader, bool exitAtEnd)
		{
			InputScript.SetInput(reader, exitAtEnd);
		}

		public static bool InputEnded
		{
			get { return InputScript.Ended; }
		}
	}
}
