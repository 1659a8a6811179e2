/*
 * Keeps a fixed pool of 8192 point particles in a CPU-side vertex array and draws them all in one
 * point-list call. Emit methods write each new particle's start position, emission time, velocity,
 * acceleration, colours, size and lifetime into the next slot of a ring, overwriting the oldest
 * slot once it wraps. Nothing here moves particles after emission: RenderFirst uploads the whole
 * array with the current global time, and RenderDraw sets the combined matrix and draws every
 * vertex.
 */
using System;
using System.Runtime.InteropServices;
using Sce.PlayStation.Core;
using Half = Sce.PlayStation.Core.Half;
using Game.Framework;

using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Prj;


namespace Game.Framework
{
	/// <summary>
	/// 飛んでいくパーティクル
	/// </summary>
	public class PointParticle : ParticleBase
	{
		/// <summary>
		/// パーティクルの頂点情報
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 40)]
		internal struct Vertex
		{
			/// <summary>
			/// 頂点座標(x,y,経過時間),
			/// </summary>
			[FieldOffset(0)]
			public Vector3		Position;

			/// <summary>
			/// テクスチャUV座標、(U0, V0, U1, V1)
			/// </summary>
			[FieldOffset(12)]
			public Half4		TexCoord;

			/// <summary>
			/// Start colour; every emit method sets Color1 to this colour with alpha 0 as the
			/// colour after blending.
			/// </summary>
			[FieldOffset(20)]
			public Rgba			Color0;

			[FieldOffset(24)]
			public Rgba			Color1;

			/// <summary>
			/// 点サイズ
			/// </summary>
			[FieldOffset(28)]
			public Half			PointSize;
			
			/// <summary>
			/// 寿命
			/// </summary>
			[FieldOffset(30)]
			public Half			LifeTime;
			
			/// <summary>
			/// 初速度、x, y
			/// </summary>
			[FieldOffset(32)]
			public Half2		Velocity;
			
			/// <summary>
			/// 加速度、x, y
			/// </summary>
			[FieldOffset(36)]
			public Half2		Acceleration;
		};

		/// <summary>
		/// Bounds for the constructor's random point size only; emit methods take their own size
		/// range.
		/// </summary>
		const int MinSize = 3;
		const int MaxSize = 16;
		/// <summary>
		/// The pool size must stay a power of two, because ParticleMax (8191) is used as a bit mask
		/// to wrap the write index.
		/// </summary>
		const uint ParticleNum = 1024 * 8;
		const uint ParticleMax = ParticleNum - 1;

		ShaderProgram		shader;
		GraphicsContext		m_graphics;
		/// <summary>
		/// Built once from the framebuffer size; with top 0 and bottom the height, y grows
		/// downward.
		/// </summary>
		Matrix4				projMatrix;
		VertexBuffer		vertexBuffer;
		internal Vertex[]	vertexData;
		/// <summary>
		/// Next ring slot for all emit methods; after 8192 emissions the oldest particles are
		/// overwritten, and ClearParticle does not reset it.
		/// </summary>
		uint				m_emitOffset;

		/// <summary>
		/// Formats follow the Vertex field order, and their sizes (12+8+4+4+4+8) make up the
		/// 40-byte struct; Half2 spans PointSize and LifeTime and the last Half4 spans Velocity and
		/// Acceleration, so field offsets and this list must change together.
		/// </summary>
		internal static VertexFormat[]
			vertexFormats = new[] {
				VertexFormat.Float3,	// a_Position
				VertexFormat.Half4,		// a_TexCoord
				VertexFormat.UByte4N,	// a_Color0
				VertexFormat.UByte4N,	// a_Color1
				VertexFormat.Half2,		// a_PointSize, a_LifeTime
				VertexFormat.Half4,		// a_Velocity, a_Acceleration
			};
		
		public PointParticle(GraphicsContext graphics, FrameBuffer frameBuffer)
		{
			m_graphics = graphics;
			m_emitOffset = 0;
			shader = CreateShader();

			// create projection matrix
			projMatrix = Matrix4.Ortho(
								0,
								frameBuffer.Rectangle.Width,
								frameBuffer.Rectangle.Height,
								0,
								0,
								32768
								);

			// 頂点バッファー
			vertexBuffer = new VertexBuffer((int)ParticleNum, vertexFormats);

			// Every slot starts parked at (-1000, -1000), before the view matrix, with default
			// attributes.
			vertexData = new Vertex[vertexBuffer.VertexCount];
			for(var i = 0; i != vertexBuffer.VertexCount; ++i) {
				vertexData[i].Position.X = -1000;
				vertexData[i].Position.Y = -1000;
				vertexData[i].Position.Z = 0;
				// U0 and V0 are random multiples of 0.25; the last two components are one cell's
				// width and height, per the 1 / col and 1 / row notes.
				vertexData[i].TexCoord = new Half4 (
					// テクスチャUV座標
					Rand.Random_Int(3, Rand.Type.COMMON) * 0.25f,
					Rand.Random_Int(3, Rand.Type.COMMON) * 0.25f,
					1 * 0.25f,	// 1 / col
					1 * 0.25f	// 1 / row
					);

				
				// 元色
				vertexData[i].Color0 = new Rgba (255, 255, 255, 255);
				// ブレンド後の色
				vertexData[i].Color1 = new Rgba (255, 255, 255, 0);
				// 点サイズ
				vertexData[i].PointSize = new Half((float)Rand.Random_Int(MinSize, MaxSize, Rand.Type.COMMON));
				// 寿命
				vertexData[i].LifeTime = new Half(1f);
				
				// Default motion for slots never emitted into; each emit method overwrites both
				// values.
				vertexData[i].Velocity = new Half2 (5f, 5f);
				vertexData[i].Acceleration = new Half2 (5f, 5f);
			}
		}
		
		/// <summary>
		/// Nulls the buffer after disposing it, so a second call skips it; no render or emit call
		/// may follow.
		/// </summary>
		public override void Dispose()
		{
			if (vertexBuffer != null)
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			vertexData = null;
			m_graphics = null;
		}
		
		/// <summary>
		/// Uploads all ParticleNum vertices, live or not, and sets uniform 1 (GlobalTime); emit
		/// times stored in Z must use the same clock as total_time.
		/// </summary>
		public void RenderFirst(float total_time)
		{
			// 頂点データ
			vertexBuffer.SetVertices(vertexData, 0, 0, vertexBuffer.VertexCount);
			
			// グローバル時間
			shader.SetUniformValue(1, total_time);
		}
		/// <summary>
		/// Multiplies projection by view in that order into uniform 0 (WorldViewProj), then draws
		/// every vertex, parked ones included.
		/// </summary>
		public void RenderDraw(Matrix4 view_matrix)
		{
			// transform matrix
			{
				var matrix = projMatrix * view_matrix;
				shader.SetUniformValue(0, ref matrix);
			}
			
			m_graphics.SetShaderProgram(shader);
			m_graphics.SetVertexBuffer(0, vertexBuffer);
			
			// draw
			m_graphics.DrawArrays(DrawMode.Points, 0, vertexBuffer.VertexCount);
		}
		
		/// <summary>
		/// Upload then draw; calling the halves separately lets one upload serve several RenderDraw
		/// calls with different view matrices.
		/// </summary>
		public void Render(Matrix4 view_matrix, float total_time)
		{
			RenderFirst(total_time);
			RenderDraw(view_matrix);
		}
		
		/// <summary>
		/// Uniform indices 0 and 1 bound here are the ones RenderFirst and RenderDraw write to.
		/// </summary>
		public static ShaderProgram CreateShader()
		{
			ShaderProgram	sp;
			
			sp = ShaderManager.GetShader("PointParticle");
			
			// set uniform
			sp.SetUniformBinding(0, "WorldViewProj");
			sp.SetUniformBinding(1, "GlobalTime");
			
			return sp;
		}
		
		/// <summary>
		/// Only moves positions back to the parking spot; the GPU sees it on the next RenderFirst.
		/// </summary>
		public void ClearParticle()
		{
			for(var i = 0; i != vertexBuffer.VertexCount; ++i) {
				vertexData[i].Position.X = -1000;
				vertexData[i].Position.Y = -1000;
				vertexData[i].Position.Z = 0;
			}
		}
		/// <summary>
		/// A random whole-degree angle becomes a unit vector scaled by Rand.Math_random; velocity
		/// is dir * vr and acceleration dir * ar, so the negative ar every caller passes opposes
		/// the motion.
		/// </summary>
		public void emitSplash(Vector2 in_pos, float gtime,
			int emit_num, float vr, float ar, Half4 tex_uv, Rgba col,
			int sz_min, int sz_max, float lifet)
		{
			Rgba col1 = col;
			col1.A = 0;
			for(var i = 0; i != emit_num; ++i) {
				vertexData[m_emitOffset].Position.Xy = in_pos;
				vertexData[m_emitOffset].Position.Z = gtime;
				
				var ang = Rand.Random_Int(360, Rand.Type.COMMON) * ((float)Math.PI / 180);
				var dir = new Vector2 (FMath.Cos(ang), FMath.Sin(ang)) * (float)Rand.Math_random(Rand.Type.COMMON);
				
				vertexData[m_emitOffset].Velocity = new Half2(dir * vr);
				vertexData[m_emitOffset].Acceleration = new Half2(dir * ar);

				vertexData[m_emitOffset].TexCoord = tex_uv;
				
				// 元色
				vertexData[m_emitOffset].Color0 = col;
				// ブレンド後の色
				vertexData[m_emitOffset].Color1 = col1;
				// 点サイズ
				vertexData[m_emitOffset].PointSize = new Half((float)Rand.Random_Int(sz_min, sz_max, Rand.Type.COMMON));
				// 寿命
				vertexData[m_emitOffset].LifeTime = new Half(lifet);
				// Wraps through the mask: 8191 + 1 becomes 8192 & 8191 = 0.
				++m_emitOffset;
				m_emitOffset &= ParticleMax;
			}
		}
		
		/// <summary>
		/// Limits directions to a cone around in_dir: each particle adds a random degree offset
		/// minus range / 2 (integer division, 90 for 180) to in_dir's angle from the x axis. The
		/// sine is negated here, unlike emitSplash.
		/// </summary>
		public void emitSplashDir(Vector2 in_pos, Vector2 in_dir, int range, float gtime,
			int emit_num, float vr, float ar, Half4 tex_uv, Rgba col,
			int sz_min, int sz_max, float lifet)
		{
			float ang = in_dir.Angle(Vector2.UnitX);
			
			Rgba col1 = col;
			col1.A = 0;
			for(var i = 0; i != emit_num; ++i) {
				vertexData[m_emitOffset].Position.Xy = in_pos;
				vertexData[m_emitOffset].Position.Z = gtime;
				
				// 角度
				var ang1 = (Rand.Random_Int(range, Rand.Type.COMMON) - range / 2) * ((float)Math.PI / 180) + ang;
				// 方向
				var dir = new Vector2 (FMath.Cos(ang1), -FMath.Sin(ang1)) * (float)Rand.Math_random(Rand.Type.COMMON);
				
				vertexData[m_emitOffset].Velocity = new Half2(dir * vr);
				vertexData[m_emitOffset].Acceleration = new Half2(dir * ar);

				vertexData[m_emitOffset].TexCoord = tex_uv;
				
				// 元色
				vertexData[m_emitOffset].Color0 = col;
				// ブレンド後の色
				vertexData[m_emitOffset].Color1 = col1;
				
				vertexData[m_emitOffset].PointSize = new Half((float)Rand.Random_Int(sz_min, sz_max, Rand.Type.COMMON));
				// 寿命
				vertexData[m_emitOffset].LifeTime = new Half(lifet);
				++m_emitOffset;
				m_emitOffset &= ParticleMax;
			}
		}
		
		/// <summary>
		/// Spaces particles evenly on a ring: particle i gets 360 / emit_num * i degrees, e.g. 0,
		/// 45, …, 315 for 8; the division runs only inside the loop.
		/// </summary>
		public void emitCircel(Vector2 in_pos, float gtime,
			int emit_num, float vr, float ar, Half4 tex_uv, Rgba col,
			float sz, float lifet)
		{
			Rgba col1 = col;
			col1.A = 0;
			for(var i = 0; i != emit_num; ++i) {
				vertexData[m_emitOffset].Position.Xy = in_pos;
				vertexData[m_emitOffset].Position.Z = gtime;
				
				var f_ang = 360f / emit_num * i;
				var ang = f_ang * ((float)Math.PI / 180);
				var dir = Util.RotateAround(new Vector2(1, 0), ang);
				
				vertexData[m_emitOffset].Velocity = new Half2(dir * vr);
				vertexData[m_emitOffset].Acceleration = new Half2(dir * ar);

				vertexData[m_emitOffset].TexCoord = tex_uv;
				
				// 元色
				vertexData[m_emitOffset].Color0 = col;
				// ブレンド後の色
				vertexData[m_emitOffset].Color1 = col1;
				
				vertexData[m_emitOffset].PointSize = new Half(sz);
				// 寿命
				vertexData[m_emitOffset].LifeTime = new Half(lifet);

				++m_emitOffset;
				m_emitOffset &= ParticleMax;
			}
		}
		
		/// <summary>
		/// Here vr is a radius, not a speed: particles are placed around in_pos with zero velocity
		/// and acceleration, the angle coming from Random_Range in radians.
		/// </summary>
		public void emitSquare(Vector2 in_pos, float gtime,
			int emit_num, float vr, Half4 tex_uv, Rgba col,
			int sz_min, int sz_max, float lifet)
		{
			Rgba col1 = col;
			col1.A = 0;
			for(var i = 0; i != emit_num; ++i) {
				var ang = Rand.Random_Range((float)Math.PI * 2, Rand.Type.COMMON);
				var f_dir = new Vector2 (FMath.Cos(ang), FMath.Sin(ang)) * (float)Rand.Math_random(Rand.Type.COMMON);
				
				vertexData[m_emitOffset].Position.Xy = in_pos + f_dir * vr;
				vertexData[m_emitOffset].Position.Z = gtime;
				
				vertexData[m_emitOffset].Velocity = new Half2 (0, 0);
				vertexData[m_emitOffset].Acceleration = new Half2 (0, 0);

				vertexData[m_emitOffset].TexCoord = tex_uv;
				
				// 元色
				vertexData[m_emitOffset].Color0 = col;
				// ブレンド後の色
				vertexData[m_emitOffset].Color1 = col1;
				
				vertexData[m_emitOffset].PointSize = new Half((float)Rand.Random_Int(sz_min, sz_max, Rand.Type.COMMON));
				// 寿命
				vertexData[m_emitOffset].LifeTime = new Half(lifet);

				++m_emitOffset;
				m_emitOffset &= ParticleMax;
			}
		}
		
		/// <summary>
		/// カラーの円形パーティクル
		/// </summary>
		public void emitColorCircle(Vector2 in_pos, float gtime, int emit_num, Half4 tex_uv, float size)
		{
			// Ring spacing as in emitCircel with fixed speed 100 and acceleration 80; col is a
			// local copy, so clearing its alpha after storing Color0 leaves Color0 unchanged.
			for (int i = 0; i != emit_num; ++i)
			{
				vertexData[m_emitOffset].Position.Xy = in_pos;
				vertexData[m_emitOffset].Position.Z = gtime;
				
				var f_ang = 360f / emit_num * i;
				var ang = f_ang * ((float)Math.PI / 180);
				var dir = Util.RotateAround(new Vector2(1, 0), ang);
				
				vertexData[m_emitOffset].Velocity = new Half2(dir * 100f);
				vertexData[m_emitOffset].Acceleration = new Half2(dir * 80f);

				vertexData[m_emitOffset].TexCoord = tex_uv;
				
				var col = life_born.ColorHueRotate.GetColor(f_ang);
				// 元色
				vertexData[m_emitOffset].Color0 = col;
				// ブレンド後の色
				col.A = 0;
				vertexData[m_emitOffset].Color1 = col;
				
				vertexData[m_emitOffset].PointSize = new Half(size);
				// 寿命
				vertexData[m_emitOffset].LifeTime = new Half(1.2f);
				
				++m_emitOffset;
				m_emitOffset &= ParticleMax;
			}
		}
		
		/// <summary>
		/// 十字が開く感じのパーティクル
		/// </summary>
		public void emitSplashCross(Vector2 in_pos, float gtime, Rgba col0, Rgba col1, int emit_num = 8)
		{
			// col1 is passed by value, so the caller's colour keeps its alpha.
			col1.A = 0;
			var dir = Vector2.UnitX;
			for (int d = 0; d != 4; ++d)
			{
				for (int i = 0; i != emit_num; ++i)
				{
					vertexData[m_emitOffset].Position.Xy = in_pos;
					vertexData[m_emitOffset].Position.Z = gtime;
					
					// Speeds rise with i: for 8 particles v_dir runs 1/8 to 8/8, giving speeds 45
					// to 360 and accelerations -28.75 to -230.
					var v_dir = dir * (i + 1) / emit_num;
					
					vertexData[m_emitOffset].Velocity = new Half2(v_dir * 360f);
					vertexData[m_emitOffset].Acceleration = new Half2(v_dir * (-230f));

					vertexData[m_emitOffset].TexCoord = square_uv;
					
					// 元色
					vertexData[m_emitOffset].Color0 = col0;
					// ブレンド後の色
					vertexData[m_emitOffset].Color1 = col1;
					
					// Slower particles are larger: 21 at i = 0 down to 7 at i = 7 for emit_num 8.
					vertexData[m_emitOffset].PointSize = new Half(5f + (emit_num - i) * 2f);
					// 寿命
					vertexData[m_emitOffset].LifeTime = new Half(2f);

					++m_emitOffset;
					m_emitOffset &= ParticleMax;
				}
				dir = dir.Rotate(FMath.PI_OVER_2);
			}
			
			// A motionless centre particle; the call uses 4 * emit_num + 1 slots, 33 by default.
			vertexData[m_emitOffset].Position.Xy = in_pos;
			vertexData[m_emitOffset].Position.Z = gtime;
			
			vertexData[m_emitOffset].Velocity = new Half2 (0, 0);
			vertexData[m_emitOffset].Acceleration = new Half2 (0, 0);

			vertexData[m_emitOffset].TexCoord = square_uv;
			
			// 元色
			vertexData[m_emitOffset].Color0 = col0;
			// ブレンド後の色
			vertexData[m_emitOffset].Color1 = col1;
			
			vertexData[m_emitOffset].PointSize = new Half(5f + emit_num * 2f);
			// 寿命
			vertexData[m_emitOffset].LifeTime = new Half(2f);
			
			++m_emitOffset;
			m_emitOffset &= ParticleMax;
		}

		/// <summary>
		/// 32 red plus 4 white particles, 36 slots.
		/// </summary>
		public void EmitDeadReaction(Vector2 in_pos, float gtime)
		{
			// 血しぶき
			emitSplash(in_pos, gtime, 32, 40f, -6.06f, circle_uv,
				new Rgba (255, 0, 0, 255), 2, 6, 1f);
			// 火花
			emitSplash(in_pos, gtime, 4, 20f, -1.515f, square_uv,
				new Rgba (255, 255, 255, 255), 2, 2, 1f);
		}
		/// <summary>
		/// 192 red plus 12 white particles, 204 slots.
		/// </summary>
		public void EmitLargeDeadReaction(Vector2 in_pos, float gtime)
		{
			// 血しぶき
			emitSplash(in_pos, gtime, 192, 400f, -545.4f, circle_uv,
				new Rgba (255, 0, 0, 255), 8, 24, 1.2f);
			// 火花
			emitSplash(in_pos, gtime, 12, 80f, -24.24f, square_uv,
				new Rgba (255, 255, 255, 255), 2, 6, 1f);
		}
		
		public void EmitItemGet(Vector2 in_pos, float gtime)
		{
			emitCircel(in_pos, gtime, 8, 100, 10, star_uv,
				new Rgba(205, 141, 29, 255), 14f, 1.2f);
			emitSplash(in_pos, gtime, 16, 120f, -54f, star_uv,
				new Rgba (205, 141, 29, 255), 10, 16, 1f);
		}
		
		public void EmitPearlGet(Vector2 in_pos, float gtime)
		{
			emitColorCircle(in_pos, gtime, 32, circle_uv, 10f);
		}
		
		public void EmitStarGet(Vector2 in_pos, float gtime, Rgba col0, Rgba col1)
		{
			emitSplashCross(in_pos, gtime, col0, col1, 8);
		}
		
		public void EmitCorpseReaction(Vector2 in_pos, Vector2 in_dir, float gtime)
		{
			emitSplashDir(in_pos, in_dir, 180, gtime,
						  4, 60f, -13.635f, square_uv,
						  new Rgba (0, 0, 0, 255), 3, 5, 1f);
						  emitSplashDir(in_pos, in_dir, 180, gtime,
						  1, 60f, -13.635f, square_uv,
						  new Rgba (255, 255, 255, 255), 2, 4, 1f);
		}
		
		/// <summary>
		/// Stationary scatters: 12 white within radius, 6 black within 0.8 * radius.
		/// </summary>
		public void EmitBombReaction(Vector2 in_pos, float radius, float gtime)
		{
			emitSquare(in_pos, gtime, 12, radius, square_uv,
					   new Rgba (255, 255, 255, 255), 6, 32, 0.5f);
			emitSquare(in_pos, gtime, 6, radius * 0.8f, square_uv,
					   new Rgba (0, 0, 0, 255), 6, 12, 0.5f);
		}
	}
}
