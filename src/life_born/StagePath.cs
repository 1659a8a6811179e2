/*
 * Builds and samples Catmull-Rom splines: the generator pads a point list with one extra control
 * point at each end, Interp maps a 0–1 parameter to a segment and a local u, and InterpU evaluates
 * that segment. DrawPath samples the curve into a line buffer.
 */
using System;
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born
{
	/// <summary>
	/// ステージ通路の定義
	/// </summary>
	public static class StagePath
	{
		// スプライン曲線の制御点座標
		public static Vector2[] PathControlPointGenerator(Vector2[] path) {

			Vector2[] pts;

			//開始と終了に両端のコントロールポイントを追加.
			int ptctrl = 2;
			pts = new Vector2[path.Length + ptctrl];
			Array.Copy(path, 0, pts, 1, path.Length);

			// 開始点を作成
			pts[0] = pts[1] + (pts[1] - pts[2]);

			// 終了点を作成
			pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);

			//最初と最後が同じならば、スプライン上に点無しで終わるので、点をずらす
			if (pts[1] == pts[pts.Length - 2])
			{
				Vector2[] tmpLoopSpline = new Vector2[pts.Length];
				Array.Copy(pts, tmpLoopSpline, pts.Length);
				tmpLoopSpline[0] = tmpLoopSpline[tmpLoopSpline.Length - 3];
				tmpLoopSpline[tmpLoopSpline.Length - 1] = tmpLoopSpline[2];
				pts = new Vector2[tmpLoopSpline.Length];
				Array.Copy(tmpLoopSpline, pts, tmpLoopSpline.Length);
			}

			return pts;
		}

		/// <summary>
		/// 制御点に基づくスプライン曲線上の座標を取得
		/// </summary>
		public static Vector2 InterpU(Vector2[] pts, int currPt, float u)
		{
			Vector2 a = pts[currPt + 0];
			Vector2 b = pts[currPt + 1];
			Vector2 c = pts[currPt + 2];
			Vector2 d = pts[currPt + 3];

			// This gives b at u = 0 and c at u = 1, so each segment runs from pts[currPt + 1] to
			// pts[currPt + 2].
			return 0.5f * (
				(-a + 3.0f * b - 3.0f * c + d) * (u * u * u) 
				+ (2.0f * a - 5.0f * b + 4.0f * c - d) * (u * u) 
				+ (-a + c) * u 
				+ 2.0f * b
				);
		}

		 /// <summary>
		/// 制御点に基づくスプライン曲線上の座標を取得.
		/// 始点から終点を含まない指定区間分の対応する割合から座標を算出。
		/// </summary>
		public static Vector2 InterpT(Vector2[] pts,int currPt,float t,float t0,float t1) {
			// If the range is empty or reversed, the segment's first control point is returned.
			if (t0 < t1)
			{
				float t_delta = t1 - t0;		// 経過区間全体の値
				float cur = (t - t0) / t_delta;	// 選択点までの経過から値を計算
				return InterpU(pts, currPt, cur);
			}
			else
			{
				return pts[currPt];
			}
		}

		public static Vector2 Interp(Vector2[] pts, float t) {
			int ptcnt = pts.Length - 3;			// 全座標分の制御点数
			// The clamp keeps t = 1 inside the last segment; for example, with 5 points (2
			// segments), t = 0.75 gives segment 1 with u = 0.5.
			int currPt = (int)FMath.Min(FMath.Floor(t * ptcnt), ptcnt - 1);
			float u = t * ptcnt - currPt;

			return InterpU(pts, currPt, u);
		}

		public static Vector2 InterpT(Vector2[] pts,float t,float t0,float t1) {
			if (t0 < t1)
			{
				float t_delta = t1 - t0;		// 経過区間全体の値
				float cur = (t - t0) / t_delta;	// 選択点までの経過から値を計算
				return Interp(pts, cur);
			}
			else
			{
				return pts[0];
			}
		}

		// パスを表示する関数
		public static void DrawPath(Path path, Rgba color, LineBuffer lb)
		{
			Vector2[] pts = path.controlPoints;

			// pts must already be padded in the way PathControlPointGenerator pads it.
			Vector2 prev = Interp(pts, 0);

			int samples = path.NodeCount * 8; // 区間内の表示回数は固定
			bool stripflag = false;

			for (int i = 1; i <= samples; i++)
			{
				float t = (float)i / samples;
				Vector2 curr = Interp(pts, t);

				if (stripflag)
				{
					lb.AddStrip(curr, color);
				}
				else
				{
					// Only the first segment is added as a full line; each later sample extends
					// that line as a strip.
					lb.Add(new LineB(prev, curr, color));
					stripflag = true;
				}
			}
		}
	}
}
