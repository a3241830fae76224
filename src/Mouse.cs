/*
 * Adds and removes input nodes on the game's shared virtual inputs (Aim, MoveX, MoveY,
 * GliderMoveY, Jump, Dash, Talk, Grab), so mouse or keyboard sources can be switched on and off at
 * run time. The static fields hold one mouse node instance each, and the Enable methods add that
 * same instance by reference. Removal goes by node type, so it clears every node of that type in
 * the list, not just the one this class added. Keyboard nodes are built fresh from the current key
 * bindings on each call. An enable call adds again without checking, so each one must be paired
 * with a disable to avoid duplicate nodes.
 */
using Celeste;
using Monocle;
using Microsoft.Xna.Framework.Input;

namespace Celeste.Mod.MouseControls {
    using static VirtualMouse;

    public static class Mouse {
        /// <summary>
        /// One shared instance per input: mouseSensitivityChanged in the settings writes
        /// Sensitivity on MouseJoystick, MouseX and MouseY, so these exact objects must be the ones
        /// placed in the node lists.
        /// </summary>
        public static readonly MouseJoystick MouseJoystick = new MouseJoystick(Input.Gamepad, 0.5f, 1f);
        public static readonly MouseX MouseX = new MouseX(Input.Gamepad, 0.5f, 1f);
        public static readonly MouseY MouseY = new MouseY(Input.Gamepad, 0.55f, 1f);
        /// <summary>
        /// A separate MouseY instance for GliderMoveY, so the sensitivity slider, which writes only
        /// MouseY, leaves its value alone.
        /// </summary>
        public static readonly MouseY MouseGliderMoveY = new MouseY(Input.Gamepad, 0.6f, 1f);
        public static readonly MouseBtn MouseJump = new MouseBtn(MouseButtons.Left);
        public static readonly MouseBtn MouseDash = new MouseBtn(MouseButtons.Scroll);
        /// <summary>
        /// Only EnableMouseControls adds it, next to MouseDash on Input.Dash. Removing it needs no
        /// reference because isMouseButton matches any MouseBtn.
        /// </summary>
        private static readonly MouseBtn MouseDash2 = new MouseBtn(MouseButtons.Middle);
        /// <summary>
        /// Talk and Grab get separate instances bound to the same right button, so one press feeds
        /// both inputs.
        /// </summary>
        public static readonly MouseBtn MouseTalk = new MouseBtn(MouseButtons.Right);
        public static readonly MouseBtn MouseGrab = new MouseBtn(MouseButtons.Right);
        public static void EnableMouseJoystick(bool enabled) {
            if (enabled)
                Input.Aim.Nodes.Add(MouseJoystick);
            else
                Input.Aim.Nodes.RemoveAll(node => node is MouseJoystick);
        }
        public static void EnableMouseX(bool enabled) {
            if (enabled)
                Input.MoveX.Nodes.Add(MouseX);
            else
                Input.MoveX.Nodes.RemoveAll(node => node is MouseX);
        }
        public static void EnableMouseY(bool enabled) {
            if (enabled)
                Input.MoveY.Nodes.Add(MouseY);
            else
                Input.MoveY.Nodes.RemoveAll(node => node is MouseY);
        }
        public static void EnableMouseGliderMoveY(bool enabled) {
            // Removal matches by the MouseY type, which is the type MouseGliderMoveY has.
            if (enabled)
                Input.GliderMoveY.Nodes.Add(MouseGliderMoveY);
            else
                Input.GliderMoveY.Nodes.RemoveAll(node => node is MouseY);
        }
        public static void EnableMouseControls(bool enabled) {
            if (enabled) {
                Input.Jump.Nodes.Add(MouseJump);
                Input.Dash.Nodes.Add(MouseDash);
                Input.Dash.Nodes.Add(MouseDash2);
                Input.Talk.Nodes.Add(MouseTalk);
                Input.Grab.Nodes.Add(MouseGrab);
            }
            else {
                // Dash removal also catches MouseDash2, since every MouseBtn matches, so it needs
                // no separate remove.
                Input.Jump.Nodes.RemoveAll(node => isMouseButton(node));
                Input.Dash.Nodes.RemoveAll(node => isMouseButton(node));
                Input.Talk.Nodes.RemoveAll(node => isMouseButton(node));
                Input.Grab.Nodes.RemoveAll(node => isMouseButton(node));
            }
        }
        private static bool isMouseButton(VirtualButton.Node node) {
            return node is MouseBtn;
        }
        public static void EnableKeyboardJoystick(bool enabled) {
            if (enabled) {
                // Two aim sources: fixed arrow keys and the player's bound directions, each
                // cancelling out when opposite keys are held together.
                Input.Aim.Nodes.Add(new VirtualJoystick.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Keys.Left, Keys.Right, Keys.Up, Keys.Down));
                Input.Aim.Nodes.Add(new VirtualJoystick.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Settings.Instance.Left, Settings.Instance.Right, Settings.Instance.Up, Settings.Instance.Down));
            }
            else {
                // Strips every KeyboardKeys node on Aim, including any the game set up itself.
                // Re-enabling rebuilds both from the current bindings.
                Input.Aim.Nodes.RemoveAll(node => isKeyboardJoystick(node));
            }
        }
        private static bool isKeyboardJoystick(VirtualJoystick.Node node) {
            // Compares the exact type rather than using is, so a node type derived from
            // KeyboardKeys stays in the list.
            return node.GetType() == typeof(VirtualJoystick.KeyboardKeys);
        }
        public static void EnableKeyboardAxis(bool enabled) {
            if (enabled) {
                Input.MoveX.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Keys.Left, Keys.Right));
                Input.MoveX.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Settings.Instance.Left, Settings.Instance.Right));
                Input.MoveY.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Keys.Up, Keys.Down));
                Input.MoveY.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehaviors.CancelOut, Settings.Instance.Up, Settings.Instance.Down));
            }
            else {
                Input.MoveX.Nodes.RemoveAll(node => isKeyboardAxis(node));
                Input.MoveY.Nodes.RemoveAll(node => isKeyboardAxis(node));
            }
        }
        private static bool isKeyboardAxis(VirtualAxis.Node node) {
            return node.GetType() == typeof(VirtualAxis.KeyboardKeys);
        }
        public static void EnableKeyboardControls(bool enabled) {
            if (enabled) {
                // One KeyboardKey node per bound key. An empty binding list adds nothing to that
                // input.
                foreach (Keys key in Settings.Instance.Jump) {
                    Input.Jump.Nodes.Add(new VirtualButton.KeyboardKey(key));
                }
                foreach (Keys key in Settings.Instance.Dash) {
                    Input.Dash.Nodes.Add(new VirtualButton.KeyboardKey(key));
                }
                foreach (Keys key in Settings.Instance.Talk) {
                    Input.Talk.Nodes.Add(new VirtualButton.KeyboardKey(key));
                }
                foreach (Keys key in Settings.Instance.Grab) {
                    Input.Grab.Nodes.Add(new VirtualButton.KeyboardKey(key));
                }
            }
            else {
                // Removes every single-key keyboard node on these inputs, not only those this
                // method added.
                Input.Jump.Nodes.RemoveAll(node => isKeyboardButton(node));
                Input.Dash.Nodes.RemoveAll(node => isKeyboardButton(node));
                Input.Talk.Nodes.RemoveAll(node => isKeyboardButton(node));
                Input.Grab.Nodes.RemoveAll(node => isKeyboardButton(node));
            }
        }
        private static bool isKeyboardButton(VirtualButton.Node node) {
            return node.GetType() == typeof(VirtualButton.KeyboardKey);
        }
    }

}
