/*
 * Detects taps per touch index. SingleTapBase follows one index from Down to Up, and SingleTap
 * runs three of them, for indices 0 to 2, and combines their one-frame results. A tap counts when
 * the finger lifts within TouchCtrl.tapPastTime and within the minTapLength radius of where it
 * went down. The reported value is the touch count at press time.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace TouchExtend {
	internal class SingleTapBase {
		private int step;
		private PastTime pastTime;
		private int result;
		private int touchIndex;
		private int touchCount;
		private Vector2 touchPos;

		public SingleTapBase( int set_index ){
			this.touchIndex = set_index;
			this.doInit();
			this.pastTime = new PastTime ();
		}

		public void doInit(){
			this.result = 0;
			this.step = 0;
			this.touchCount = 0;
			this.touchPos = Vector2.Zero;
		}

		public void doUpdate( ITouch in_touchObj, float reso_scale ){
			this.result = 0;
			switch( this.step ){
			case 0:
				// For example, a second finger landing while the first is held is tracked with
				// index 1 and a touch count of 2, so its tap reports 2.
				if( ( in_touchObj.getTouchCount() > this.touchIndex ) && ( in_touchObj.getPhaseByIndex( this.touchIndex ) == TouchStatus.Down ) ){
					this.step = 1;
					this.pastTime.start();
					this.touchCount = in_touchObj.getTouchCount();
					this.touchPos = in_touchObj.getPositionByIndex( this.touchIndex );
				}
				break;
			case 1:
				if( this.pastTime.isPast( TouchCtrl.tapPastTime ) ){
					this.step = 0;
				}else if( ( in_touchObj.getTouchCount() > this.touchIndex ) ){
					Vector2 deltaPos = this.touchPos - in_touchObj.getPositionByIndex( this.touchIndex );
					deltaPos /= reso_scale;
					if( deltaPos.LengthSquared() > TouchCtrl.minTapLength ){
						this.step = 0;
					}else{
						if( in_touchObj.getPhaseByIndex( this.touchIndex ) == TouchStatus.Up ){
							this.result = this.touchCount;
							this.step = 0;
						}
					}
				}
				break;
			}
		}

		public int getResult(){
			return this.result;
		}

		public Vector2 getPosition(){
			return this.touchPos;
		}
	}
	internal class SingleTap {
		private static readonly int singleTapNum = 3;
		private static SingleTap singleton = new SingleTap ();
		private SingleTapBase[] singleTap;

		public static SingleTap getInstance(){
			return SingleTap.singleton;
		}

		private SingleTap(){
			this.singleTap = new SingleTapBase[singleTapNum];
			for( int ii=0; ii<this.singleTap.Length; ii++ ){
				this.singleTap[ii] = new SingleTapBase( ii );
			}
			this.doInit ();
		}

		public void doInit(){
			foreach( SingleTapBase it in this.singleTap ){
				it.doInit();
			}
		}

		public void doUpdate( ITouch in_touchObj, float reso_scale ){
			foreach( SingleTapBase it in this.singleTap ){
				it.doUpdate( in_touchObj, reso_scale );
			}
		}

		public int getResult(){
			int result = 0;
			foreach( SingleTapBase it in this.singleTap ){
				// The largest count among this frame's taps wins; 0 means no tap.
				if( result < it.getResult() ){
					result = it.getResult();
				}
			}
			return result;
		}

		public Vector2 getPosition(){
			// Returns the press position of the lowest index that tapped this frame, which is not
			// necessarily the one with the largest count.
			foreach( SingleTapBase it in this.singleTap ){
				if( it.getResult() > 0 ){
					return it.getPosition();
				}
			}
			return Vector2.Zero;
		}
	}
}
