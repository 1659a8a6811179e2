/*
 * Turns single-touch movement into a speed and a unit direction, published in outletSpeed and
 * outletDir after every update. In state CONSTANT the speed is the last Move step divided by the
 * seconds since the previous Down or Move. In ACCEL, movement is added to a velocity that decays
 * by 0.98 each update and is zeroed on a near reversal.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Game.Framework;

namespace TouchExtend {
	internal class Swipe {
		private static Swipe singleton = new Swipe();

		public static Swipe getInstance(){
			return Swipe.singleton;
		}

		private Swipe(){
			this.init_exec();
			this.pastTime = new PastTime();
		}

		private enum STATE {
			CONSTANT = 0,
			ACCEL,
		};

		public	Vector2 outletDir;
		public	float	outletSpeed;

		private Vector2 moveSpd;
		private Vector2 lastPos;
		private Vector2 lastDeltaPos;

		private STATE state;
		private	PastTime	pastTime;

		public void init_exec(){
			this.outletDir	= Vector2.Zero;
			this.outletSpeed = 0.0f;
			this.moveSpd = Vector2.Zero;
			this.lastDeltaPos = Vector2.Zero;
			this.lastPos = Vector2.Zero;
			this.state = STATE.CONSTANT;
		}

		public void update_exec( ITouch in_touchObj, float reso_scale ){

			int touchNum = in_touchObj.getTouchCount();

			switch( this.state ){
			case STATE.CONSTANT:{

					if( touchNum == 1 ){
						switch( in_touchObj.getPhase() ){
						case TouchStatus.Down:
							this.pastTime.start();
							this.lastPos = in_touchObj.getPosition();
							break;
						case TouchStatus.Move:{
								Vector2 deltaPos = in_touchObj.getPosition() - this.lastPos;
								deltaPos /= reso_scale;
								this.lastPos = in_touchObj.getPosition();
								// For example, 10 pixels in 0.02 s gives 500 pixels per second; an
								// elapsed time at or below Single.Epsilon yields zero instead of
								// dividing.
								float past = this.pastTime.past();
								if( past <= Single.Epsilon ){
									this.moveSpd = Vector2.Zero;
								}else{
									this.moveSpd = deltaPos / this.pastTime.past();
								}
								this.pastTime.start();
							}
							break;
						// Lifting the finger zeroes the speed, so the output on the Up frame is
						// zero.
						case TouchStatus.Up:{
								this.moveSpd = Vector2.Zero;
							}
							break;
						default:
							break;
						}
						break;
					}else{
						break;
					}
				}
			case STATE.ACCEL:{

					if( touchNum == 1 ){
						switch( in_touchObj.getPhase() ){
						case TouchStatus.Down:
							this.lastPos = in_touchObj.getPosition();
							break;
						case TouchStatus.Move:{
								Vector2 deltaPos = in_touchObj.getPosition() - this.lastPos;
								// A dot product below -0.9 means the direction turned back by more
								// than about 154 degrees.
								if( Vector2.Dot( deltaPos.Normalize(), this.lastDeltaPos.Normalize() ) < -0.9f ){
									this.moveSpd = Vector2.Zero;
								}else{
									this.moveSpd += deltaPos * 0.1f;
								}
								this.lastPos = in_touchObj.getPosition();
								this.lastDeltaPos = deltaPos;
							}
							break;
						default:
							break;
						}
					}
					this.moveSpd *= 0.98f;
					break;
				}
			}
			this.outletDir		= this.moveSpd;
			// Only a nonzero speed is normalized, so outletDir stays zero when there is no
			// movement.
			if( this.moveSpd.LengthSquared() > 0.0f ){
				this.outletDir = this.outletDir.Normalize();
			}
			this.outletSpeed	= this.moveSpd.Length();
		}
	}
}
