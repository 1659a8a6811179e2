/*
 * Applies a two-pass separable blur: the source is drawn through a horizontal shader into one
 * 120x68 target, and that result is drawn through a vertical shader into a second 120x68 target,
 * which Texture exposes. Each shader gets the source size, eight normalized weights and a sampling
 * offset as uniforms. SetWeight recomputes the weights for both shaders. RenderImage depends on
 * the targets and vertex buffer created in the constructor.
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
	public class Gauss
	{
		const int screenWidth  = 120;
		const int screenHeight = 68;
		const int indexSize    = 4;
		
		GraphicsContext graphics;
		float weightDispersion = 15.0f;
		float weightPower    = 1.2f;
		
		ShaderProgram shaderBlurH;
		FrameBuffer frameBufferH;
		Texture2D renderTextureH;

		ShaderProgram shaderBlurV;
		FrameBuffer frameBufferV;
		Texture2D renderTextureV;
		
		float[] vertices =
		{
			-1.0f,  1.0f,
			-1.0f, -1.0f,
			 1.0f,  1.0f,
			 1.0f, -1.0f,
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
		
		VertexBuffer vertexBuffer;
		
		public Texture2D Texture
		{
			get
			{
				return renderTextureV;
			}
		}
		
		public Gauss(GraphicsContext gc, float src_width, float src_height)
		{
			vertexBuffer = new VertexBuffer(4, indexSize, new VertexFormat[]{ VertexFormat.Float2, VertexFormat.Float2, VertexFormat.Float4});
			vertexBuffer.SetVertices(0, vertices);
			vertexBuffer.SetVertices(1, texcoords);
			vertexBuffer.SetIndices(indices);
			
			// setup blur shader
			shaderBlurH = CreateShaderH();
			shaderBlurH.SetUniformValue(0, src_width);
			updateWeight(weightDispersion, weightPower, shaderBlurH);
			// The offset is 16 over the source width in texture units, for example 16/960 = 1/60
			// for a 960-wide source; the vertical pass uses the height in the same way.
			var vs = new float[] { 16.0f/src_width, 0.0f};
			shaderBlurH.SetUniformValue(2, vs);
			
			graphics = gc;
			
			// create rendertextures
			frameBufferH = new FrameBuffer();
			renderTextureH = new Texture2D(screenWidth, screenHeight, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
		  
			// bind render targets
		  	frameBufferH.SetColorTarget(renderTextureH);
		  	
			// setup blur shader
			shaderBlurV = CreateShaderV();
			shaderBlurV.SetUniformValue(0, src_height);
			updateWeight(weightDispersion, weightPower, shaderBlurV);
		    var vt = new float[] { 0.0f, 16.0f/src_height};
			shaderBlurV.SetUniformValue(2, vt);
			
			// create rendertextures
			frameBufferV = new FrameBuffer();
			renderTextureV = new Texture2D(screenWidth, screenHeight, false, PixelFormat.Rgba, PixelBufferOption.Renderable);

			// bind render targets
		  	frameBufferV.SetColorTarget(renderTextureV);
		}
		
		public void Dispose()
		{
			if (vertexBuffer != null) {
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			
			if (renderTextureH != null) {
				renderTextureH.Dispose();
				renderTextureH = null;
			}
			
			if (renderTextureV != null) {
				renderTextureV.Dispose();
				renderTextureV = null;
			}
			
			if (frameBufferH != null) {
				frameBufferH.Dispose();
				frameBufferH = null;
			}
			
			if (frameBufferV != null) {
				frameBufferV.Dispose();
				frameBufferV = null;
			}
			
			if (shaderBlurH != null) {
				shaderBlurH = null;
			}
			
			if (shaderBlurV != null) {
				shaderBlurV = null;
			}
			
			graphics = null;
		}
		
		/// <summary>
		/// Uniform slot 0 is bound to BlurResolution, 1 to weight and 2 to offset. The constructor
		/// and updateWeight write by these slot numbers, so the bindings are made before any
		/// SetUniformValue call.
		/// </summary>
		static ShaderProgram CreateShaderH()
		{
			var s = Game.Framework.ShaderManager.GetShader("GaussH");
			s.SetUniformBinding(0, "BlurResolution");
			s.SetUniformBinding(1, "weight");
			s.SetUniformBinding(2, "offset");
			return s;
		}
		
		static ShaderProgram CreateShaderV()
		{
			var s = Game.Framework.ShaderManager.GetShader("GaussV");
			s.SetUniformBinding(0, "BlurResolution");
			s.SetUniformBinding(1, "weight");
			s.SetUniformBinding(2, "offset");
			return s;
		}
		
		/// <summary>
		/// Builds eight weights at odd distances a = 1, 3, ..., 15 from exp(-0.5a²/dispersion),
		/// divides them by twice their sum so the eight add up to 0.5, then scales them by power.
		/// With dispersion 15 the first two raw values are about 0.967 and 0.741, and with power
		/// 1.2 the stored weights sum to 0.6. A null shader is skipped.
		/// </summary>
		static void updateWeight(float dispersion, float power, ShaderProgram shader)
		{
			if (shader == null) {
				return;
			}
			
			var weights = new float[8];
			var weightTotal = 0.0f;
			for (int i = 0; i < weights.Length; ++i) {
				var a = 1.0f + 2.0f * i;
				weights[i] = FMath.Exp(-0.5f*a*a/dispersion);
				weightTotal += 2.0f * weights[i];
			}
			
			for (int i = 0; i < weights.Length; ++i) {
				weights[i] /= weightTotal;
				weights[i] *= power;
			}
			
			shader.SetUniformValue(1, weights);
		}
		
		public void SetWeight(float d, float p)
		{
			weightDispersion = d;
			weightPower = p;
			updateWeight(weightDispersion, weightPower, shaderBlurH);
			updateWeight(weightDispersion, weightPower, shaderBlurV);
		}
		
		public void RenderImage(Texture2D source)
		{
			// calc blur on H
			graphics.SetFrameBuffer(frameBufferH);
			graphics.SetViewport(0, 0, frameBufferH.Width, frameBufferH.Height);
			// Clears to opaque black before the horizontal pass.
			graphics.SetClearColor(0.0f, 0.0f, 0.0f, 1.0f);  
			graphics.Clear();
			graphics.SetShaderProgram(shaderBlurH);
			graphics.SetVertexBuffer(0, vertexBuffer);
			graphics.SetTexture(0, source);
			graphics.DrawArrays(DrawMode.TriangleStrip, 0, 4);
			
			// calc blur on V
			graphics.SetFrameBuffer(frameBufferV);
			// The vertical pass reuses the viewport, clear color and vertex buffer set for the
			// horizontal pass, which works because both targets are 120x68. It samples
			// renderTextureH, so the horizontal draw has to come first.
			graphics.Clear();
			graphics.SetShaderProgram(shaderBlurV);
			graphics.SetTexture(0, renderTextureH);
			graphics.DrawArrays(DrawMode.TriangleStrip, 0, 4);
		}
	}
}
