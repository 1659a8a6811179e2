namespace life_born
{
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;
	
	/// <summary>
	/// カメラクラス
	/// </summary>
	public class Camera2D
	{
		/// <summary>
		/// Initializes a new instance of the Camera2D class.
		/// </summary>
		/// <param name='width'>
		/// Width of the camera's viewing area.
		/// </param>
		/// <param name='height'>
		/// Height of the camera's viewing area.
		/// </param>
		public Camera2D(int width, int height)
		{
			m_addAmount = 0.0f;
			m_interpolation = 1.0f;

			this.m_width = width;
			this.m_height = height;
			
			m_visibleArea = new Rectangle(0.0f, 0.0f, width, height);
			m_position = ScreenPosition;
		}

		/// <summary>
		/// Initializes a new instance of the Camera2D class.
		/// </summary>
		/// <param name='x'>
		/// Request X position of the viewing area.
		/// </param>
		/// <param name='y'>
		/// Request Y position of the viewing area.
		/// </param>
		/// <param name='width'>
		/// Width of the camera's viewing area.
		/// </param>
		/// <param name='height'>
		/// Height of the camera's viewing area.
		/// </param>
		public Camera2D(int x, int y, int width, int height)
		{
			m_addAmount = 0.0f;
			m_interpolation = 1.0f;
			
			m_width = width;
			m_height = height;
						
			m_visibleArea = new Rectangle(x-width/2, y-height/2, width, height);
			m_position.X = x;
			m_position.Y = y;
		}
		
		/// <summary>
		/// Camera's position.
		/// </summary>
		public Vector2 Position
		{
			get { return m_position; }
			set
			{
				m_position = value;
				
				m_visibleArea.X = (int)(m_position.X + m_offset.X - m_visibleArea.Width / 2.0f);
				m_visibleArea.Y = (int)(m_position.Y + m_offset.Y - m_visibleArea.Height / 2.0f);
			}
		}

		/// <summary>
		/// Offset from camera's position.
		/// </summary>
		public Vector2 Offset
		{
			get { return m_offset; }
			set
			{
				m_offset = value;
				
				m_visibleArea.X = (int)(m_position.X + m_offset.X - m_visibleArea.Width / 2.0f);
				m_visibleArea.Y = (int)(m_position.Y + m_offset.Y - m_visibleArea.Height / 2.0f);
			}
		}

		/// <summary>
		/// The area visible by the camera.
		/// </summary>
		public Rectangle VisibleArea
		{
			get { return m_visibleArea; }
		}

		/// <summary>
		/// Camera's viewing width.
		/// </summary>
		public int ViewingWidth
		{
			get { return (int)m_visibleArea.Width; }
			set { m_visibleArea.Width = value; }
		}

		/// <summary>
		/// Camera's viewing height.
		/// </summary>
		public int ViewingHeight
		{
			get { return (int)m_visibleArea.Height; }
			set { m_visibleArea.Height = value; }
		}

		/// <summary>
		/// Camera's viewing rotation.
		/// </summary>
		public float Rotation
		{
			get { return m_rotation; }
			set { m_rotation = value; }
		}
		
		/// <summary>
		/// Camera's zoom.
		/// </summary>
		public Vector2 Zoom
		{
			get { return m_zoom; }
			set { m_zoom = value; }
		}

		/// <summary>
		/// Returns the screen/viewing area's center origin point. Primarily used for transformations.
		/// </summary>
		public Vector2 ScreenPosition
		{
			get { return new Vector2(m_width / 2, m_height / 2); }
		}
		
		//---
		/// <summary>
		/// 	カメラの状態を初期化
		/// </summary>
		public void Reset() 
		{
			m_addAmount = 0.0f;
			m_interpolation = 1.0f;
			m_visibleArea = new Rectangle(0.0f, 0.0f, m_width, m_height);
			m_position = ScreenPosition;
			m_offset = Vector2.Zero;
			m_zoom = Vector2.One;
		}

		/// <summary>
		/// Camera will track to the specified X and Y coordinates.
		/// </summary>
		/// <param name = "x">X position to go to.</param>
		/// <param name = "y">Y position to go to.</param>
		public void Translate(float x, float y)
		{
			this.Position += new Vector2(x,y);
		}

		/// <summary>
		/// Camera will track to the specified location.
		/// </summary>
		/// <param name = "amount">Amount to go to.</param>
		public void Translate(Vector2 amount)
		{
			this.Position += amount;
		}

		/// <summary>
		/// Camera moves itself towards target within the specified duration
		/// </summary>
		/// <param name="target">Vector2 of target location.</param>
		/// <param name="duration">Amount of time for the camera to reach the location.</param>
		public void InterpolateTo(Vector2 target, float duration)
		{
			m_startPosition = m_position;
			m_targetPosition = target;

			m_addAmount = 1.0f / (duration * 60.0f);
			m_interpolation = 0.0f;
		}
		
		/// <summary>
		/// カメラ位置更新
		/// </summary>
		public void Update(float delta)
		{
			if (m_interpolation < 1.0f)
			{
				// Recommended that the input is clamped in between the range:
				// minimum = the current interpolation value
				// maximum = 1
				
				m_interpolation = FMath.Clamp(m_interpolation + m_addAmount, 0.0f, 1.0f);
				Position = Vector2.Lerp(m_startPosition, m_targetPosition, m_interpolation);
			}
		}
		
		/// <summary>
		/// 描画用位置
		/// </summary>
		public Matrix4 GetMatrix(FrameBuffer frameBuffer, Vector2 in_ofs = new Vector2())
		{
			var cam_xyz = new Vector3(Position+Offset+in_ofs.Xy, 0.0f);
			cam_xyz.X = FMath.Round(cam_xyz.X);
			cam_xyz.Y = FMath.Round(cam_xyz.Y);
			var scr_xyz = new Vector3(ScreenPosition, 0.0f);
			
			var zm = (float)(frameBuffer.Rectangle.Width)/m_width;
			var zm_y = (float)(frameBuffer.Rectangle.Height)/m_height;
			return 
				Matrix4.Scale(zm, zm_y, 1.0f) *
				Matrix4.Translation(-cam_xyz) *
				Matrix4.Scale(m_zoom.X, m_zoom.Y, 1.0f) *
				Matrix4.RotationZ(m_rotation) *
				Matrix4.Translation(scr_xyz);
		}
		
		/// <summary>
		/// クローンを作る
		/// </summary>
		public Camera2D Clone()
		{
			return ((Camera2D)this.MemberwiseClone());
		}
		
		int m_width;
		int m_height;
		
		protected Rectangle m_visibleArea;
		protected float m_rotation;
		protected float m_interpolation;
		protected float m_addAmount;

		protected Vector2 m_position = Vector2.Zero;
		protected Vector2 m_offset = Vector2.Zero;
		protected Vector2 m_zoom = Vector2.One;

		protected Vector2 m_startPosition;
		protected Vector2 m_targetPosition;
	}
}
