/*
 * What a collidable is, so that OnCollision can tell what it touched.
 */
namespace life_born
{
	public enum CollisionType
	{
		CHARA,
		OBSTACLE,
		ITEM,
		GOAL,
		CAMERA_MOVER,
	}
}
