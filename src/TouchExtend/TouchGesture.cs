/*
 * Fronts the gesture detectors. doUpdate stores the scaled touch delta, then updates SingleTap,
 * DoubleTap, Swipe and PinchZoom in that order with the same ITouch. The getters read each
 * detector's current result. Tap results are cleared at the start of each detector update, so they
 * hold for one update only.
 */
using Sce.PlayStation.Core;

namespace TouchExtend {
	internal class TouchGesture : ITouchGesture {
		
		private static TouchGesture singleton = new TouchGesture ();

		public static TouchGesture getInstance(){
			return TouchGesture.singleton;
		}

		private TouchGesture(){
			this.resolutionScale = 1.0f;
			this.deltaPosition = Vector2.Zero;
		}

		/// <summary>
		/// Set only to 1.0 here and its setter is private, so the divisions by it leave values
		/// unchanged.
		/// </summary>
		public float resolutionScale {get; private set;}

		private Vector2 deltaPosition;

		public void doInit(){
			this.resolutionScale = 1.0f;
			this.deltaPosition = Vector2.Zero;
			TouchExtend.SingleTap.getInstance().doInit();
			TouchExtend.DoubleTap.getInstance().doInit();
			TouchExtend.Swipe.getInstance().init_exec();
			PinchZoom.getInstance().doInit();
		}

		public void doUpdate( ITouch in_touchObj ){
			
			// With no touches the delta is zero, even if the source still holds an older value.
			if( in_touchObj.getTouchCount() > 0 ){
				// 差分=入力差分 / 解像度スケール
				this.deltaPosition = in_touchObj.getDeltaPosition() / this.resolutionScale;
			}else{
				// 差分=0
				this.deltaPosition = Vector2.Zero;
			}

			TouchExtend.SingleTap.getInstance().doUpdate( in_touchObj, this.resolutionScale );
			TouchExtend.DoubleTap.getInstance().doUpdate( in_touchObj, this.resolutionScale );
			TouchExtend.Swipe.getInstance().update_exec( in_touchObj, this.resolutionScale );
			PinchZoom.getInstance().doUpdate( in_touchObj );
		}

		public Vector2 getDeltaPosition(){
			return this.deltaPosition;
		}

		public int getSingleTap(){
			return TouchExtend.SingleTap.getInstance().getResult();
		}
		public Vector2 getSingleTapPosition(){
			return TouchExtend.SingleTap.getInstance().getPosition();
		}
		public int getDoubleTap(){
			return TouchExtend.DoubleTap.getInstance().getResult();
		}
		public Vector2 getDoubleTapPosition(){
			return TouchExtend.DoubleTap.getInstance().getPosition();
		}
		public float getSwipeSpeed(){
			return TouchExtend.Swipe.getInstance().outletSpeed;
		}
		public Vector2 getSwipeDir(){
			return TouchExtend.Swipe.getInstance().outletDir;
		}
		public float getPinchZoomDelta(){
			return PinchZoom.getInstance().getDelta();
		}
		public bool isEnablePinchZoom(){
			return PinchZoom.getInstance().isEnable();
		}
	}
}
