/*
 * Tests the stick and button classes directly, without starting a level. Move pairs each simulated
 * frame with one stick Update, so each frame's motion is added to the stick once, while buttons
 * are read straight after Frame.
 */
using System;
using Celeste.Mod.MouseControls;
using Monocle;
using Xunit;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace MouseControls.Tests {
    public class VirtualMouseTests : HostTest {
        private static void Move(VirtualMouse.MouseJoystick stick, int x, int y) {
            Frame(x, y);
            stick.Update();
        }

        [Fact]
        public void MouseJoystickAddsUpMovementWithinTheUnitCircle() {
            var stick = new VirtualMouse.MouseJoystick(0, 0.5f, 1f);
            // Four moves add up to 240, which is still too small to show through the deadzone.
            for (int i = 0; i < 4; i++) {
                Move(stick, 60, 0);
            }
            // Hidden by the deadzone while the movement still adds up.
            Assert.Equal(Vector2.Zero, stick.Value);
            // The fifth and sixth moves bring the sum to 360, now read as 0.6.
            Move(stick, 60, 0);
            Move(stick, 60, 0);
            Assert.Equal(0.6f, stick.Value.X, 3);

            // Past length 1 the sum is held to it, keeping its direction.
            Move(stick, 0, -1000);
            Assert.Equal(1f, stick.Value.Length(), 3);
            Assert.Equal(Math.Atan2(-1, 0.6), Math.Atan2(stick.Value.Y, stick.Value.X), 3);

            // The stick holds its direction when the mouse stops, and nothing changes while the window is inactive.
            Vector2 held = stick.Value;
            Move(stick, 0, 0);
            Assert.Equal(held, stick.Value);
            Celeste.Celeste.Instance.IsActive = false;
            Move(stick, 60, 60);
            Assert.Equal(held, stick.Value);
            Assert.Equal(220, MInput.Mouse.X);
        }

        [Fact]
        public void MouseButtonCountsOnlyInsideTheActiveWindow() {
            var button = new VirtualMouse.MouseBtn(VirtualMouse.MouseButtons.Left);
            Frame(0, 0, left: true);
            Assert.True(button.Check);
            // Moving the pointer 200 left takes it out of the window, so the held button no longer
            // counts.
            Frame(-200, 0, left: true);
            Assert.False(button.Check);
            Frame(0, 0, left: true);
            Celeste.Celeste.Instance.IsActive = false;
            Assert.False(button.Check);
        }

        [Fact]
        public void ScrollButtonsFollowTheWheelDirection() {
            // ScrollUp follows a positive wheel step, ScrollDown a negative one, and Scroll
            // either. A following frame without scrolling clears all three, so a wheel step counts
            // for one frame only.
            var up = new VirtualMouse.MouseBtn(VirtualMouse.MouseButtons.ScrollUp);
            var down = new VirtualMouse.MouseBtn(VirtualMouse.MouseButtons.ScrollDown);
            var either = new VirtualMouse.MouseBtn(VirtualMouse.MouseButtons.Scroll);
            Frame(0, 0, scroll: 120);
            Assert.True(up.Check && either.Check);
            Assert.False(down.Check);
            Frame(0, 0, scroll: -120);
            Assert.True(down.Check && either.Check);
            Assert.False(up.Check);
            Frame(0, 0);
            Assert.False(up.Check || down.Check || either.Check);
        }
    }
}
