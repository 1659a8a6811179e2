/*
 * Simulates a chain of particles linked by fixed distances. Each update moves particles by
 * velocity and gravity and snaps flagged particles to the anchor plus their starting offset. It
 * then runs five passes that pull each neighbouring pair back to its rest length, and finally sets
 * velocity from the distance moved, so the corrections themselves carry over as motion. Rest
 * lengths and offsets are fixed once, when the chain is built.
 */
using Sce.PlayStation.Core;
using Game.Framework;
using System.Diagnostics;

namespace life_born {
	public class ParticleLink {
		private const int NumIterations = 5;
	
		// 粒子クラス
		public class ParticleData {
		  	public int no; // 自分のインデックス
		  	public int back_no; // ひとつ前の粒子のインデックス
		  	public int next_no; // 次の粒子のインデックス
		 	public Vector2 pos; // 粒子の座標(行列計算しやすいように、変数をわかれさしてある)
		  	public Vector2 offset; // 先頭の粒子からの相対座標
		  	public Vector2 oldPos; // 粒子の旧座標
		  	public Vector2 vel; // 粒子の速度
		  	public float back_distance; // ひとつ前の粒子との距離
		  	public float next_distance; // 次の粒子との距離
		  	public float radius;     //　メッシュ　スプライト用
		  	public bool const_flag;  //　強制座標フラグ
		}

		public ParticleData[] particle;
	  
		/// <summary>
		/// Used as the chain length only by the (rpos, radius) constructor; the data constructor
		/// replaces it with the data's particle count.
		/// </summary>
		public int ParticleNum = 11;
		
		
		//重力方向
		public Vector2 GravityVec=new Vector2(0f,9.8f);
		
		//ベースポジション
		public Vector2 BasePosition {
			get {return particle[0].pos;}
		}
		
		public ParticleLink(ObstacleWeedData d) {
		 	ParticleNum=d.Particles.Count;
		 	particle = new ParticleData[ParticleNum];
		  	for(int i=0; i<particle.Length; i++) {particle[i]=new ParticleData();}	
		  	GravityVec=new Vector2(d.GravityX,d.GravityY);
		  	myinit(d, Vector2.Zero, 0.0f);
		}
		
		/// <summary>
		/// No particle is flagged fixed here, so nothing is pinned during update.
		/// </summary>
		public ParticleLink(Vector2 rpos,float radius) {
		  	particle = new ParticleData[ParticleNum];
		  	for(int i=0; i<particle.Length; i++) {particle[i]=new ParticleData();}	
		  	myinit(null,rpos, radius);
		}
	
	  	public void Update(float delta, Vector2 const_position, Matrix4 mat) {
	    	update(delta, NumIterations, const_position, mat);
	 	}
	
	//デバグ用描画
	[Conditional("DEBUG")]
	public void DebugDraw(LineBuffer lb) {
		    for(int i=0; i<ParticleNum; i++) {
		      int nni = particle[i].next_no;
		     	if(nni>=0) lb.Add(new LineB(particle[i].pos, particle[nni].pos));
		    }
	}
	

	
	  private void compute(ObstacleWeedData ow, Vector2 rpos,float radius) {
	    	Vector2 vec;
	    	int nni,pni;
	    	for(int i=0; i<ParticleNum; i++) {
	      	particle[i].no = i;

		      	// 粒子に前後関係を付ける(最初と最後以外)
		      	if(i == 0)                 particle[i].back_no = -1;
		      	else                             particle[i].back_no = i - 1;
		      	
		      	if(i == ParticleNum - 1)     particle[i].next_no = -1;
		      	else                             particle[i].next_no = i + 1;
		      
		      	//指定データによる位置設定
		      	if(ow!=null) {
		      		particle[i].pos.X = ow.Particles[i].PositionX;
		      		particle[i].pos.Y = ow.Particles[i].PositionY;
		      		particle[i].radius = ow.Particles[i].Radius;
		      		particle[i].const_flag = ow.Particles[i].ConstFlag;
		      	}
		      	else {
		      		// デフォルト値による設定
		      	 	particle[i].pos.X = i * 40.0f + rpos.X;
		      	 	particle[i].pos.Y = 5.0f  + rpos.Y;
		      	 	// Radius tapers linearly: with 11 particles and radius 22, particle 0 gets 22
		      	 	// and particle 10 gets 2.
		      	 	particle[i].radius = radius  * (1.0f / ParticleNum) * (ParticleNum - i) ;
		      	}
		      	
		    	// Relies on particle 0 being set first in this loop. The offset is never updated,
		    	// so pinned particles keep their initial layout around the anchor.
		    	particle[i].offset = particle[i].pos - particle[0].pos;
		      	
		      	particle[i].oldPos = particle[i].pos;
		      	
		      	particle[i].vel = Vector2.Zero;
		    }
	
			for(int i=0; i<ParticleNum; i++) {
			    pni = particle[i].back_no;
			    if(pni<0) particle[i].back_distance = 0.0f;
			    else {
			      	vec = particle[pni].pos - particle[i].pos;
			      	particle[i].back_distance = vec.Length();
			    }
			
			    nni = particle[i].next_no;
			    if(nni<0) particle[i].next_distance = 0.0f;
			    else {
			      	vec = particle[nni].pos - particle[i].pos;
			      	particle[i].next_distance = vec.Length();
			    }
		  }
	  }
	
	  private void constantPosition(Vector2 const_pos) {
	    	for(int i=0; i<ParticleNum; i++) {
		      if(particle[i].const_flag) {
		        // The offset is not rotated by the update matrix; only the anchor moves.
		        particle[i].pos = const_pos + particle[i].offset;
		      }
	    	}
	  }
	
	  private void calculateConstraint(int startNo, int direction,Vector2 const_pos) {
	    	float dist, diff;
	    	int cni=startNo;
	    	int nni = particle[cni].next_no;
	 
		    // Pairs are corrected in order from head to tail, so a later pair can stretch an
		    // earlier one again; repeated passes settle this.
		    while(nni>=0) {
		      Vector2 vec = particle[nni].pos - particle[cni].pos;
		      dist = vec.Length();
		      diff = particle[cni].next_distance - dist;
		
		      // Each end moves half the error along the link. Example: rest 40 and distance 50
		      // give diff -10 and factor -0.1, so each end moves 5 toward the other and the
		      // distance becomes 40.
		      vec *= (0.5f * diff / dist);
		
		      particle[cni].pos -= vec;
		      particle[nni].pos += vec;

			  cni = nni;
			  nni = particle[cni].next_no; 
		    }
		    
		    // Re-pinning after every pass lets fixed particles win over the constraint.
		    constantPosition(const_pos);
	  	}
	
	  	private void update(float dt, int repeat, Vector2 const_pos, Matrix4 mat) {
	  		// TransformVector applies the matrix without translation, so a parent's rotation turns
	  		// the gravity direction.
	  		Vector2 gv= mat.TransformVector(GravityVec)*dt;
	      	for(int i=0; i<ParticleNum; i++) {
	        	particle[i].pos += particle[i].vel * dt;
	        	particle[i].pos += gv;
		    }
	
		    constantPosition(const_pos);
		
		      for(int j=0; j<repeat; j++) {
		        calculateConstraint(0, 1, const_pos);
		      }
	
		    for(int i=0; i<ParticleNum; i++) {
		    // oldPos is the position after the previous update, so velocity includes gravity and
		    // constraint moves.
		    particle[i].vel = (particle[i].pos - particle[i].oldPos) / dt;
		    particle[i].oldPos = particle[i].pos;
		    }
	  	
	  	}
	  
	  	private void motion(int x, int y) {
	  	}
	
	  	private void mouse(int button, int state, int x, int y) {

	  	}
	
	  	private void release() {
	  		
	  	}
	
	  	private void myinit(ObstacleWeedData d, Vector2 rpos,float radius) {
	    	release();
	    	compute(d,rpos,radius);
	  	}
	}
}
