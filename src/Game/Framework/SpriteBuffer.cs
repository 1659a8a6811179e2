/*
 * Collects sprites for one frame and draws them all with a single instanced call. Each sprite
 * becomes one 48-byte entry in vertexData, and every entry is drawn over a shared four-corner unit
 * quad. The normal order each frame is Clear, then Add, then Render; Render runs RenderFirst
 * (sort, copy, upload) and then RenderDraw (draw). In direct mode the caller fills vertexData
 * itself through Copy2Buffer and then calls SetDirectRender, which makes RenderFirst skip sorting
 * and copying. The shader program is static, so every instance shares it; the first constructor
 * call creates it.
 */
namespace Game.Framework
{
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;
	using System;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	
	/// <summary>
	/// スプライトを描画する入れ物
	/// </summary>
	public class SpriteBuffer
    	: AbsSpriteBuffer
	{
		/// <summary>
		/// Defines the sort the mode for the sprite rendering.
		/// </summary>
		public enum SortMode
		{
			BackToFront = 0,	// 奥から描画
			FrontToBack = 1,	// 手前から描画
			NoSort = 2,			// 出力する順に描画
		}

		/// <summary>
		/// Holds the sprites queued since the last Clear. cnt follows its size, except in direct
		/// mode, where SetDirectRender sets cnt on its own.
		/// </summary>
		private List<SpriteB> spriteList = new List<SpriteB>();
    	public SortMode sortMode = SortMode.NoSort;
    	
		// 最大描画数
		private int m_maxNumOfSprite;
		
		private GraphicsContext		m_graphics;
		private int 				cnt;
		private Matrix4 screenMatrix;
		internal Vertex[] vertexData;
		private VertexBuffer vertexBuffer0;
		private VertexBuffer vertexBuffer1;
		private bool directFlag;
		private static ShaderProgram shaderProgram = null;
		
     	/// <summary>
     	/// These formats add up to 12+16+16+4 = 48 bytes, which matches Vertex's explicit Size=48
     	/// and its field offsets. Float3 covers Position and Direction, the first Float4 covers
     	/// Size and Center, the second Float4 covers UVOffset and UVSize, and UByte4N covers Color.
     	/// </summary>
     	internal static VertexFormat[] vertexFormats = new VertexFormat[] {
			VertexFormat.Float3, VertexFormat.Float4, VertexFormat.Float4, VertexFormat.UByte4N
		};
    	
		//---------------------------------------------------
        /// <summary>
        /// 初期化関数
        /// </summary>
        ///
        /// @param graphics      初期化処理済みのGraphicsContext型引数
        /// @param frameBuffer   FrameBuffer型の引数
        ///
		/// @param maxNumOfSprite
		///    スプライトは最大いくつまでたくさん表示できるか
        public SpriteBuffer(GraphicsContext graphics, FrameBuffer frameBuffer, int maxNumOfSprite)
		{
			m_graphics = graphics;

			if(shaderProgram == null) {
				shaderProgram = CreateSpriteShader();
			}
			// Maps pixel coordinates to clip space as x' = 2x/W - 1 and y' = 1 - 2y/H, so y points
			// down. With a 960x544 frame buffer, pixel (480,272) maps to (0,0) and pixel (0,0)
			// maps to (-1,1).
			screenMatrix = new Matrix4(
			    2.0f/frameBuffer.Rectangle.Width,   0.0f, 0.0f, 0.0f,
				0.0f, -2.0f/frameBuffer.Rectangle.Height, 0.0f, 0.0f,
				0.0f,                   0.0f, 1.0f, 0.0f,
				-1.0f,                   1.0f, 0.0f, 1.0f
			);
			
			m_maxNumOfSprite = maxNumOfSprite;
			
			vertexData = new Vertex[m_maxNumOfSprite];
			// Holds one entry per sprite, read once per instance. Because it is sized by
			// maxNumOfSprite, cnt can never usefully exceed that value.
			vertexBuffer0 = new VertexBuffer(m_maxNumOfSprite, 0, 1, vertexFormats);

			// The four corners are in triangle-strip order, so they form two triangles that cover
			// the unit square. The shader scales each instance's quad by that instance's data.
			float[] plane = {
				0.0f, 0.0f,
				0.0f, 1.0f,
				1.0f, 0.0f,
				1.0f, 1.0f,
			};
			vertexBuffer1 = new VertexBuffer(4, VertexFormat.Float2);
			vertexBuffer1.SetVertices(0, plane);
			
			Clear();
		}
		
		/// <summary>
		/// 解放
		/// </summary>
        public void Dispose()
        {
			if(vertexBuffer1 != null) {
	            vertexBuffer1.Dispose();
				vertexBuffer1 = null;
			}
			
			if(vertexBuffer0 != null) {
	            vertexBuffer0.Dispose();
				vertexBuffer0 = null;
			}
        }
	
		/// <summary>
		/// 描画に必要なデータを消去します。
		/// </summary>
		public void Clear()
		{
			this.spriteList.Clear();
			this.directFlag = false;
			this.cnt = 0;
		}
		
		/// <summary>
		/// Gets the number of sprite.
		/// </summary>
		/// <returns>The number of sprite.</returns>
		public int GetNumOfSprite()
		{
			return cnt;
		}
		
		/// <summary>
		/// Copy the specified spriteB and to buffer.
		/// </summary>
		/// <param name='spriteB'>Sprite.</param>
		/// <param name='index'>Index.</param>
		public void Copy2Buffer(SpriteB spriteB, int index)
		{
			this.vertexData[index].Position	= spriteB.Position.Xy;
			this.vertexData[index].Direction	= spriteB.Rotation;
			this.vertexData[index].Size.X = spriteB.Width;
			this.vertexData[index].Size.Y = spriteB.Height;
			this.vertexData[index].Center = spriteB.Center;
			this.vertexData[index].UVOffset = spriteB.UVOffset;
			this.vertexData[index].UVSize = spriteB.UVSize;
			this.vertexData[index].Color = spriteB.Color;
		}
		
		/// <summary>
		/// スプライトを追加する
		/// </summary>
        public void Add(SpriteB spriteB)
        {
			// When the buffer is full, the sprite is dropped without any error.
			if(cnt>=m_maxNumOfSprite) {
				return;
			}
			this.spriteList.Add(spriteB);
			cnt++;
        }
		
		/// <summary>
		/// すっぷらいと追加する
		/// </summary>
		public void Add(List<SpriteB> spriteList)
		{
			// Adds the whole list or none of it. For example, with max 100, cnt 98 and a list of 3
			// sprites, nothing is added.
			if(cnt + spriteList.Count > m_maxNumOfSprite) {
				return;
			}
			
			this.spriteList.AddRange(spriteList);
			cnt += spriteList.Count;
		}

		/// <summary>
		/// スプライトを描画のソートを行います。
		/// </summary>
		public void Sort()
		{
			switch(sortMode) {
			case SortMode.BackToFront:
				// Sorts by descending Z. With Z values 1 and 5, c = 4 > 0 returns 1, so the Z=5
				// sprite comes first.
				spriteList.Sort((sprite01, sprite02) => {
		            float c = sprite02.Position.Z - sprite01.Position.Z;
		       	 	if(c > 0){
		            	return 1;
		        	} else if(c < 0){
		        	    return -1;
		        	}
		        	return 0;
				});
				break;
			case SortMode.FrontToBack:
				// Sorts by ascending Z, the reverse of the case above. NoSort leaves the sprites
				// in the order they were added.
				spriteList.Sort((sprite01, sprite02) => {
		            float c = sprite02.Position.Z - sprite01.Position.Z;
		       	 	if(c > 0){
		            	return -1;
		        	} else if(c < 0){
		        	    return 1;
		        	}
		        	return 0;
				});
				break;
			}
		}

		/// <summary>
		/// スプライトの数が最大描画数を超えた場合にはtrueを返します。
		/// </summary>
		/// <returns><c>true</c> if this instance is full; otherwise, <c>false</c>.</returns>
		public bool IsFull()
		{
			if(cnt>=m_maxNumOfSprite) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 直接描画設定
		/// </summary>
		/// <param name="in_c">スプライト描画数</param>
		public void SetDirectRender(int in_c) {
			// A count above the capacity is ignored, and the buffer stays out of direct mode.
			// Clear turns direct mode off again.
			if(in_c>m_maxNumOfSprite) {
				return;
			}
			cnt = in_c;
			directFlag = true;
			return;
		}
		
		/// <summary>
		/// CPUを使った描画を予め行っておく
		/// </summary>
		public void RenderCPU()
		{
			// Slot i takes the i-th sprite after Sort, so the sort order becomes the draw order.
			for(int i=0; i<spriteList.Count; i++) {
				Copy2Buffer(this.spriteList[i], i);
			}
		}
		
		/// <summary>
		/// 描画時の前処理
		/// </summary>
        public void RenderFirst()
        {
			if (!directFlag){
				this.Sort();
				this.RenderCPU();
			}
			
			// Uploads only the first cnt entries, whether they came from RenderCPU or from direct
			// Copy2Buffer writes.
			this.vertexBuffer0.SetVertices(this.vertexData, 0, 0, cnt);
        }
		
		/// <summary>
		/// 描画
		/// </summary>
        public void RenderDraw(Matrix4 view_matrix)
		{
			m_graphics.SetShaderProgram(shaderProgram);
			
			m_graphics.SetVertexBuffer(0, vertexBuffer0);
			m_graphics.SetVertexBuffer(1, vertexBuffer1);
			
			// Applies the view matrix first, then the pixel-to-clip-space mapping. The result goes
			// to uniform 0, which CreateSpriteShader binds to WorldViewProj.
			var mat = screenMatrix * view_matrix;
			shaderProgram.SetUniformValue(0, ref mat);
			
			// Draws the 4 strip vertices once for each of the cnt instances.
			m_graphics.DrawArraysInstanced(DrawMode.TriangleStrip, 0, 4, 0, cnt);
		}
		
		//---------------------------------------------------
        /// <summary>
        /// 描画
        /// </summary>
        public void Render(Matrix4 view_matrix)
        {
			this.RenderFirst();
			this.RenderDraw(view_matrix);
        }
		
		private static ShaderProgram CreateSpriteShader()
		{
			ShaderProgram result = ShaderManager.GetShader("SpriteIR");
			result.SetUniformBinding(0, "WorldViewProj");
			return result;
		}

    	[StructLayout(LayoutKind.Explicit, Size = 48)]
    	internal struct Vertex
    	{
    	    [FieldOffset(0)]
    		public Vector2 Position;

    	    [FieldOffset(8)]
			public float Direction;

    	    [FieldOffset(12)]
    	    public Vector2 Size;

    	    [FieldOffset(20)]
    	    public Vector2 Center;

			[FieldOffset(28)]
			public Vector2 UVOffset;

			[FieldOffset(36)]
			public Vector2 UVSize;
			
			[FieldOffset(44)]
			public Rgba Color;
    	}
    }
}
