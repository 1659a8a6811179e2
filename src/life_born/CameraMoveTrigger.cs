/*
 * A one-shot trigger: the first time a character collides with it, it marks itself dead and asks
 * the camera to glide horizontally to the trigger's X, keeping the camera's current Y, with 0.75
 * as the interpolation argument.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Game.Framework;

namespace life_born
{
    /// <summary>
    /// カメラを動す
    /// </summary>
    public class CameraMoveTrigger : Collidable
    {
        private Camera2D m_camera;

        public CameraMoveTrigger(Camera2D camera,Vector2 pos, float radius) : 
            base(pos.Xy0, CollisionType.CAMERA_MOVER)
        {
            m_camera = camera;
        }  

        public override void OnCollision(Collidable other)
        {
            if (other.CollisionType == CollisionType.CHARA)
            {
                IsDead = true;
                m_camera.InterpolateTo(
                    new Vector2(Position.X, m_camera.Position.Y), 0.75f);
            }
        }
    }

}
