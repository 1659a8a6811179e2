/*
 * Simulates and draws ripples on a 2D water surface whose state lives in small off-screen textures
 * that follow the camera. Each Update stamps queued disturbances into the current state
 * additively, advances the state with a ripple shader by ping-ponging two buffers, then copies
 * both buffers into a second set shifted by the camera's movement. The Render methods read the
 * newest state through texture unit 1 and let WaterDrawSprite draw a screen-sized quad whose
 * texture coordinates follow the view. Update must run before rendering in each frame, because it
 * chooses which buffer is newest and which caustic frame is shown.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Game.Framework;
using Sce.PlayStation.Core.Input;

namespace life_born
{
	internal class Water2D : IDisposable
	{
		/// <summary>
		/// Size of the outer buffer set.
		/// </summary>
		private const int MOVE_BUFF_NUM = 2;

		/// <summary>
		/// Number of caustic frames.
		/// </summary>
		public const int BG_TEX_NUM = 32;

		private int width;

		private int height;

		private float m_scale;

		private Vector2 TexelSize;

		private Vector3 ScreenCenter;

		private GraphicsContext m_graphics = null;

		/// <summary>
		/// Indexed as [move set][ping-pong slot]: m_bufMove picks the set the camera scroll copied
		/// into last, and m_bufIn/m_bufOut pick the current and older simulation state inside it.
		/// </summary>
		private SimpleFrameBuffer[][] m_waterBuff = new SimpleFrameBuffer[MOVE_BUFF_NUM][];

		private ShaderProgram m_shader = null;

		private SimpleSprite m_Spr = null;

		private int m_bufIn;

		private int m_bufOut = 1;

		private int m_bufMove;

		private Vector2 m_prevCamPos = Vector2.Zero;

		private bool m_camPosResetFlag = true;

		private WaterWave m_waveBuff = null;

		private SpriteBuffer m_sprite = null;

		private SimplePool<SpriteB> m_poolSpr = null;

		private List<SpriteB> m_drawList = null;

		private Texture2D m_disturb_tex = null;

		private Dictionary<string, UnifiedTextureInfo> m_disturb_dict = null;

		private WaterDrawSprite m_waterSpr = null;

		private WaterDrawSprite m_causticSpr = null;

		/// <summary>
		/// Seconds each caustic frame stays on screen; Update steps m_index once per whole multiple
		/// of this.
		/// </summary>
		private float m_spf = 0.033366702f;

		private Texture m_depthColorTex = null;

		private Texture2D[] m_caustic_texture = null;

		private float m_timer;

		private int m_index;

		public Water2D(GraphicsContext graphics, int in_w, int in_h, float in_scale = 3f)
		{
			width = in_w;
			height = in_h;
			// Note that in_scale is not read; the buffers are always treated as a third of screen
			// size here.
			m_scale = 3f;
			TexelSize = new Vector2(1f / width, 1f / height);
			// The buffer centre expressed in screen pixels; Update uses it to place disturbances
			// relative to the camera.
			ScreenCenter = new Vector3(width * m_scale / 2f, height * m_scale / 2f, 0f);
			m_graphics = graphics;
			for (int i = 0; i < m_waterBuff.Length; i++)
			{
				m_waterBuff[i] = new SimpleFrameBuffer[2];
				for (int j = 0; j < m_waterBuff[i].Length; j++)
				{
					m_waterBuff[i][j] = new SimpleFrameBuffer(m_graphics, width, height, null);
					m_waterBuff[i][j].ClearTexture();
				}
			}
			// Each sprite of a set shows the texture of the same slot in the other set, so
			// rendering a set's sprites copies the other set into it (see waterScroll).
			for (int i = 0; i < m_waterBuff.Length; i++)
			{
				for (int j = 0; j < m_waterBuff[i].Length; j++)
				{
					int other = (i + 1) % MOVE_BUFF_NUM;
					m_waterBuff[other][j].m_Spr.ChangeTexture(m_waterBuff[i][j].Texture, width, height);
					m_waterBuff[other][j].m_Spr.Scale = Vector2.One;
					// Flipped because render-target textures come out upside down relative to the
					// sprite's texture coordinates.
					m_waterBuff[other][j].m_Spr.SetTextureVFlip();
				}
			}
			m_bufIn = 0;
			m_bufOut = 1;
			m_bufMove = 0;
			m_prevCamPos = Vector2.Zero;
			m_camPosResetFlag = true;
			m_waveBuff = new WaterWave(m_graphics, 128, 64);
			m_shader = ShaderManager.GetShader("WaterRipple");
			m_shader.SetUniformBinding(1, "TexelSize");
			m_shader.SetUniformValue(1, ref TexelSize);
			// Its target here only seeds the sprite; RenderWaterTexture sets the real target
			// framebuffer before each draw.
			m_Spr = new SimpleSprite(m_graphics, TextureManager.GetTexture("pixel"), m_waterBuff[0][0].FrameBuf, m_shader);
			m_Spr.SetTextureVFlip();
			m_sprite = new SpriteBuffer(m_graphics, m_waterBuff[0][0].FrameBuf, 1024);
			m_disturb_tex = TextureManager.GetTexture("particle");
			m_disturb_dict = TextureInfoManager.GetTextureInfo("particle");
			// The pool and the sprite buffer both hold 1024, so every acquired disturbance fits in
			// one m_sprite.Add call.
			m_poolSpr = new SimplePool<SpriteB>(1024, (SimplePool<SpriteB> p) => new SpriteB(m_disturb_dict["particle/circle2.png"])
			{
				Center = new Vector2(0.5f, 0.5f)
			});
			m_drawList = new List<SpriteB>(1024);
			Texture2D texture = TextureManager.GetTexture("back00");
			// Repeat wrap lets the scrolled UVs from WaterDrawSprite.SetTextureCoord go past 1 and
			// tile.
			texture.SetWrap(TextureWrapMode.Repeat, TextureWrapMode.Repeat);
			m_waterSpr = new WaterDrawSprite(m_graphics, texture, ShaderManager.GetShader("Water"), new Vector2(width, height), m_scale);
			m_waterSpr.ChangeTexture(texture, m_graphics.Screen.Width, m_graphics.Screen.Height);
			m_depthColorTex = TextureManager.GetTexture("depth");
			m_caustic_texture = new Texture2D[BG_TEX_NUM];
			for (int i = 0; i < BG_TEX_NUM; i++)
			{
				string texName = string.Format("bg{0:D2}", i);
				m_caustic_texture[i] = TextureManager.GetTexture(texName);
				m_caustic_texture[i].SetWrap(TextureWrapMode.Repeat, TextureWrapMode.Repeat);
			}
			Texture2D causticTexture = m_caustic_texture[0];
			m_causticSpr = new WaterDrawSprite(m_graphics, causticTexture, ShaderManager.GetShader("Caustics"), new Vector2(width, height), m_scale);
			m_causticSpr.ChangeTexture(causticTexture, m_graphics.Screen.Width, m_graphics.Screen.Height);
		}

		public void Dispose()
		{
			if (m_causticSpr != null)
			{
				m_causticSpr.Dispose();
				m_causticSpr = null;
			}
			m_depthColorTex = null;
			m_caustic_texture = null;
			if (m_waterSpr != null)
			{
				m_waterSpr.Dispose();
				m_waterSpr = null;
			}
			m_disturb_tex = null;
			m_disturb_dict = null;
			if (m_Spr != null)
			{
				m_Spr.Dispose();
				m_Spr = null;
			}
			m_shader = null;
			if (m_waveBuff != null)
			{
				m_waveBuff.Dispose();
			}
			if (m_sprite != null)
			{
				m_sprite.Dispose();
				m_sprite = null;
			}
			// Needs both m_poolSpr and m_drawList, so it must run before they are set to null
			// below.
			ClearDisturbDrawList();
			m_drawList = null;
			m_poolSpr.Dispose();
			m_poolSpr = null;
			foreach (SimpleFrameBuffer[] buffers in m_waterBuff)
			{
				foreach (SimpleFrameBuffer simpleFrameBuffer in buffers)
				{
					simpleFrameBuffer.Dispose();
				}
			}
			m_waterBuff = null;
			m_graphics = null;
		}

		/// <summary>
		/// Toggles to the other set and draws the previous set into it offset by the camera
		/// movement, divided by m_scale because the buffers are m_scale times smaller than the
		/// screen. Ripples therefore stay fixed in the world while the buffers follow the camera;
		/// the camera parameter is not read.
		/// </summary>
		private void waterScroll(Camera2D camera, Vector2 cam_delta)
		{
			m_bufMove++;
			m_bufMove &= 1;
			foreach (SimpleFrameBuffer simpleFrameBuffer in m_waterBuff[m_bufMove])
			{
				simpleFrameBuffer.m_Spr.Position.Xy = -cam_delta / m_scale;
				simpleFrameBuffer.RenderTexture();
			}
		}

		public void Update(Camera2D camera, float delta)
		{
			m_sprite.Clear();
			// The first frame after a reset uses a zero delta so the buffers don't jump by the
			// full camera position.
			Vector2 cam_delta = m_camPosResetFlag ? Vector2.Zero : (camera.Position - m_prevCamPos);
			m_prevCamPos = camera.Position;
			m_camPosResetFlag = false;
			m_timer += delta;
			// Whole caustic frames elapsed, with the remainder carried over; e.g. delta 0.05 gives
			// frames 1 and about 0.0166 left in m_timer.
			int frames = (int)(m_timer / m_spf);
			m_timer -= frames * m_spf;
			m_index = (m_index + frames) % BG_TEX_NUM;
			m_causticSpr.SwapTexture(m_caustic_texture[m_index]);

			ITouch t = TouchFactory.get_touch();
			if (t.getTouchGesture().getSingleTap() > 0)
			{
		        Vector2 scPos = t.getTouchGesture().getSingleTapPosition();
		        // Adds the visible area's position to turn the tap's screen position into a world
		        // position.
		        scPos += camera.VisibleArea.Position;
		        Disturb(scPos, 0.6f, 120);
			}

			// The graphics state is saved here and restored at the end, since the steps below
			// change framebuffer, viewport and blend mode.
			FrameBuffer frameBuffer = m_graphics.GetFrameBuffer();
			ImageRect viewport = m_graphics.GetViewport();
			BlendFunc blendFunc = m_graphics.GetBlendFunc();
			if (m_drawList.Count > 0)
			{
				m_sprite.Add(m_drawList);
				FrameBuffer frameBuf = m_waterBuff[m_bufMove][m_bufOut].FrameBuf;
				// The two ScreenPosition translations cancel, so the net mapping moves points by
				// ScreenCenter minus the camera position and divides by m_scale to fit the smaller
				// buffer.
				Matrix4 view_matrix = Matrix4.Scale(1f / m_scale, 1f / m_scale, 1f) * Matrix4.Translation(-1f * new Vector3(camera.Position, 0f)) * Matrix4.Translation(new Vector3(camera.ScreenPosition, 0f)) * Matrix4.Translation(ScreenCenter - new Vector3(camera.ScreenPosition, 0f));
				m_graphics.SetFrameBuffer(frameBuf);
				m_graphics.SetViewport(0, 0, frameBuf.Width, frameBuf.Height);
				// One/One blending adds each disturbance's colour onto the current state rather
				// than replacing it.
				m_graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.One);
				m_graphics.SetTexture(0, m_disturb_tex);
				m_sprite.Render(view_matrix);
				// Disturbances last one frame: their sprites go back to the pool as soon as they
				// are stamped.
				ClearDisturbDrawList();
			}
			// UpdateWater runs after the stamp so the shader sees the disturbance, and waterScroll
			// runs last so the shifted copy holds the newest state.
			UpdateWater(delta);
			waterScroll(camera, cam_delta);
			m_graphics.SetFrameBuffer(frameBuffer);
			m_graphics.SetViewport(viewport);
			m_graphics.SetBlendFunc(blendFunc);
		}

		public void Disturb(Vector2 dpt, float scale, byte col)
		{
			// When all 1024 pooled sprites are in use Acquire gives null and the disturbance is
			// dropped.
			SpriteB spriteB = m_poolSpr.Acquire();
			if (spriteB != null)
			{
				spriteB.Position = dpt.Xy0;
				spriteB.Scale = new Vector2(scale, scale);
				// Only the red channel carries strength; additive blending in Update sums
				// overlapping disturbances.
				spriteB.Color.R = col;
				m_drawList.Add(spriteB);
			}
		}

		private void ClearDisturbDrawList()
		{
			m_poolSpr.ReleaseAll();
			m_drawList.Clear();
		}

		private void RenderWaterTexture(Texture2D in_tex, FrameBuffer out_buf, float delta)
		{
			m_Spr.ChangeTexture(in_tex, in_tex.Width, in_tex.Height);
			m_graphics.SetFrameBuffer(out_buf);
			m_graphics.SetViewport(0, 0, out_buf.Width, out_buf.Height);
			// One/Zero blending overwrites the target completely with the shader's output.
			m_graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.Zero);
			m_Spr.Render();
		}

		/// <summary>
		/// Swaps the ping-pong slots so the buffer just written, which also holds the new
		/// disturbances, becomes the input. The output is the older state, which is bound to unit 1
		/// so the shader can read it while replacing it; e.g. with m_bufIn 0 it becomes 1 and
		/// m_bufOut becomes 0.
		/// </summary>
		private void UpdateWater(float delta)
		{
			m_waveBuff.UpdateTimer(delta);
			m_bufIn++;
			m_bufIn &= 1;
			m_bufOut = m_bufIn + 1;
			m_bufOut &= 1;
			m_graphics.SetTexture(1, m_waterBuff[m_bufMove][m_bufOut].Texture);
			RenderWaterTexture(m_waterBuff[m_bufMove][m_bufIn].Texture, m_waterBuff[m_bufMove][m_bufOut].FrameBuf, delta);
		}

		/// <summary>
		/// Unit 0 is set by m_waterSpr itself; units 1 and 2 must be bound first with the newest
		/// ripple state and the wave texture.
		/// </summary>
		public void RenderWater(Matrix4 view_matrix, Vector2 pos)
		{
			m_waveBuff.UpdateTexture();
			m_graphics.SetTexture(1, m_waterBuff[m_bufMove][m_bufOut].Texture);
			m_graphics.SetTexture(2, m_waveBuff.Texture);
			m_waterSpr.Render(view_matrix);
		}

		/// <summary>
		/// Like RenderWater but also binds the height field and depth colours on units 3 and 4 for
		/// the map shader.
		/// </summary>
		public void RenderMapWater(Matrix4 view_matrix, Vector2 pos)
		{
			m_waveBuff.UpdateTexture();
			m_graphics.SetTexture(1, m_waterBuff[m_bufMove][m_bufOut].Texture);
			m_graphics.SetTexture(2, m_waveBuff.Texture);
			m_graphics.SetTexture(3, Singleton<HeightFieldInst>.Instance.Texture);
			m_graphics.SetTexture(4, m_depthColorTex);
			m_waterSpr.Render(view_matrix);
		}

		private void RenderDebug()
		{
		}

		public void RenderCaustics(Matrix4 view_matrix, Vector2 pos)
		{
			// Draws whichever caustic frame Update last swapped in.
			m_causticSpr.Render(view_matrix);
		}
	}
	/// <summary>
	/// A single screen-sized quad drawn as a 4-vertex triangle strip, whose texture coordinates are
	/// rebuilt from the view's translation on every Render.
	/// </summary>
	internal class WaterDrawSprite
	{
		/// <summary>
		/// Field order must match vertexFormats: one Float3 position, then four Float2 coordinate
		/// sets.
		/// </summary>
		internal struct Vertex
		{
			public Vector3 Position;

			public Vector2 TexCoord;

			public Vector2 OfsTexCoord;

			public Vector2 WavTexCoord;

			public Vector2 MapTexCoord;
		}

		private const int indexSize = 4;

		public ShaderProgram shaderProgram;

		protected GraphicsContext graphics;

		private Matrix4 screenMatrix;

		private ushort[] indices;

		internal Vertex[] vertexData;

		private VertexBuffer vertexBuffer;

		protected Texture2D texture;

		private float width;

		private float height;

		public Vector3 Position = default(Vector3);

		public Vector2 Center = default(Vector2);

		private Vector2 m_ofsSize;

		private float m_ofsScale;

		internal static VertexFormat[] vertexFormats = new VertexFormat[5]
{
			VertexFormat.Float3,
			VertexFormat.Float2,
			VertexFormat.Float2,
			VertexFormat.Float2,
			VertexFormat.Float2
};

		public float Width
		{
			get
			{
				return width;
			}
		}

		public float Height
		{
			get
			{
				return height;
			}
		}

		public WaterDrawSprite(GraphicsContext graphics, Texture2D texture, ShaderProgram in_shader, Vector2 ofs_size, float ofs_scale)
		{
			m_ofsSize = ofs_size;
			m_ofsScale = ofs_scale;
			FrameBuffer screen = graphics.Screen;
			// Maps pixel coordinates to clip space with y flipped: for a 960-wide screen x 0
			// becomes -1 and x 960 becomes 1, and y 0 becomes 1 at the top.
			screenMatrix = new Matrix4(2f / screen.Rectangle.Width, 0f, 0f, 0f, 0f, -2f / screen.Rectangle.Height, 0f, 0f, 0f, 0f, 1f, 0f, -1f, 1f, 0f, 1f);
			shaderProgram = in_shader;
			shaderProgram.SetUniformBinding(0, "u_WorldMatrix");
			shaderProgram.SetUniformValue(0, ref screenMatrix);
			if (texture == null)
			{
				throw new Exception("ERROR: texture is null.");
			}
			this.graphics = graphics;
			this.texture = texture;
			width = texture.Width;
			height = texture.Height;
			// Vertex order for the strip is top-left, bottom-left, top-right, bottom-right; each
			// coordinate set below follows it.
			vertexData = new Vertex[4];
			vertexData[0].TexCoord = new Vector2(0f, 0f);
			vertexData[1].TexCoord = new Vector2(0f, 1f);
			vertexData[2].TexCoord = new Vector2(1f, 0f);
			vertexData[3].TexCoord = new Vector2(1f, 1f);
			vertexData[0].WavTexCoord = new Vector2(0f, 0f);
			vertexData[1].WavTexCoord = new Vector2(0f, 1f);
			vertexData[2].WavTexCoord = new Vector2(1f, 0f);
			vertexData[3].WavTexCoord = new Vector2(1f, 1f);
			vertexData[0].MapTexCoord = new Vector2(0f, 0f);
			vertexData[1].MapTexCoord = new Vector2(0f, 1f);
			vertexData[2].MapTexCoord = new Vector2(1f, 0f);
			vertexData[3].MapTexCoord = new Vector2(1f, 1f);
			indices = new ushort[4];
			indices[0] = 0;
			indices[1] = 1;
			indices[2] = 2;
			indices[3] = 3;
			vertexBuffer = new VertexBuffer(4, 4, vertexFormats);
		}

		public void Dispose()
		{
			texture = null;
			if (vertexBuffer != null)
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			shaderProgram = null;
		}

		/// <summary>
		/// Converts a pixel rectangle into UVs twice: against the sprite texture for TexCoord and
		/// against the height field for MapTexCoord. E.g. x0 100 on a 512-wide texture gives u0 of
		/// about 0.195.
		/// </summary>
		public void SetTextureCoord(float x0, float y0, float x1, float y1)
		{
			float u0 = x0 / texture.Width;
			float v0 = y0 / texture.Height;
			float u1 = x1 / texture.Width;
			float v1 = y1 / texture.Height;
			SetTextureUV(u0, v0, u1, v1);
			float mapU0 = x0 / Singleton<HeightFieldInst>.Instance.Width;
			float mapV0 = y0 / Singleton<HeightFieldInst>.Instance.Height;
			float mapU1 = x1 / Singleton<HeightFieldInst>.Instance.Width;
			float mapV1 = y1 / Singleton<HeightFieldInst>.Instance.Height;
			vertexData[0].MapTexCoord.X = mapU0;
			vertexData[0].MapTexCoord.Y = mapV0;
			vertexData[1].MapTexCoord.X = mapU0;
			vertexData[1].MapTexCoord.Y = mapV1;
			vertexData[2].MapTexCoord.X = mapU1;
			vertexData[2].MapTexCoord.Y = mapV0;
			vertexData[3].MapTexCoord.X = mapU1;
			vertexData[3].MapTexCoord.Y = mapV1;
		}

		public void SetTextureUV(float u0, float v0, float u1, float v1)
		{
			vertexData[0].TexCoord.X = u0;
			vertexData[0].TexCoord.Y = v0;
			vertexData[1].TexCoord.X = u0;
			vertexData[1].TexCoord.Y = v1;
			vertexData[2].TexCoord.X = u1;
			vertexData[2].TexCoord.Y = v0;
			vertexData[3].TexCoord.X = u1;
			vertexData[3].TexCoord.Y = v1;
		}

		/// <summary>
		/// Rebuilds the quad corners from Position, Center and the new size; with both zero and a
		/// 960 by 544 size the quad spans 0 to 960 and 0 to 544. Later edits to Position or Center
		/// take effect only after another call.
		/// </summary>
		public void ChangeTexture(Texture2D in_texture, float in_width, float in_height)
		{
			texture = in_texture;
			width = in_width;
			height = in_height;
			vertexData[0].Position.X = Position.X - Width * Center.X;
			vertexData[0].Position.Y = Position.Y - Height * Center.Y;
			vertexData[0].Position.Z = Position.Z;
			vertexData[1].Position.X = Position.X - Width * Center.X;
			vertexData[1].Position.Y = Position.Y + Height * (1f - Center.Y);
			vertexData[1].Position.Z = Position.Z;
			vertexData[2].Position.X = Position.X + Width * (1f - Center.X);
			vertexData[2].Position.Y = Position.Y - Height * Center.Y;
			vertexData[2].Position.Z = Position.Z;
			vertexData[3].Position.X = Position.X + Width * (1f - Center.X);
			vertexData[3].Position.Y = Position.Y + Height * (1f - Center.Y);
			vertexData[3].Position.Z = Position.Z;
		}

		/// <summary>
		/// Replaces only the texture and keeps the quad and size, so per-frame swaps of same-sized
		/// textures are cheap.
		/// </summary>
		public void SwapTexture(Texture2D in_texture)
		{
			texture = in_texture;
		}

		public void RenderFirst(Vector2 pos)
		{
			float width = graphics.Screen.Width;
			float height = graphics.Screen.Height;
			SetTextureCoord(pos.X, pos.Y, width + pos.X, height + pos.Y);
			// The ripple buffer's size in screen pixels; e.g. 320 by 3 gives 960, so a 960-wide
			// quad samples OfsTexCoord X from 0 to 1 around the buffer's centre.
			Vector2 ofsSize = m_ofsSize * m_ofsScale;
			Vector2 ofsCenter = ofsSize / 2f;
			vertexData[0].OfsTexCoord.X = (ofsCenter.X - Width * 0.5f) / ofsSize.X;
			// V runs from 1 at the top to 0 at the bottom, the reverse of TexCoord, to match the
			// flipped render-target textures.
			vertexData[0].OfsTexCoord.Y = (ofsCenter.Y + Height * 0.5f) / ofsSize.Y;
			vertexData[1].OfsTexCoord.X = (ofsCenter.X - Width * 0.5f) / ofsSize.X;
			vertexData[1].OfsTexCoord.Y = (ofsCenter.Y - Height * 0.5f) / ofsSize.Y;
			vertexData[2].OfsTexCoord.X = (ofsCenter.X + Width * 0.5f) / ofsSize.X;
			vertexData[2].OfsTexCoord.Y = (ofsCenter.Y + Height * 0.5f) / ofsSize.Y;
			vertexData[3].OfsTexCoord.X = (ofsCenter.X + Width * 0.5f) / ofsSize.X;
			vertexData[3].OfsTexCoord.Y = (ofsCenter.Y - Height * 0.5f) / ofsSize.Y;
			// Vertices and indices are uploaded on every call because the coordinates change with
			// the view.
			vertexBuffer.SetVertices(vertexData, 0, 0, 4);
			vertexBuffer.SetIndices(indices);
		}

		public void RenderDraw(Matrix4 view_matrix)
		{
			// The caller's view matrix is applied before screenMatrix's pixel-to-clip mapping.
			Matrix4 matrix = screenMatrix * view_matrix;
			shaderProgram.SetUniformValue(0, ref matrix);
			graphics.SetShaderProgram(shaderProgram);
			graphics.SetVertexBuffer(0, vertexBuffer);
			graphics.SetTexture(0, texture);
			graphics.DrawArrays(DrawMode.TriangleStrip, 0, 4);
		}

		public void Render(Matrix4 view_matrix)
		{
			// Uses the view's negated translation as a scroll offset for the texture coordinates,
			// then draws with identity, so the quad stays fixed to the screen while only the
			// sampled area moves.
			RenderFirst(-1f * new Vector2(view_matrix.M41, view_matrix.M42));
			RenderDraw(Matrix4.Identity);
		}
	}
}
