/*
 * Ties a collidable stage object to an animation player built from the spec looked up by its
 * object type. Frames advance only if the player reported itself available at construction.
 * Subclasses override the frame and type hooks to refresh their sprites.
 */
namespace life_born
{
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;  
	using Game.Framework;

	public class Entity : Collidable
	{
		public bool m_anim_enabled;

		public StageObjType m_objectType { get; private set; }
		public ObjectSpecData m_spec { get; private set; }
		public AnimPlay m_anim { get; private set; }

		public Entity(Vector3 pos, CollisionType colli_type, StageObjType obj_type)
			: base(pos, colli_type)
		{
			m_objectType   = obj_type;
			m_spec         = GameConfigData.Conf.SpecDict[obj_type];
			m_anim         = new AnimPlay(m_spec, PlayManager.dicTextureObstacle);
			m_anim_enabled = m_anim.Available();
		}

		public virtual void Reset()
		{
			m_anim.Reset();
		}

		public virtual bool NextFrame(float delta)
		{
			return (m_anim_enabled && m_anim.NextFrame(delta));
		}
		
		public virtual bool SetAnimType(AnimType set_type)
		{
			// Reports whether the type really changed, so overrides refresh textures only on a
			// real switch.
			bool ret = (m_anim.CurrentType != set_type);
			m_anim.CurrentType = set_type;

			return ret;
		}

		public Game.Framework.UnifiedTextureInfo GetTextureInfo()
		{
			return m_anim.GetTextureInfo();
		}

	}
}
