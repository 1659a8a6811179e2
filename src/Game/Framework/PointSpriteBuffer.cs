/*
 * Builds a fixed set of 200 point sprites once, at construction, and draws them in screen-pixel
 * coordinates. The constructor fills four vertex streams (position, texture rectangle, color and
 * size) whose indices match the attribute bindings set in CreateShader. Render then binds that
 * shader with an orthographic matrix and issues a single point draw.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Game.Framework
{
	public class PointSpriteBuffer
	{
		/// <summary>
		/// Shared by every instance: it is created on the first construction and reused after that.
		/// </summary>
		static ShaderProgram	shader;
		GraphicsContext			m_graphics;
		VertexBuffer			vertexBuffer;

		public PointSpriteBuffer(GraphicsContext graphics)
		{
			m_graphics = graphics;

			// Shaderプログラムの生成
			if(shader == null)
				shader = CreateShader();

			// パーティクル用ランダムデータ
			System.Random rand = new System.Random();
			int vertexCount = 200;
			// バーテックスバッファ生成
		    vertexBuffer = new VertexBuffer(
				vertexCount,			// 頂点数
				VertexFormat.Float3,   // 頂点情報
				VertexFormat.Float4,
				VertexFormat.Float4,
				VertexFormat.Float
			);

			// 頂点バッファの（初期値）データ
			float[] pd = new float[vertexBuffer.VertexCount * 3];
			for ( int i = 0; i < vertexBuffer.VertexCount; i++ ) {
				// Positions are whole pixels inside the screen, for example x in 0..Width-1, and z
				// stays 0.
				pd[i*3]	  = rand.Next(graphics.Screen.Width);
				pd[i*3+1] = rand.Next(graphics.Screen.Height);
				pd[i*3+2] = 0;    
			}
			// position
			vertexBuffer.SetVertices(0, pd);

			// TexCoord
			float[] td = new float[vertexBuffer.VertexCount * 4];
			// Every point gets the same four values, so all points share one texture region.
			for (int i = 0; i < vertexBuffer.VertexCount; ++i) {
				td[i*4]   = 0.0f;
				td[i*4+1] = 0.0f;
				td[i*4+2] = 0.5f;
				td[i*4+3] = 0.5f;
			}
			vertexBuffer.SetVertices(1, td);
			setVertexColor(vertexBuffer);
			// Size
			float[] size = new float[vertexBuffer.VertexCount];
			for (int i = 0; i < vertexBuffer.VertexCount; ++i) {
				// Sizes are whole numbers from 0 to 63.
				size[i] = rand.Next(64);
			}
			vertexBuffer.SetVertices(3, size);
		}

		/// <summary>
		/// Cycles red, green and blue by vertex index: vertex 4 gives 4%3=1, which selects green
		/// (0,1,0,1).
		/// </summary>
		static void setVertexColor(VertexBuffer vertices)
		{
			float[] c = new float[] { 1.0f, 0.0f, 0.0f, 1.0f,
									0.0f, 1.0f, 0.0f, 1.0f,
									0.0f, 0.0f, 1.0f, 1.0f};
			float[] pd = new float[vertices.VertexCount*4];
			for(int i = 0; i < vertices.VertexCount; i++) {
				pd[i*4+0] = c[(i%3)*4+0];
				pd[i*4+1] = c[(i%3)*4+1];
				pd[i*4+2] = c[(i%3)*4+2];
				pd[i*4+3] = c[(i%3)*4+3];
			}
			vertices.SetVertices(2, pd);
		}


		public void Render()
		{
			int width = m_graphics.Screen.Width;
			int height = m_graphics.Screen.Height;
			// Top is 0 and bottom is height, so y grows downward, matching the pixel positions set
			// in the constructor.
			Matrix4 ortho = Matrix4.Ortho(0.0f, width, height, 0.0f, 0.0f, 0x8000);
			shader.SetUniformValue(0, ref ortho);
			// CombientしたShaderを登録
			m_graphics.SetShaderProgram(shader);

			m_graphics.SetVertexBuffer(0, vertexBuffer);
			m_graphics.DrawArrays(DrawMode.Points, 0, vertexBuffer.VertexCount);
		}

		/// <summary>
		/// Attribute indices 0 to 3 must stay in the same order as the VertexBuffer formats in the
		/// constructor. Uniform 0 is the matrix that Render sets.
		/// </summary>
		public static ShaderProgram CreateShader()
		{
			ShaderProgram shader = new ShaderProgram("/Application/shaders/PointSprite.cgx");
			shader.SetUniformBinding(0, "WorldViewProj");
			shader.SetAttributeBinding(0, "a_Position" );
			shader.SetAttributeBinding(1, "a_TexCoord" );
			shader.SetAttributeBinding(2, "a_Color0" );
			shader.SetAttributeBinding(3, "a_PointSize" );
			return shader;
		}


	}
}
