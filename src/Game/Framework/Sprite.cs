/*
 * A sprite for the SpriteBatch: position, size, pivot (Center, a fraction of Size), draw order
 * (ZIndex, higher on top), colour and the UV rectangle of an atlas entry in its material's
 * texture. A material without a texture draws flat colour through the "pixel" texture.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework
{
	public class SpriteMaterial
	{
		public Texture2D Texture;

		public SpriteMaterial(Texture2D texture)
		{
			Texture = texture;
		}
	}

	public class Sprite
	{
		public Vector2		Position;
		public Vector2		Size;
		public Vector2		Center;
		public int			ZIndex;
		public Rgba			Color		= new Rgba(255, 255, 255, 255);
		public Vector2		UVOffset;
		public Vector2		UVSize		= Vector2.One;
		public SpriteMaterial	Material;

		/// <summary>
		/// Without an atlas entry the whole texture is used and Size is its size (1x1 without one).
		/// </summary>
		public Sprite(UnifiedTextureInfo textureInfo, SpriteMaterial material, int zIndex = 0)
		{
			Material = material;
			ZIndex = zIndex;
			if (textureInfo != null) {
				SetTextureInfo(textureInfo);
			} else if (material != null && material.Texture != null) {
				Size = new Vector2(material.Texture.Width, material.Texture.Height);
			} else {
				Size = Vector2.One;
			}
		}

		public Sprite(SpriteMaterial material, int zIndex) : this(null, material, zIndex)
		{
		}

		public void SetColor(Rgba color)
		{
			Color = color;
		}

		public void SetTextureInfo(UnifiedTextureInfo textureInfo)
		{
			UVOffset = new Vector2(textureInfo.u0, textureInfo.v0);
			UVSize = new Vector2(textureInfo.uvw, textureInfo.uvh);
			Size = new Vector2(textureInfo.w, textureInfo.h);
		}
	}

	/// <summary>
	/// Vertex of the "Sprite" shader (position, texture coordinate, colour), shared by SpriteBatch,
	/// SimpleSprite and LineBuffer.
	/// </summary>
	internal struct SpriteVertex
	{
		public Vector3	Position;
		public Vector2	TexCoord;
		public Rgba		Color;

		public static VertexFormat[] Formats = new VertexFormat[] {
			VertexFormat.Float3, VertexFormat.Float2, VertexFormat.UByte4N
		};

		public SpriteVertex(float x, float y, float z, float u, float v, Rgba color)
		{
			Position = new Vector3(x, y, z);
			TexCoord = new Vector2(u, v);
			Color = color;
		}

		/// <summary>
		/// Pixels of the target to clip space, y down: (0, 0) is the top-left corner.
		/// </summary>
		public static Matrix4 ScreenMatrix(FrameBuffer frameBuffer)
		{
			return new Matrix4(
				2.0f / frameBuffer.Width, 0.0f, 0.0f, 0.0f,
				0.0f, -2.0f / frameBuffer.Height, 0.0f, 0.0f,
				0.0f, 0.0f, 1.0f, 0.0f,
				-1.0f, 1.0f, 0.0f, 1.0f
			);
		}

		public static ShaderProgram Shader()
		{
			ShaderProgram shader = ShaderManager.GetShader("Sprite");
			shader.SetUniformBinding(0, "u_WorldMatrix");
			return shader;
		}
	}
}
