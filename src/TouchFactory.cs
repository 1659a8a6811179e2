/*
 * Chooses which ITouch source the rest of the input code reads, a TouchWrapper or a TouchEmuWork.
 * On doUpdate it refreshes both and raises begin, end or keep events from the phase of the
 * selected source's first touch.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

	//	通信クラスのソース実装先を切り替え可能にする.
	public class TouchFactory {
		
		private static TouchFactory singleton = new TouchFactory();

		public ITouch touchChangeOver {get; private set;}
		
		public EventSendTouchBegin evTouchBegin;
		public EventSendTouchEnd evTouchEnd;
		public EventSendTouchKeep evTouchKeep;
		
		private TouchFactory(){

			this.touchio = new TouchWrapper ();
			this.mouseio = new TouchEmuWork ();
			
			this.setTouchIOType( TOUCH_IO_TYPE.TOUCH );
		}
		
		public static TouchFactory getInstance(){
			return TouchFactory.singleton;
		}

		public static ITouch get_touch(){
			return TouchFactory.getInstance().touchChangeOver;
		}

		/// <summary>
		/// An unlisted type is still stored but leaves the previous source selected.
		/// </summary>
		public void setTouchIOType( TOUCH_IO_TYPE in_type ){
			this.touchIOType = in_type;
			switch( this.touchIOType ){
			case TOUCH_IO_TYPE.TOUCH:
				this.touchChangeOver = this.touchio;
				break;
			case TOUCH_IO_TYPE.MOUSE:
				this.touchChangeOver = this.mouseio;
				break;
			default:
				break;
			}
		}
		public void doUpdate(){
			//	入出力のupdate処理はこちらで呼びます.
			//	（切り替え時、コネクションの正しく準備するも含めて、
			//	　こちらからの通信で振る舞いをコントロールできるよう、
			//	　TouchFactoryが親代わりに呼びます.
				
			//	現在、タッチ入力をエミュレートしているので、
			//	機能しているのは　TouchWrapper.がメインです.
			this.touchio.doUpdate();
			// Both sources are refreshed on every update, whichever one is selected.
			this.mouseio.doUpdate();

			//	choose from touch interface.
			ITouch touchObj;
			{
				touchObj = TouchFactory.get_touch();
			}

			// Events fire only when at least one touch exists and only for touch 0's phase; each
			// handler is called only if one is registered.
			if( touchObj.getTouchCount() > 0 ){
				if( touchObj.getPhase() == TouchStatus.Down ){
					//	イベントのハンドラが登録されている場合は評価します.
					if( this.evTouchBegin != null ){
						this.evTouchBegin( touchObj );
					}
				}
				if( touchObj.getPhase() == TouchStatus.Up ){
					//	イベントのハンドラが登録されている場合は評価します.
					if( this.evTouchEnd != null ){
						this.evTouchEnd( touchObj );
					}
				}
				if( touchObj.getPhase() == TouchStatus.Move ){
					//	イベントのハンドラが登録されている場合は評価します.
					if( this.evTouchKeep != null ){
						this.evTouchKeep( touchObj );
					}
				}
			}
		}
		private TOUCH_IO_TYPE	touchIOType;
		private TouchWrapper	touchio;
		private TouchEmuWork	mouseio;
	}
