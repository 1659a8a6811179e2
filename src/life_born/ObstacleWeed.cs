/*
 * An obstacle made of a chain of particles from level data, simulated by ParticleLink, with one
 * capsule collider between each neighbouring pair. Each update scrolls the texture, moves the
 * chain, and refits the capsules and the horizontal bound. The chain is drawn as a ribbon through
 * TrailBuffer, and the capsules, not the obstacle itself, go into the quad tree.
 */
using Sce.PlayStation.Core;
using Game.Framework;

namespace life_born

{
public class ObstacleWeed : ObstacleBase {
	
	private ParticleLink m_pl;
	private float m_u0;	//テクスチャ座標　設定して固定
	private float m_u1=1.0f;	//テクスチャ座標　設定して固定
	private float m_v=0.4f;	//メッシュごとの描画サイズ（テクスチャ座標）
	private float m_vspeed=-1f;	//テクスチャのスクロールスピード
	private float m_vofs;	//テクスチャのオフセット
	
	public CollisionCapsule[] m_capsules;
	public OBJECT_FOR_TREE<CollisionBase>[] m_oftObj;
	
	public ObstacleWeedData m_weedData;

	
	public ObstacleWeed(UnifiedTextureInfo textureInfo,ObstacleWeedData d) : base(new Vector3(d.Particles[0].PositionX, d.Particles[0].PositionY, 0f), CollisionType.OBSTACLE, d) {
		if(textureInfo!=null){
			m_u0=textureInfo.u0;
			m_u1=textureInfo.u1;
		}
		m_pl = new ParticleLink(d);
				
		int cnt=m_pl.ParticleNum-1;
		m_capsules=new CollisionCapsule[cnt];
		m_oftObj=new OBJECT_FOR_TREE<CollisionBase>[cnt];
		for(int i=0;i<cnt;i++){
			// Capsule radius is the mean of its two end radii (10 and 6 give 8). Capsule i gets Id
			// i+1, the index of its far particle. At least two particles are needed.
			float r=(m_pl.particle[i].radius+m_pl.particle[i+1].radius)/2f;
			m_capsules[i]= new CollisionCapsule(m_pl.particle[i].pos,m_pl.particle[i+1].pos, r, true, this,i+1);
			m_oftObj[i]=new OBJECT_FOR_TREE<CollisionBase>(m_capsules[i]);
		}

		m_weedData=d;
		m_v=d.TexcoordsRate;
		m_vspeed=d.TexcoordsSpeed;
		Position.Xy=m_pl.BasePosition;
		updateCollisionPosition();
	}

	public override void Dispose() {
		base.Dispose();
		RemoveSpace();
	}

	private void updateCollisionPosition() {
		for(int i = 0; i < m_pl.ParticleNum - 1; ++i) {
			m_capsules[i].SetPos(m_pl.particle[i].pos, m_pl.particle[i+1].pos);
		}
		// Bound spans only x: the union of all capsule x-ranges.
		Bound = m_capsules[0].GetAABB1();
		for(int i=1;i<m_capsules.Length;i++){
			AABB1 t=m_capsules[i].GetAABB1();
			Bound.min=FMath.Min(Bound.min, t.min);
			Bound.max=FMath.Max(Bound.max, t.max);
		}
		
	}

	public override void Update(float delta) {
		bool mvflag=UpdatePathPosition(delta);
		Bound.max=UpdateBase(delta, null, mvflag, Bound.max);

	}
	
	public override float UpdateBase(float delta,ObstacleBase parent,bool mvflag,float bound_max) {
		// m_vofs grows by m_vspeed times delta and is used directly as the texture V offset.
		m_vofs+=m_vspeed*delta;
		
		if(parent!=null) {
			if(mvflag) Position=parent.m_matrix.TransformPoint(LocalPosition);
		}

		// Particles flagged as fixed follow this.Position.Xy; with a parent, gravity is turned by
		// the parent's matrix.
		m_pl.Update(delta, this.Position.Xy, (parent == null) ? Matrix4.Identity : parent.m_matrix);
		updateCollisionPosition();
		if(Bound.max>bound_max) bound_max=Bound.max;
		return base.UpdateBase(delta, parent, mvflag,bound_max);
	}

	public override void Draw(SpriteBuffer sb, TrailBuffer tb) {
		tb.Add(m_pl.particle, m_u0,m_u1,m_v,m_vofs);
	}
	
	public override void DebugDraw(LineBuffer lb) {
	}
	
	public bool TestColliding(Vector2 pos) {
		for(int i = 0; i < m_capsules.Length; ++i) {
			if(m_capsules[i].TestColliding(pos)) {
				return true;
			}
		}
		return false;
	}
	
	 	 public override void RegistSpace(QuadTree<CollisionBase> tree, Vector2 screen_offset) {
	 	 	if(IsDead) return;
		for (int i=0;i<m_capsules.Length;i++) {
		    // Every capsule leaves the tree first, so a disabled one stays out; enabled ones are
		    // inserted with their screen-space box, centre minus and plus half-extents.
		    m_oftObj[i].Remove();
		    CollisionCapsule c = m_capsules[i];
		    if(c.Enable) {
		    	c.CalcSSBound(screen_offset);
		    	tree.Regist(c.SSBound.c.X - c.SSBound.r.X, c.SSBound.c.Y - c.SSBound.r.Y, c.SSBound.c.X + c.SSBound.r.X, c.SSBound.c.Y + c.SSBound.r.Y, m_oftObj[i]);
		    }
		}
	 }
	 
	//ObstacleWeed毎に複数のhit対象をもち、ObstacleWeed自体がhit対象では無いために、空間から削除する
	public override void RemoveSpace() {
		for (int i=0;i<m_oftObj.Length;i++)m_oftObj[i].Remove();
	}

	//プレイヤーからの力を受け取る
	public void AddForce(int id,Vector2 f) {
		// id indexes particles directly, so a capsule's Id pushes its far-end particle; the added
		// velocity takes effect in the next ParticleLink update.
		m_pl.particle[id].vel+=f;
	}

	
}

}
