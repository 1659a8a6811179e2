/*
 * Wraps Touch.GetData(0). doUpdate copies the reported list into a fresh list so every getter
 * reads the same frame, and it tracks the first touch's position change between updates. The index
 * getters read that copy directly, so callers must check that getTouchCount() exceeds the index
 * first.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

public class TouchWrapper : ITouch {

	private Vector2 crntPos;
	private Vector2 lastPos;
	private Vector2 deltaPos;
	private List<TouchData> cloneList;

	public int getTouchCount(){
		return this.cloneList.Count;
	}
	public Vector2 getPositionByIndex( int in_index ){
		//	APIから取得できる、0~1正規化済のデータから、
		//	0~960や0~544へ変換します。
		Vector2 result;
		// Adding 0.5 maps a coordinate of -0.5 to 0 and 0.5 to the full size, then the value is
		// truncated to whole pixels; e.g. X = 0.25 gives (int)(0.75 × SCREEN_WIDTH).
		result.X = (int)((this.cloneList[ in_index ].X + 0.5f)*Prj.Defs.SCREEN_WIDTH);
		result.Y = (int)((this.cloneList[ in_index ].Y + 0.5f)*Prj.Defs.SCREEN_HEIGHT);
		return result;
	}
	public Vector2 getPosition(){
		return this.getPositionByIndex(0);
	}
	public Vector2 getDeltaPosition(){
		return this.deltaPos;
	}
	public TouchStatus getPhaseByIndex( int in_index ){
		return this.cloneList[ in_index ].Status;
	}
	public TouchStatus getPhase(){
		return this.getPhaseByIndex(0);
	}
	public ITouchGesture getTouchGesture(){
		return TouchExtend.TouchGesture.getInstance();
	}

	public TouchWrapper(){
		this.crntPos = Vector2.Zero;
		this.lastPos = Vector2.Zero;
		this.deltaPos = Vector2.Zero;
		this.cloneList = new List<TouchData>();
	}

	public void doUpdate(){
		//	APIからデータ取得.
		IList<TouchData> getList = Touch.GetData( 0 );
		//	IListで受けたデータをクローンとしてコピーします。
		this.cloneList = new List<TouchData>( getList );
		int touchNum = this.getTouchCount();
		if( touchNum > 0 ){
			TouchStatus phase = this.getPhase();
			switch( phase ){
			// Down restarts tracking at the new point with a zero delta, so the jump from the
			// previous touch is not counted.
			case TouchStatus.Down:
				//	現在座標を更新
				this.crntPos = this.getPosition();
				//	最終座標に現在座標をコピー
				this.lastPos = this.crntPos;
				//	差分初期化
				this.deltaPos = Vector2.Zero;
				break;
			// Up still reports the last step of movement.
			case TouchStatus.Move:
			case TouchStatus.Up:
				//	最終座標に現在座標をコピー
				this.lastPos = this.crntPos;
				//	現在座標を更新
				this.crntPos = this.getPosition();
				//	現在座標から最終座標を引いて差分を取得
				this.deltaPos = this.crntPos - this.lastPos;
				break;
			default:
				//	差分初期化
				this.deltaPos = Vector2.Zero;
				break;
			}
		}else{
			//	差分初期化
			this.deltaPos = Vector2.Zero;
		}
	}
}
