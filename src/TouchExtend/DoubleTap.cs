/*
 * Detects a second tap near the first within TouchCtrl.tapPastTime. Step 0 arms on a frame whose
 * first touch is in phase Up and records the touch count and position. Step 1 reports when a touch
 * with the same count ends within TouchCtrl.minTapLength (squared) of that position.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace TouchExtend {
	internal class DoubleTap {
		private static DoubleTap singleton = new DoubleTap ();

		public static DoubleTap getInstance(){
			return DoubleTap.singleton;
		}

		private DoubleTap(){
			this.doInit();
			this.pastTime = new PastTime ();
		}

		private int step;
		private PastTime pastTime;
		private int result;
		private int touchCount;
		private Vector2 touchPos;

		public void doInit(){
			this.result = 0;
			this.step = 0;
			this.touchCount = 0;
			this.touchPos = Vector2.Zero;
		}

		public void doUpdate( ITouch in_touchObj, float reso_scale ){
			// The result lasts one update. For example, a first tap at (100,100) and a second
			// ending at (120,120) give a squared distance of 800 ≤ 1200, which reports. Ending at
			// (130,130) gives 1800 and drops back to step 0.
			this.result = 0;
			switch( this.step ){
			case 0:
				if( ( in_touchObj.getTouchCount() > 0 ) && ( in_touchObj.getPhase() == TouchStatus.Up ) ){
					this.step = 1;
					this.pastTime.start();
					this.touchCount = in_touchObj.getTouchCount();
					this.touchPos = in_touchObj.getPosition();
				}
				break;
			case 1:
				if( this.pastTime.isPast( TouchCtrl.tapPastTime ) ){
					this.step = 0;
				}else if( in_touchObj.getTouchCount() == this.touchCount ){
					Vector2 deltaPos = this.touchPos - in_touchObj.getPosition();
					deltaPos /= reso_scale;
					if( deltaPos.LengthSquared() > TouchCtrl.minTapLength ){
						this.step = 0;
					}else{
						if( in_touchObj.getPhase() == TouchStatus.Up ){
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
}
