/*
 * Turns mouse movement and buttons into Monocle virtual-input nodes, so the game can read the
 * mouse as a stick, as axes and as buttons. While the game window is active and the mouse has
 * moved, MouseJoystick's Update measures the cursor's offset from the screen centre. It adds a
 * scaled step to an accumulated vector clamped to length one, applies its deadzone, publishes the
 * result in the static X and Y, and moves the cursor back to the centre. MouseX and MouseY read
 * only those static fields, so they report zero until some MouseJoystick has updated. MouseBtn
 * maps mouse buttons and wheel directions to button nodes, and it returns false whenever the game
 * is inactive or the cursor lies outside the engine's width and height.
 */
using System;
using Monocle;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.MouseControls
{
    using Celeste = global::Celeste;
    /// <summary>
    /// Container for the node types; its only own member is the inRange helper used by MouseBtn.
    /// </summary>
    public class VirtualMouse
    {
        public class MouseJoystick : Monocle.VirtualJoystick.Node
        {
            /// <summary>
            /// Latest stick output, shared by every MouseJoystick instance and overwritten on each
            /// effective update; MouseX and MouseY read these.
            /// </summary>
            public static float X = 0;
            public static float Y = 0;

            public int GamepadIndex;
            public float Deadzone;
            public float Sensitivity;

            /// <summary>
            /// Accumulated stick position before the deadzone, kept at length one or less and
            /// carried between updates, so each mouse movement nudges it rather than replacing it.
            /// </summary>
            private Vector2 trueValue;
            /// <summary>
            /// What Value returns: trueValue, or zero while trueValue lies inside the deadzone
            /// circle.
            /// </summary>
            private Vector2 value;

            public override Vector2 Value
            {
                get
                {
                    return value;
                }
            }

            public MouseJoystick(int gamepadIndex, float deadzone, float sensitivity)
            {
                this.GamepadIndex = gamepadIndex;
                this.Deadzone = deadzone;
                this.Sensitivity = sensitivity;
                value = Vector2.Zero;

                // Centres the cursor so the first Update measures an offset from the centre rather
                // than from wherever the cursor happened to be.
                if (Celeste.Celeste.Instance.IsActive)
                {
                    MInput.Mouse.Position = new Vector2(Engine.Width / 2, Engine.Height / 2);
                }
            }

            public override void Update()
            {
                // With no mouse movement nothing changes, so the stick holds its last value
                // instead of springing back to zero.
                if (Celeste.Celeste.Instance.IsActive && MInput.Mouse.WasMoved)
                {
                    // Offset from the centre scaled by frame time: a cursor 30 pixels right of
                    // centre at DeltaTime 1/60 gives x = 30 * (10/60) = 5.
                    float x = (MInput.Mouse.X - Engine.Width / 2) * (Engine.DeltaTime * 10);
                    float y = (MInput.Mouse.Y - Engine.Height / 2) * (Engine.DeltaTime * 10);

                    // Tiny offsets count as no movement along that axis.
                    if (Math.Abs(x) < 0.0001) { x = 0; }
                    if (Math.Abs(y) < 0.0001) { y = 0; }

                    float angle = (float) Math.Atan2(y, x);
                    // The step length grows with the squared offset, is divided by 1000 /
                    // Sensitivity and is capped at one: x = 5, y = 0 and Sensitivity 1 give 25 /
                    // 1000 = 0.025 toward angle 0; Sensitivity 0 makes the divisor infinite and
                    // the step zero.
                    float distance = Math.Min(1, new Vector2(x, y).LengthSquared() / (1000f / Sensitivity));
                    Vector2 addVector = Calc.AngleToVector(angle, distance);

                    Vector2 sum = trueValue + addVector;

                    // A sum longer than one is rescaled onto the unit circle with its direction
                    // kept, so (0.9, 0) plus (0.3, 0) becomes (1, 0) and the stick stays in
                    // gamepad range.
                    if (sum.LengthSquared() > 1)
                        trueValue = Calc.AngleToVector((float) Math.Atan2(sum.Y, sum.X), 1);
                    else
                        trueValue = sum;

                    // Compares squared lengths, so no square root is needed: with Deadzone 0.2, a
                    // trueValue of length 0.1 gives 0.01 < 0.04 and outputs zero, while trueValue
                    // itself is kept.
                    value = trueValue.LengthSquared() < Deadzone * Deadzone ? Vector2.Zero : trueValue;

                    X = value.X;
                    Y = value.Y;
                    // Re-centring after every read makes the next offset measure only the movement
                    // made since this update.
                    MInput.Mouse.Position = new Vector2(Engine.Width / 2, Engine.Height / 2);
                }
            }
        }

        public class MouseX : Monocle.VirtualAxis.Node
        {
            public int GamepadIndex;
            public float Deadzone;
            public float Sensitivity;

            public MouseX(int gamepadIndex, float deadzone, float sensitivity)
            {
                GamepadIndex = gamepadIndex;
                Deadzone = deadzone;
                Sensitivity = sensitivity;
            }

            public override float Value
            {
                get
                {
                    // Calc.SignThreshold reduces the shared stick X to its sign once it reaches
                    // this node's own Deadzone, and to zero below it, so this axis reads as
                    // digital -1, 0 or 1.
                    return Calc.SignThreshold(MouseJoystick.X, Deadzone);
                }
            }
        }

        public class MouseY : Monocle.VirtualAxis.Node
        {
            public int GamepadIndex;
            public float Deadzone;
            public float Sensitivity;

            public MouseY(int gamepadIndex, float deadzone, float sensitivity)
            {
                GamepadIndex = gamepadIndex;
                Deadzone = deadzone;
                Sensitivity = sensitivity;
            }

            public override float Value
            {
                get
                {
                    // Same digital reduction as MouseX, applied to the shared stick Y.
                    return Calc.SignThreshold(MouseJoystick.Y, Deadzone);
                }
            }
        }

        /// <summary>
        /// Scroll counts wheel movement in either direction; ScrollUp counts only a positive
        /// WheelDelta and ScrollDown only a negative one.
        /// </summary>
        public enum MouseButtons
        {
            Left,
            Right,
            Middle,
            Scroll,
            ScrollUp,
            ScrollDown
        }
        
        public class MouseBtn : Monocle.VirtualButton.Node
        {
            public MouseButtons Button;
			// this is a bit hacky.
			private MouseBtn self;
            
            public MouseBtn(MouseButtons button)
            {
                Button = button;
				
				// Wheel buttons delegate to a MouseBtnScroll held in self, which carries the
				// direction filter; plain buttons set self to this and read the mouse state
				// directly instead.
				if (button == MouseButtons.Scroll)
					self = new MouseBtnScroll();
				else if (button == MouseButtons.ScrollUp)
					self = new MouseBtnScroll(1);
				else if (button == MouseButtons.ScrollDown)
					self = new MouseBtnScroll(-1);
				else
					self = this;
            }
			
			// used with MouseBtnScroll subclass
			private MouseBtn() {}

			/// <summary>
			/// Direction 1 means up, -1 means down and 0 means either. Because the wheel reports
			/// only a per-update delta, Check and Pressed give the same answer.
			/// </summary>
			private class MouseBtnScroll : MouseBtn
			{
				private int direction;
				
				public MouseBtnScroll()
				{
					direction = 0;
				}
				
				public MouseBtnScroll(int Direction)
				{
					direction = Direction;
				}
				
				public override bool Check
				{
					get
					{
						if (direction > 0)
							return MInput.Mouse.WheelDelta > 0;
						else if (direction < 0)
							return MInput.Mouse.WheelDelta < 0;
						else
							return MInput.Mouse.WheelDelta != 0;
					}
				}

				public override bool Pressed
				{
					get
					{
						if (direction > 0)
							return MInput.Mouse.WheelDelta > 0;
						else if (direction < 0)
							return MInput.Mouse.WheelDelta < 0;
						else
							return MInput.Mouse.WheelDelta != 0;
					}
				}

				public override bool Released
				{
					get
					{
						if (direction <= 0)
							return MInput.Mouse.WheelDelta > 0;
						else
							return MInput.Mouse.WheelDelta < 0;
					}
				}
			}

            public override bool Check
            {
                get
                {
                    // All three button properties share this gate: a focused window and a cursor
                    // within 0 to Width and 0 to Height inclusive, so clicks made outside the game
                    // area never register.
                    if (Celeste.Celeste.Instance.IsActive && inRange(MInput.Mouse.X, 0, Engine.Width) && inRange(MInput.Mouse.Y, 0, Engine.Height))
                    {
                        switch (Button)
                        {
                            case MouseButtons.Left:
                                return MInput.Mouse.CheckLeftButton;
                            case MouseButtons.Right:
                                return MInput.Mouse.CheckRightButton;
                            case MouseButtons.Middle:
                                return MInput.Mouse.CheckMiddleButton;
                            case MouseButtons.Scroll:
                                // Wheel cases forward to the MouseBtnScroll built in the
                                // constructor, which does the direction check.
                                return self.Check;
                            case MouseButtons.ScrollUp:
                                return self.Check;
                            case MouseButtons.ScrollDown:
                                return self.Check;
                            default:
                                return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            public override bool Pressed
            {
                get
                {
                    if (Celeste.Celeste.Instance.IsActive && inRange(MInput.Mouse.X, 0, Engine.Width) && inRange(MInput.Mouse.Y, 0, Engine.Height))
                    {
                        switch (Button)
                        {
                            case MouseButtons.Left:
                                return MInput.Mouse.PressedLeftButton;
                            case MouseButtons.Right:
                                return MInput.Mouse.PressedRightButton;
                            case MouseButtons.Middle:
                                return MInput.Mouse.PressedMiddleButton;
                            case MouseButtons.Scroll:
                                return self.Pressed;
                            case MouseButtons.ScrollUp:
                                return self.Pressed;
                            case MouseButtons.ScrollDown:
                                return self.Pressed;
                            default:
                                return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            public override bool Released
            {
                get
                {
                    if (Celeste.Celeste.Instance.IsActive && inRange(MInput.Mouse.X, 0, Engine.Width) && inRange(MInput.Mouse.Y, 0, Engine.Height))
                    {
                        switch (Button)
                        {
                            case MouseButtons.Left:
                                return MInput.Mouse.ReleasedLeftButton;
                            case MouseButtons.Right:
                                return MInput.Mouse.ReleasedRightButton;
                            case MouseButtons.Middle:
                                return MInput.Mouse.ReleasedMiddleButton;
                            case MouseButtons.Scroll:
                                return self.Released;
                            case MouseButtons.ScrollUp:
                                return self.Released;
                            case MouseButtons.ScrollDown:
                                return self.Released;
                            default:
                                return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so a cursor exactly at Engine.Width still counts as inside.
        /// </summary>
        private static bool inRange(float value, int min, int max)
        {
            return value >= min && value <= max;
        }
    }
}
