/*
 * Moves the central character. Each update either follows a demo path or moves by tilt input,
 * clamped to a band of the screen. In demo mode the position is interpolated along the path by
 * accumulated progress, and input and clamping are skipped. Otherwise tilt scaled by speedRate and
 * delta moves it, Y is kept within a fixed margin of the screen height, and X is kept inside the
 * camera's visible area. DrawDirect writes the sprite straight into a SpriteBuffer slot for that
 * buffer's direct mode.
 */
namespace life_born
{
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Input;
	using Sce.PlayStation.Core.Graphics;
	using Sce.PlayStation.HighLevel.GameEngine2D;
	using Sce.PlayStation.HighLevel.GameEngine2D.Base;
	using System.Diagnostics;
	using Game.Framework;

	/// <summary>
	/// 中央キャラ
	/// </summary>
	public class CenterChara : Chara
	{
		Path m_demoPath;		// デモ用パス
		float m_path_t;			// デモ用パスの進行度

		LineB[] area_line = new LineB[4];		// エリアを示す線分

		public Vector2 speedRate = new Vector2(60.0f, 60.0f);	// 入力から実際の移動量へ反映するときの倍率
		
		public CenterChara(SpriteB in_spr, Vector3 pos)
		:base(in_spr, pos, in_spr.Width/2.0f, false)
		{
			for(int i=0; i<area_line.Length; i++) {
				area_line[i].SetColor(new Rgba(255, 0, 0, 255));
			}
		}
		
		/// <summary>
		/// デモ動作開始（１回のみ）
		/// </summary>
		/// <param name="demo_path"></param>
		public void SetDemoPath(Path demo_path)
		{
			m_demoPath = demo_path;
			m_path_t = 0.0f;
		}

#region キャラ処理
		/// <summary>
		/// キャラ更新
		/// </summary>
		public override void UpdateChara(float delta, Camera2D camera)
		{
			// デモ中はパスに沿って移動
			if(m_demoPath != null) {
				// Progress grows by the distance covered divided by the path length. At speed 120,
				// delta 1/60 and length 400, it grows by 0.005 per frame.
				m_path_t += delta*DebugInfo.DebDemoCharaSpeed/m_demoPath.TotalLength;
				// Clamping holds the character at the path's end once progress passes 1.
				var t = FMath.Clamp(m_path_t, 0.0f, 1.0f);
				var i = ObstacleBase.SearchSection(m_demoPath.Nodes, t);
				var t0 = m_demoPath.Nodes[i+0].Ratio;
				var t1 = m_demoPath.Nodes[i+1].Ratio;
				// Interpolates within section i, using that section's bounding node ratios t0 and
				// t1.
				Position.Xy = StagePath.InterpT(m_demoPath.controlPoints, i, t, t0, t1);
				return;
			}

			// With tilt 0.5, rate 60 and delta 1/60, the character moves 0.5 units in that frame.
			Position.X += InputManager.Instance.tiltX * speedRate.X * delta;
			Position.Y += InputManager.Instance.tiltY * speedRate.Y * delta;
			
			var y0 = DebugInfo.DebCenterCharaOfsY;
			// The vertical band is symmetric, keeping the same offset from the top and the bottom
			// of the screen.
			var y1 = Prj.Defs.SCREEN_HEIGHT-DebugInfo.DebCenterCharaOfsY;
			
			// 上下移動範囲
			if(Position.Y<y0) {
				Position.Y = y0;
			} else if(Position.Y>y1) {
				Position.Y = y1;
			}
			
			// Both horizontal bounds come from the camera's visible area, so the allowed range
			// scrolls along with the camera.
			var x0 = camera.VisibleArea.X + DebugInfo.DebCenterCharaMinX;
			var x1 = camera.VisibleArea.X+camera.VisibleArea.Width-DebugInfo.DebCenterCharaOfsX;
			
			// 移動位置制限
			if(Position.X<x0) {
				Position.X = x0;
			} else if(Position.X>x1) {
				Position.X = x1;
			}
		}
		
		/// <summary>
		/// 直接描画
		/// </summary>
		public void DrawDirect(SpriteBuffer sb, int index)
		{
			if(sprite != null) {
				// Syncs the sprite to the character's position before copying. index must be below
				// the buffer's capacity.
				sprite.Position = Position;
				sb.Copy2Buffer(this.sprite, index);
			}
		}
#endregion
		
		/// <summary>
		/// デバッグ用表示
		/// </summary>
		[Conditional("DEBUG")]
		public void DebugDraw(LineBuffer lb)
		{
			foreach(var p in area_line) {
				lb.Add(p);
			}
		}

		public override void OnCollision(Collidable other)
		{
		}
	}
}
