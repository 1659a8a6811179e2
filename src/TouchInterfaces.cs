/*
 * Touch input interfaces and event delegates shared by TouchFactory, the gesture classes and the menus.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using life_born;

public enum TOUCH_IO_TYPE {
	TOUCH,
	MOUSE,
}

//	Touch input source (TouchWrapper, TouchEmuWork).
public interface ITouch {
	int getTouchCount();
	Vector2 getPositionByIndex( int in_index );
	Vector2 getPosition();
	Vector2 getDeltaPosition();
	TouchStatus getPhaseByIndex( int in_index );
	TouchStatus getPhase();
	ITouchGesture getTouchGesture();
}

//	Gesture results (TouchExtend.TouchGesture).
public interface ITouchGesture {
	Vector2 getDeltaPosition();
	int getSingleTap();
	Vector2 getSingleTapPosition();
	float getSwipeSpeed();
}

public delegate void EventSendTouchBegin( ITouch in_touch );
public delegate void EventSendTouchEnd( ITouch in_touch );
public delegate void EventSendTouchKeep( ITouch in_touch );

//	MenuButton handlers: a tap (true when right of the centre) and the enter key.
public delegate void EventMenuTouchInput( MenuButton in_button, bool in_rightSide );
public delegate bool EventMenuKeyInput( MenuButton in_button );
