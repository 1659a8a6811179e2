// Stands in for the device runtime's Sce.PlayStation.Core Half, Half2 and Half4:
// IEEE half-precision floats, as the vertex buffers store them.
namespace Sce.PlayStation.Core
{
	public struct Half
	{
		public System.Half Value;

		public Half(float f)
		{
			Value = (System.Half)f;
		}
	}

	public struct Half2
	{
		public Half X;
		public Half Y;

		public Half2(float x, float y)
		{
			X = new Half(x);
			Y = new Half(y);
		}

		public Half2(Vector2 v) : this(v.X, v.Y)
		{
		}
	}

	public struct Half4
	{
		public Half X;
		public Half Y;
		public Half Z;
		public Half W;

		public Half4(float x, float y, float z, float w)
		{
			X = new Half(x);
			Y = new Half(y);
			Z = new Half(z);
			W = new Half(w);
		}
	}
}
