/*
 * Draws a source texture as a full-screen quad through a shared composite shader, and owns a
 * 128x128 renderable texture attached to its own frame buffer. The constructor loads the shader
 * once for all instances, fills a four-vertex strip (optionally flipped vertically) and binds the
 * texture as the frame buffer's color target. RenderDraw issues the draw, and Dispose releases the
 * texture and frame buffer.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Prj.Utility;


namespace life_born
{
	public class Composite
	{
		const int screenWidth  = 128;
		const int screenHeight = 128;
		const int indexSize    = 4;
		
		float[] vertices =
		{
			-1.0f,  1.0f,
			-1.0f, -1.0f,
			 1.0f,  1.0f,
			 1.0f, -1.0f,
		};
		
		/// <summary>
		/// Same corners as vertices with the Y signs swapped, so with the unchanged texcoords the
		/// drawn image comes out upside down.
		/// </summary>
		float[] vertices_vflip =
		{
			-1.0f, -1.0f,
			-1.0f,  1.0f,
			 1.0f, -1.0f,
			 1.0f,  1.0f,
		};
		
		float[] texcoords =
		{
			0.0f, 0.0f,
			0.0f, 1.0f,
			1.0f, 0.0f,
			1.0f, 1.0f,
		};
		
		ushort[] indices =
		{
			0, 1, 2, 3,
		};
		
		/// <summary>
		/// Static, so every instance shares one program, loaded by whichever constructor runs
		/// first.
		/// </summary>
		static ShaderProgram m_shader;
		
		GraphicsContext graphics;
		FrameBuffer frameBuffer;
		Texture2D renderTexture;
		VertexBuffer vertexBuffer;
		
		public Texture2D Texture
		{
			get
			{
				return renderTexture;
			}
		}
		
		
		public Composite(GraphicsContext gc, bool vflip = false)
		{
			if (m_shader == null)
				m_shader = CreateShader();
			
			graphics = gc;
			
			frameBuffer = new FrameBuffer();
			renderTexture = new Texture2D(screenWidth, screenHeight, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
			vertexBuffer = new VertexBuffer(4, indexSize, new VertexFormat[] { VertexFormat.Float2, VertexFormat.Float2, VertexFormat.Float4 });
			if (vflip) {
				vertexBuffer.SetVertices(0, vertices_vflip);
			} else {
				vertexBuffer.SetVertices(0, vertices);
			}
			vertexBuffer.SetVertices(1, texcoords);
			vertexBuffer.SetIndices(indices);
			
			// bind render targets
		  	frameBuffer.SetColorTarget(renderTexture);
		}
		
		~Composite()
		{
			Dispose();
		}
		
		public void Dispose()
		{
			if (renderTexture != null) {
				renderTexture.Dispose();
				renderTexture = null;
			}
			
			if (frameBuffer != null) {
				frameBuffer.Dispose();
				frameBuffer = null;
			}
			
			if (vertexBuffer != null) {
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			
			graphics = null;
		}
		
		static ShaderProgram CreateShader()
		{
			return new ShaderProgram("/Application/shaders/Composite.cgx");
		}
		
		/// <summary>
		/// Draws into whatever frame buffer and viewport the context currently has bound, since it
		/// never binds frameBuffer itself. The four vertices form a two-triangle strip covering
		/// clip space from -1 to 1.
		/// </summary>
		public void RenderDraw(Texture2D source)
		{
			graphics.SetShaderProgram(m_shader);
			graphics.SetVertexBuffer(0, vertexBuffer);
			graphics.SetTexture(0, source);
			graphics.DrawArrays(DrawMode.TriangleStrip, 0, 4);
		}

	}
}
