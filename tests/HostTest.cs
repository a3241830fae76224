using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.MouseControls;
using Monocle;
using Xunit;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using KeyboardState = Microsoft.Xna.Framework.Input.KeyboardState;
using MouseState = Microsoft.Xna.Framework.Input.MouseState;

// The game's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MouseControls.Tests {
    /// <summary>
    /// Starts the game, its inputs and the module as the loader does, with the title-screen options menu.
    /// </summary>
    public abstract class HostTest : IDisposable {
        protected MouseControlsModule Module;
        protected TextMenu Menu = new TextMenu();
        private static int wheel;

        protected MouseControlsSettings Settings => MouseControlsModule.MouseSettings;

        protected HostTest() {
            new Celeste.Celeste();
            Input.Initialize();
            Module = new MouseControlsModule();
            if (File.Exists(Module.SettingsPath)) {
                File.Delete(Module.SettingsPath);
            }
            Module.LoadSettings();
            Module.Load();
            Module.LoadContent(true);
            Module.CreateModMenuSection(Menu, false);
            // The mouse stick is shared by every test: push it fully left, then back by its whole length.
            Mouse.EnableMouseJoystick(true);
            for (int i = 0; i < 40; i++) {
                Frame(-1000, 0);
            }
            Frame(1000, 0);
            Frame(0, 0);
            Mouse.EnableMouseJoystick(false);
        }

        public void Dispose() {
            Module.Unload();
        }

        /// <summary>
        /// Picks a control scheme in the menu, then loads a level with a player from the loader.
        /// </summary>
        protected Level StartLevel(int scheme) {
            for (int i = 0; i < scheme; i++) {
                Entry("Control Scheme").RightPressed();
            }
            var level = new Level();
            level.Add(new Player(new Vector2(100, 120)));
            level.LoadLevel(Player.IntroTypes.Respawn, true);
            return level;
        }

        protected static int MouseNodes() {
            var inputs = new IEnumerable<object>[] { Input.Aim.Nodes, Input.MoveX.Nodes, Input.MoveY.Nodes, Input.GliderMoveY.Nodes, Input.Jump.Nodes, Input.Dash.Nodes, Input.Talk.Nodes, Input.Grab.Nodes };
            return inputs.SelectMany(nodes => nodes).Count(node => node is VirtualMouse.MouseJoystick or VirtualMouse.MouseX or VirtualMouse.MouseY or VirtualMouse.MouseBtn);
        }

        protected static int MouseAimNodes() {
            return Input.Aim.Nodes.Count(node => node is VirtualMouse.MouseJoystick);
        }

        protected TextMenu.Item Entry(string label) {
            return Menu.Items.Single(item => item.Label == label);
        }

        /// <summary>
        /// One frame with the cursor at an offset from the window centre.
        /// </summary>
        protected static void Frame(int x, int y, bool left = false, bool middle = false, bool right = false, int scroll = 0, Keys key = Keys.None) {
            wheel += scroll;
            var mouse = new MouseState(160 + x, 90 + y, wheel, Button(left), Button(middle), Button(right), ButtonState.Released, ButtonState.Released);
            MInput.Update(mouse, new KeyboardState(key));
        }

        private static ButtonState Button(bool pressed) {
            return pressed ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
