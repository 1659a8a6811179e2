// Stand-in for the device runtime's graphics API (Sce.PlayStation.Core.Graphics): ShaderProgram.
// The compiled shader file is read but not run; bindings and uniform values are kept.
using System.Collections.Generic;
using System.IO;

namespace Sce.PlayStation.Core.Graphics
{
	public class ShaderProgram : System.IDisposable
	{
		Dictionary<string, int> uniforms = new Dictionary<string, int>();
		Dictionary<string, int> attributes = new Dictionary<string, int>();
		Dictionary<int, object> values = new Dictionary<int, object>();

		/// <summary>Reads the file (missing: FileNotFoundException).</summary>
		public ShaderProgram(string fileName)
		{
			File.ReadAllBytes(fileName);
		}

		public void SetUniformBinding(int index, string name)
		{
			uniforms[name] = index;
		}

		public void SetAttributeBinding(int index, string name)
		{
			attributes[name] = index;
		}

		public void SetUniformValue(int index, float value)
		{
			values[index] = value;
		}

		public void SetUniformValue(int index, float[] value)
		{
			values[index] = (float[])value.Clone();
		}

		public void SetUniformValue(int index, ref Vector2 value)
		{
			values[index] = value;
		}

		public void SetUniformValue(int index, ref Matrix4 value)
		{
			values[index] = value;
		}

		public void Dispose()
		{
		}
	}
}
