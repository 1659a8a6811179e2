/*
 * Turns particle chains into one textured triangle strip and draws it. Each Add appends two
 * half-width ribbons, one on each side of the chain's spine, and joins every new piece to the
 * previous vertices with repeated vertices, so a single strip keeps going. Clear resets the count,
 * and Render uploads the vertices and draws them with a shader shared by all instances, using the
 * pixel-to-clip matrix times a view matrix.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using System;
using Game.Framework;
using life_born;

namespace Game.Framework
{
	public class TrailBuffer : IDisposable
	{
		internal struct Vertex {
			public Vector2 Position;
			public Vector2 TexCoord;
			public Rgba Color;
		}

		private GraphicsContext graphics;
		private Matrix4 screenMatrix;
		
		private static ShaderProgram shaderProgram = null;
		
		private int m_maxNumOfPoly;
		private VertexBuffer vertexBuffer;

		internal static VertexFormat[] vertexFormats = new VertexFormat[] {
			VertexFormat.Float2, VertexFormat.Float2, VertexFormat.UByte4N
		};

		internal Vertex[] vertexData;
		
		public TrailBuffer(GraphicsContext in_graphics, FrameBuffer frameBuffer,int maxNumOfPoly)
		{
			graphics = in_graphics;
			if ((shaderProgram==null)) shaderProgram = CreateTrailShader();
			
			var rect = frameBuffer.Rectangle;
			// Maps framebuffer pixels to clip space: x from 0..Width goes to -1..1 and y from
			// 0..Height goes to 1..-1, so y grows downward; with Width 960, x 480 lands on 0.
			screenMatrix = new Matrix4(
				2.0f / rect.Width, 0.0f                   , 0.0f, 0.0f,
            	0.0f             , -2.0f / rect.Height    , 0.0f, 0.0f,
            	0.0f             , 0.0f                   , 1.0f, 0.0f,
            	-1.0f             , 1.0f                   , 0.0f, 1.0f
			);

			m_maxNumOfPoly=maxNumOfPoly;
			// Sized in vertices. Add writes without checking, so callers must Clear each frame and
			// keep the frame's vertices within maxNumOfPoly.
			vertexData=new Vertex[m_maxNumOfPoly];
			vertexBuffer = new VertexBuffer(m_maxNumOfPoly, vertexFormats);

			/* content of vertexData is not changed
			 * after assign value as first.
			*/
			for (int i = 0; i < vertexData.Length; ++i) {
				vertexData[i].Color  = new Rgba(255,255,255,255);
			}
	
			Clear();
		}
		
		public void Dispose() {
			if(vertexBuffer != null) {
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			graphics = null;
		}
		
		public void Clear() {
			cnt = 0;
		}
		
		int cnt = 0;
		
		
		public void Add(ParticleLink.ParticleData[] arr,float u0,float u1,float v,float vofs) {
			generate(arr, 1.0f,u0,u1,v,vofs);
			generate(arr, -1.0f,u0,u1,v,vofs);
  		}
  		 
  		/// <summary>
  		/// Vertices come in pairs: an offset edge with u0 and the spine with u1. The offset is
  		/// radius times mult along the perpendicular (Y, -X) of the direction to the next particle,
  		/// and mult -1 mirrors it. V runs from vofs at the head, adding v per particle. For n
  		/// particles this writes 2n vertices, plus one repeat of the first when the buffer is not
  		/// empty; 11 particles give 22, then 23, so a first Add yields 45. At least two particles
  		/// are needed.
  		/// </summary>
  		private void generate(ParticleLink.ParticleData[] arr,float mult,float u0,float u1,float v,float vofs) {
			//-------------先頭を[0]と[1]で求めて、先頭の頂点を生成
			Vector2 a, b;
			float t;
			a = arr[0].pos;
			b = arr[1].pos;
			t = arr[0].radius*mult;
			  
			Vector2 r = b - a;
			r = r.Normalize();
			r = new Vector2(r.Y, -r.X);
			r *= t;
			  
	  		if(cnt != 0) {
	    		vertexData[cnt].Position = a + r;
			    vertexData[cnt].TexCoord.X = u0;
			    vertexData[cnt].TexCoord.Y = vofs;
			    ++cnt;
			}
			
			vertexData[cnt].Position = a + r;
			vertexData[cnt].TexCoord.X = u0;
			vertexData[cnt].TexCoord.Y = vofs;
			++cnt;

		    vertexData[cnt].Position = a;
		    vertexData[cnt].TexCoord.X = u1;
		    vertexData[cnt].TexCoord.Y = vofs;
		    ++cnt;
		    
			//-------------中間の頂点
		    Vector2 p0, p1, s;
			float t0;
			int i;

			for(i = 1; i < arr.Length - 1; ++i) {
				p0 = arr[i].pos;
				p1 = arr[i+1].pos;
				t0 = arr[i].radius*mult;

				s = p1 - p0;
				s = s.Normalize();
				s = new Vector2(s.Y, -s.X);
				s *= t0;

				vertexData[cnt].Position = (p0 + s);
				vertexData[cnt].TexCoord.X = u0;
				vertexData[cnt].TexCoord.Y = i * v+vofs;
				++cnt;
				  
				vertexData[cnt].Position = p0;
				vertexData[cnt].TexCoord.X = u1;
				vertexData[cnt].TexCoord.Y = i * v+vofs;
				++cnt;
			}

			//------------最後の頂点
			Vector2 q;
			q = arr[arr.Length - 1].pos;
			  
			vertexData[cnt].Position = q;
			vertexData[cnt].TexCoord.X = u0;
			vertexData[cnt].TexCoord.Y = (arr.Length - 1) * v+vofs;
			cnt++;

			// The tip gets zero width, and this second vertex at the same point ends the strip in
			// degenerate triangles so the next piece can attach.
			vertexData[cnt].Position = q;
			vertexData[cnt].TexCoord.X =  u0;
			vertexData[cnt].TexCoord.Y = vofs;
			cnt++;
		}
			
		//描画の最初にバッファに最初の描画分をセット
		public void RenderFirst() {
			vertexBuffer.SetVertices(vertexData, 0 ,0,cnt);
		}
		
		public void RenderDraw(Matrix4 view_matrix) {
			graphics.SetShaderProgram(shaderProgram);
			
			graphics.SetVertexBuffer(0, vertexBuffer);
			
			var m = screenMatrix * view_matrix;
			shaderProgram.SetUniformValue(0, ref m);
			
			graphics.DrawArrays(DrawMode.TriangleStrip, 0, cnt);
		}

 		public void Render(Matrix4 view_matrix) {
  			RenderFirst();
  			RenderDraw(view_matrix);
  		}

		
		private static ShaderProgram CreateTrailShader() {
			ShaderProgram shader = new ShaderProgram("/Application/shaders/Trail.cgx");
			shader.SetUniformBinding(0, "u_WorldMatrix");
			return shader;
		}
		
	}
}
