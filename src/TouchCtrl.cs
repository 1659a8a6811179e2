/*
 * Holds the chosen touch source type. Each Update pushes it into TouchFactory, updates the
 * factory, then feeds the selected ITouch to TouchGesture, so a change to touchIOType takes effect
 * on the next Update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using TouchExtend;

public class TouchCtrl {
	
	private static TouchCtrl		singleton = new TouchCtrl ();
	
	public static readonly float tapPastTime = 0.4f;
	/// <summary>
	/// Compared with a squared distance, so the tap radius is about 34.6 pixels.
	/// </summary>
	public static readonly float minTapLength = 1200.0f;
	public static readonly float baseDpi = 317.0277f;

	public static TouchCtrl getInstance(){
		return TouchCtrl.singleton;
	}
	
	public void Start(){
		this.touchIOType = TOUCH_IO_TYPE.TOUCH;
		TouchExtend.TouchGesture.getInstance().doInit();
	}
	
	public void Update(){
		//入力切り替え
		TouchFactory.getInstance().setTouchIOType( this.touchIOType );
		
		//通信系のupdateをまとめて呼びます.
		TouchFactory.getInstance().doUpdate();
		
		//ジェスチャー.
		TouchExtend.TouchGesture.getInstance().doUpdate( TouchFactory.get_touch() );
	}
	
	public TOUCH_IO_TYPE	touchIOType;
}
