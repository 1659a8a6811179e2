/*
 * Draws a full-screen sprite through the Transition shader, feeding it a mask texture and a rate
 * that rises from 0 to 1 as a countdown runs out. Set starts the countdown, Update subtracts frame
 * time and raises a clear request once it passes zero, and Draw renders and then clears, so the
 * final frame still draws. Initialize must run first or Draw renders nothing.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace life_born {
	 public class Transition : System.IDisposable {
		// 描画コンテキスト.
		private GraphicsContext graphics;
		// スプライト.
		private SimpleSprite m_screen;
		// マスク用テクスチャ.
		private Texture2D m_mask_texture;
		// アクティブ状態か.
		bool m_active;
		// クリアリクエスト.
		bool m_clearRequest;
		// 残り時間.
		float m_count;
		// 最初の時間.
		float m_start_count;

		public bool IsActive { get { return m_active; } }

		public Transition(GraphicsContext in_graphics) {
			graphics = in_graphics;
			m_screen = null;
			Clear();
		}
		public void Initialize(Texture2D texture, Texture2D mask_texture) {
			ShaderProgram shader = ShaderManager.GetShader("Transition");
			shader.SetUniformBinding(0, "u_WorldMatrix");
			shader.SetUniformBinding(1, "MaskRate");
			m_screen = new SimpleSprite(graphics, texture, null, shader);
			m_screen.SetTextureVFlip();

			m_mask_texture = mask_texture;

			Clear ();
		}

		/// <summary>
		/// Only the sprite is released; the shader and mask stay owned by their managers.
		/// </summary>
		public void Dispose() {
			if (m_screen != null) {
				m_screen.Dispose();
				m_screen = null;
			}
		}

		public bool Update(float delta) {
			if (m_active) {
				m_count -= delta;
				if( m_count < 0.0f ) {
					m_clearRequest = true;
				}
			}
			return m_active;
		}

		public void Draw() {
			if (m_active) {
				// スプライトの描画.
				if (m_screen != null) {
					// The mask goes to texture unit 1, beside the sprite's own texture.
					graphics.SetTexture(1, m_mask_texture);
					// Rate is one minus remaining over starting time, clamped; after Set(0.6) and
					// 0.15 s of updates, 1 - 0.45/0.6 gives 0.25.
					m_screen.shaderProgram.SetUniformValue(1, FMath.Clamp(1.0f - m_count / m_start_count, 0.0f, 1.0f));
					m_screen.Render();
				}
			}
			if (m_clearRequest) {
				this.Clear();//トランスを切った時点では無くなるように。
			}
		}

		public void Set(float in_count) {
			m_active = true;
			m_count = in_count;
			m_start_count = in_count;
		}

		public void Clear() {
			m_active = false;
			m_clearRequest = false;
			m_count = -1.0f;
			m_start_count = -1.0f;
		}

	}
}
