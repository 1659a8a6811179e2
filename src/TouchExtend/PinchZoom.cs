/*
 * Tracks a two-finger pinch. Step 0 waits for exactly two touches, and step 1 updates the vector
 * between them each frame. Any other count moves to step 2, which returns to step 0 on the next
 * update, so a new pinch starts a frame later.
 */
using Sce.PlayStation.Core;

namespace TouchExtend {
	internal class PinchZoom {
		private static PinchZoom singleton = new PinchZoom ();

		public static PinchZoom getInstance(){
			return PinchZoom.singleton;
		}

		private PinchZoom(){
			this.doInit ();
		}

		private int step;
		private float delta;
		private Vector2 initTouchVec;
		private Vector2 lastTouchVec;
		private Vector2 crntTouchVec;

		public void doInit(){
			this.step = 0;
			this.delta = 0;
			this.crntTouchVec = Vector2.Zero;
			this.lastTouchVec = Vector2.Zero;
		}

		public void doUpdate( ITouch in_touchObj ){
			switch( this.step ){
			case 0:
				if( in_touchObj.getTouchCount() == 2 ){
					this.step = 1;
					this.initTouchVec = in_touchObj.getPositionByIndex( 0 ) - in_touchObj.getPositionByIndex( 1 );
					this.crntTouchVec = this.initTouchVec;
					this.lastTouchVec = this.initTouchVec;
				}
				break;
			case 1:
				// delta is the previous length minus the current length, positive as the fingers
				// close: 200 to 180 gives 20. It keeps its last value after the pinch ends, so
				// read it together with isEnable.
				if( in_touchObj.getTouchCount() == 2 ){
					//	1フレーム前のベクトルを保存.
					this.lastTouchVec = this.crntTouchVec;
					//	今回のベクトルを保存.
					this.crntTouchVec = in_touchObj.getPositionByIndex( 0 ) - in_touchObj.getPositionByIndex( 1 );
					//	デルタ値.
					this.delta = (this.lastTouchVec.Length() - this.crntTouchVec.Length());
				}else{
					this.step = 2;
					break;
				}
				break;
			case 2:
				this.step = 0;
				break;
			}
		}

		public float getDelta(){
			return this.delta;
		}

		public bool isEnable(){
			if( this.step == 1 ){
				return true;
			}
			return false;
		}
	}
}
