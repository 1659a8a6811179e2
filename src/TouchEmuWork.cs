/*
 * Implements ITouch with one stored position and phase, returned for every index. doInit sets zero
 * touches, phase Up and zero positions, and doUpdate changes nothing, so this source reports no
 * touches.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

public class TouchEmuWork : ITouch {

	public int getTouchCount(){
		return this.touchCount;
	}
	public Vector2 getPositionByIndex( int in_index ){
		return this.crntPos;
	}
	public Vector2 getPosition(){
		return this.crntPos;
	}
	public Vector2 getDeltaPosition(){
		return this.deltaPos;
	}
	public TouchStatus getPhaseByIndex( int in_index ){
		return this.phase;
	}
	public TouchStatus getPhase(){
		return this.phase;
	}
	public ITouchGesture getTouchGesture(){
		return TouchExtend.TouchGesture.getInstance();
	}

	public TouchEmuWork(){
		// deltaPos is set only here; doInit leaves it unchanged.
		this.deltaPos = Vector2.Zero;
		this.doInit();
	}

	private int touchCount;
	private Vector2 crntPos;
	private Vector2 lastPos;
	private Vector2 deltaPos;
	private TouchStatus phase;

	public void doInit(){
		this.touchCount	= 0;
		this.crntPos	= Vector2.Zero;
		this.lastPos	= Vector2.Zero;
		this.phase		= TouchStatus.Up;
	}

	public void doUpdate(){
	}
}
