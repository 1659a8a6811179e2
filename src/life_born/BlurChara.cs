/*
 * Renders a source texture through a shared blur shader into a 128×128 off-screen render texture,
 * which callers read back through Texture. The constructor builds the shader once for all
 * instances, then a frame buffer whose color target is that texture, plus a four-vertex quad that
 * covers the whole target. RenderImage binds that frame buffer and leaves it bound, so the caller
 * must set its own target again before drawing to the screen.
 */
namespace life_born
{
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;

	public class BlurChara 
	{
		private const int screenWidth	= 128;
		private const int screenHeight	= 128;
		private const int indexSize = 4;

		/// <summary>
		/// Static so every instance shares one compiled program, created by the first constructor
		/// call.
		/// </summary>
		private static ShaderProgram	shaderBlur = null;
		private GraphicsContext		graphics = null;
		private FrameBuffer			frameBuffer = null;
		private Texture2D			renderTexture = null;
		private VertexBuffer		vertexBuffer = null;

		public Texture2D Texture
		{
			get { return renderTexture; }
		}

		// Stored vertex data which covers the entire screen
		private float[] vertices = new float[] {
			-1.0f,  1.0f,
			-1.0f, -1.0f,
			 1.0f,  1.0f,
			 1.0f, -1.0f,
		};
		/// <summary>
		/// These pair with the vertices in order, so clip-space top-left (-1,1) samples texel
		/// (0,0), and the four points form a triangle strip over the whole target.
		/// </summary>
		private float[] texcoords = new float[] {
			 0.0f,  0.0f,
			 0.0f,  1.0f,
			 1.0f,  0.0f,
			 1.0f,  1.0f,
		};
		private ushort[] indices = new ushort[] {
			0, 1, 2, 3
		};
		
		public BlurChara(GraphicsContext gc)
		{
			if(shaderBlur == null) {
				shaderBlur = CreateShader();
			}

			// FBOの生成
			graphics = gc;
			frameBuffer = new FrameBuffer();

			// レンダーターゲットの生成
			renderTexture = new Texture2D( screenWidth, screenHeight, false, PixelFormat.Rgba, PixelBufferOption.Renderable );

			// 頂点バッファの生成
			vertexBuffer = new VertexBuffer(indexSize, indexSize, 
				new VertexFormat[] {VertexFormat.Float2, VertexFormat.Float2, VertexFormat.Float4});
			vertexBuffer.SetVertices(0, vertices);
			vertexBuffer.SetVertices(1, texcoords);
			vertexBuffer.SetIndices(indices);
			
			// FBOにレンダーターゲットを設定
			frameBuffer.SetColorTarget( renderTexture, 0 );			
		}

		~BlurChara()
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

		private static ShaderProgram CreateShader() 
		{

			ShaderProgram shader = new ShaderProgram( "/Application/shaders/BlurChara.cgx" );
			shader.SetUniformBinding( 0, "BlurResolution" );
			// Holds the width of one texel, 1/128 = 0.0078125, so the shader can step to
			// neighbouring pixels.
			shader.SetUniformValue( 0, 1.0f/screenWidth );

			return shader;
		}

		// スクリーンにフィルタ効果を描画する
		public void RenderImage( Texture2D source )
		{
			graphics.SetFrameBuffer( frameBuffer );
			// The viewport matches the 128×128 target so the full-screen quad fills it exactly.
			graphics.SetViewport( 0, 0, frameBuffer.Width, frameBuffer.Height );
			// Clears to transparent black so each call starts from an empty target.
			graphics.SetClearColor( 0.0f, 0.0f, 0.0f, 0.0f );
			graphics.Clear();

			graphics.SetShaderProgram(shaderBlur);
			graphics.SetVertexBuffer (0, vertexBuffer);
			graphics.SetTexture (0, source);
			graphics.DrawArrays( DrawMode.TriangleStrip, 0, indexSize );
		}
	}
}
