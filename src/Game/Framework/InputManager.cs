/*
 * Polls the game pad and motion sensor once per Update and turns them into per-frame state: tilt
 * values from acceleration, dead-zoned and length-capped stick vectors, stick directions folded
 * into the pad's newly pressed buttons, and a key-repeat mask. Update also drives the touch layer
 * through TouchCtrl, after the button merge and before the repeat step. All of this state lives in
 * one shared instance. Start clears the values and initialises touch gestures. Readers see the
 * values from the latest Update.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using life_born;

namespace Game.Framework
{
	public class InputManager
	{
		/// <summary>
		/// Compared against the absolute acceleration on each axis, so smaller readings count as no
		/// tilt.
		/// </summary>
		private const float DEAD_ZONE = 0.05f;
		/// <summary>
		/// Compared against the squared stick length, so sticks shorter than 0.7 read as zero; e.g.
		/// (0.5, 0.4) has 0.41 and is zeroed.
		/// </summary>
		private const float DEAD_ZONE2 = 0.49f;

		// Keys Pressed & Repeated Buttons & Sticks

		public GamePadData		padData			{get { return m_padData; } private set { m_padData = value; }}
		public MotionData		motionData		{get; private set;}

		public float			tiltX			{get; private set;}
		public float			tiltY			{get; private set;}

		public Vector2			analogL			{get; private set;}
		public Vector2			analogR			{get; private set;}

		private GamePadData		m_padData;
		/// <summary>
		/// Stick directions from the previous Update, so a held stick adds to ButtonsDown only on
		/// its first frame.
		/// </summary>
		private GamePadButtons	m_dummyPrevOn;

		private GamePadButtons	m_repeatButtons			= (GamePadButtons)0;
		/// <summary>
		/// Bit mask of held buttons that may repeat; bits drop out as soon as those buttons are
		/// released.
		/// </summary>
		private uint			m_repeatStatus			= 0;
		private float			m_repeatTimer			= 0.0f;
		/// <summary>
		/// Acceleration steps reached so far, from 0 up to m_repeatAccelerationLevel; each step
		/// multiplies the repeat interval by m_repeatAccelerationScale.
		/// </summary>
		private int				m_repeatAccelerationOrder = 0;
		private float			m_repeatAccelerationTimer = 0.0f;

		private float			m_repeatDelay				= 0.5f;					// Seconds before starting repeat
		private float			m_repeatSpeed				= 0.1f;					// Seconds between each repetition of the pressed key
		/// <summary>
		/// With these defaults the interval goes 0.1, 0.025, 0.00625 and so on, down to 0.1 ×
		/// 0.25^4 ≈ 0.00039 s, so from the first step on it is shorter than one update and a repeat
		/// fires every frame.
		/// </summary>
		private int				m_repeatAccelerationLevel	= 4;					// Number of step accelerations at which the repeat speed is accelerated
		private float			m_repeatAccelerationDelay	= 2.0f;					// Number of seconds between each step of accelerated
		private float			m_repeatAccelerationScale	= 0.25f;				// Accelerates the scale factor of the repeat speed
		
		// singleton

		public static  InputManager Instance {
			get { return singleton; }
		}
		
		private InputManager() {
			Clear ();
		}
		
		/// <summary>
		/// Only tilt, sticks and the stick-button history are reset; repeat state is left as it is.
		/// </summary>
		public void Clear() {
			tiltX	= 0.0f;
			tiltY	= 0.0f;
			
			analogL	= Vector2.Zero;
			analogR	= Vector2.Zero;
			
			m_dummyPrevOn = (GamePadButtons)0;
		}

		public void Start(){
			Clear ();
			TouchCtrl.getInstance().Start();
		}

		public void Update()
		{
			// Keys & Repeated & Sticks
			
			padData		= GamePad.GetData (0);
			motionData	= Motion.GetData (0);

			// Tilt (Motion Sensor) - Mouse Move Simulation
			{
				float side_tilt_rate = DebugInfo.DebTiltRate;
				float front_tilt_rate = DebugInfo.DebTiltRate;

				if( FMath.Abs(motionData.Acceleration.X) > DEAD_ZONE )
					tiltX = motionData.Acceleration.X * side_tilt_rate;
				else
					tiltX = 0.0f;

				if( FMath.Abs(motionData.Acceleration.Y) > DEAD_ZONE )
					tiltY = -motionData.Acceleration.Y * front_tilt_rate;
				else
					tiltY = 0.0f;

				// Both tilt axes are clamped to ±DebugInfo.DebTiltMax after scaling; tiltY has the
				// opposite sign to the sensor's Y.
				if(tiltX > DebugInfo.DebTiltMax)
					tiltX = DebugInfo.DebTiltMax;
				else if(tiltX < -DebugInfo.DebTiltMax)
					tiltX = -DebugInfo.DebTiltMax;

				if(tiltY > DebugInfo.DebTiltMax)
					tiltY = DebugInfo.DebTiltMax;
				else if(tiltY < -DebugInfo.DebTiltMax)
					tiltY = -DebugInfo.DebTiltMax;
			}

			// Stick Dead Zone
			Vector2 analogL = new Vector2(padData.AnalogLeftX, padData.AnalogLeftY);
			Vector2 analogR = new Vector2(padData.AnalogRightX, padData.AnalogRightY);
			if (analogL.LengthSquared() < DEAD_ZONE2) {
				analogL = Vector2.Zero;
			}
			if (analogR.LengthSquared() < DEAD_ZONE2) {
				analogR = Vector2.Zero;
			}

			// Vector Normalize
			if (analogL.LengthSquared() > 1.0f) {
				analogL = analogL.Normalize();
			}
			if (analogR.LengthSquared() > 1.0f) {
				analogR = analogR.Normalize();
			}

			this.analogL = analogL;
			this.analogR = analogR;

			// Stick -> Buttons
			GamePadButtons buttons = (GamePadButtons)0;

			// Any nonzero component left after the dead zone sets a direction; positive Y maps to
			// Down and negative Y to Up.
			if (analogL.X > 0.0) {
				buttons |= GamePadButtons.Right;
			}
			else if (analogL.X < 0.0) {
				buttons |= GamePadButtons.Left;
			}
			if (analogL.Y > 0.0) {
				buttons |= GamePadButtons.Down;
			}	
			else if (analogL.Y < 0.0) {
				buttons |= GamePadButtons.Up;
			}

			// Buttons Pressed?

			m_padData.ButtonsDown |= (buttons & ~m_dummyPrevOn);
			m_dummyPrevOn = buttons;

			TouchCtrl.getInstance().Update();

			// Repeat timing advances by this fixed step each Update, not by measured frame time.
			UpdateRepear(0.033366702f);
		}

		private void UpdateRepear(float delta)
		{
			
			// Cleared first so IsRepeat is true only on frames where a press or a repeat fires.
			m_repeatButtons			= (GamePadButtons)0;
			
			// With no physical button held nothing fires, including stick directions merged into
			// ButtonsDown.
			if (m_padData.Buttons == 0)
				return;

			// Bits released this frame or not held at all; any such bit in m_repeatStatus stops
			// that button repeating and restarts the delay and acceleration timers.
			uint inverse	= (uint)m_padData.ButtonsUp | ~(uint)m_padData.Buttons;
			
			if ((m_repeatStatus & inverse) > 0)
			{
				m_repeatStatus	&= ~inverse;
				m_repeatTimer	= m_repeatDelay;
				m_repeatAccelerationOrder	= 0;										// Reset
				m_repeatAccelerationTimer	= m_repeatAccelerationDelay + m_repeatDelay;// Reset
			}
			
			if (m_padData.ButtonsDown > 0)
			{
				m_repeatButtons 	= m_padData.ButtonsDown;
				// A new press replaces the repeat set with the newly pressed buttons that are also
				// held; stick-only bits appear in m_repeatButtons this frame but are not kept,
				// since they are absent from Buttons.
				m_repeatStatus		= (uint)(m_padData.ButtonsDown & m_padData.Buttons);
				m_repeatTimer		= m_repeatDelay;
				m_repeatAccelerationOrder	= 0;										// Reset
				// With the defaults the first acceleration step comes 2.5 s after the press, that
				// is 2 s after repeating begins.
				m_repeatAccelerationTimer	= m_repeatAccelerationDelay + m_repeatDelay;// Reset
			}
			
			// For repeat accelleration
			if (m_repeatAccelerationOrder < m_repeatAccelerationLevel)
			{
				m_repeatAccelerationTimer -= delta;
				if (m_repeatAccelerationTimer <= 0.0f)
				{
					m_repeatAccelerationOrder++;									// Accelerate
					m_repeatAccelerationTimer = m_repeatAccelerationDelay;			// Next delay
				}
			}
			
			m_repeatTimer -= delta;
			if (m_repeatTimer <= 0.0f)
			{
				float speed = m_repeatSpeed * (float)System.Math.Pow(m_repeatAccelerationScale, m_repeatAccelerationOrder);
				
				// Carries the overshoot into the next interval: a timer of -0.02 with speed 0.1
				// gives -0.02 % 0.1 + 0.1 = 0.08, since C# % keeps the dividend's sign.
				m_repeatTimer = m_repeatTimer % speed + speed;
				m_repeatButtons	= (GamePadButtons)m_repeatStatus;
			}
		}

		public bool IsRepeat(GamePadButtons button)
		{
			// True only on the Update where the button was first pressed or a repeat interval
			// expired.
			return (uint)(m_repeatButtons & button) != 0;
		}

		// Singleton
		private static InputManager singleton = new InputManager ();
	}
}
