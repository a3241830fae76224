// Stand-in for the game: its window, inputs and key bindings, level, player, menus and map editor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;

namespace Celeste {
    public class Celeste {
        public static Celeste Instance;

        public bool IsActive = true;

        public Celeste() {
            Instance = this;
            Engine.Width = 320;
            Engine.Height = 180;
        }
    }

    public class Settings {
        public static Settings Instance = new Settings();

        public Keys Left = Keys.A;
        public Keys Right = Keys.D;
        public Keys Up = Keys.W;
        public Keys Down = Keys.S;
        public List<Keys> Jump = new List<Keys> { Keys.Space };
        public List<Keys> Dash = new List<Keys> { Keys.K };
        public List<Keys> Talk = new List<Keys> { Keys.E };
        public List<Keys> Grab = new List<Keys> { Keys.J };
    }

    public static class Input {
        public static int Gamepad = 0;
        public static VirtualJoystick Aim;
        public static VirtualAxis MoveX, MoveY, GliderMoveY;
        public static VirtualButton Jump, Dash, Talk, Grab, ESC, MenuCancel;

        private static Vector2 lastAim;

        /// <summary>
        /// The last non-zero aim.
        /// </summary>
        public static Vector2 LastAim {
            get {
                if (Aim.Value != Vector2.Zero) {
                    lastAim = Aim.Value;
                }
                return lastAim;
            }
        }

        /// <summary>
        /// Builds the inputs with keyboard nodes from the fixed arrow keys and the player's bindings.
        /// </summary>
        public static void Initialize() {
            MInput.VirtualInputs.Clear();
            Settings settings = Settings.Instance;
            VirtualInput.OverlapBehaviors cancelOut = VirtualInput.OverlapBehaviors.CancelOut;
            Aim = new VirtualJoystick(new VirtualJoystick.KeyboardKeys(cancelOut, Keys.Left, Keys.Right, Keys.Up, Keys.Down), new VirtualJoystick.KeyboardKeys(cancelOut, settings.Left, settings.Right, settings.Up, settings.Down));
            MoveX = new VirtualAxis(new VirtualAxis.KeyboardKeys(cancelOut, Keys.Left, Keys.Right), new VirtualAxis.KeyboardKeys(cancelOut, settings.Left, settings.Right));
            MoveY = new VirtualAxis(new VirtualAxis.KeyboardKeys(cancelOut, Keys.Up, Keys.Down), new VirtualAxis.KeyboardKeys(cancelOut, settings.Up, settings.Down));
            GliderMoveY = new VirtualAxis(new VirtualAxis.KeyboardKeys(cancelOut, Keys.Up, Keys.Down), new VirtualAxis.KeyboardKeys(cancelOut, settings.Up, settings.Down));
            Jump = KeyButton(settings.Jump);
            Dash = KeyButton(settings.Dash);
            Talk = KeyButton(settings.Talk);
            Grab = KeyButton(settings.Grab);
            ESC = KeyButton(new List<Keys> { Keys.Escape });
            MenuCancel = KeyButton(new List<Keys> { Keys.Back });
        }

        private static VirtualButton KeyButton(List<Keys> keys) {
            return new VirtualButton(keys.Select(key => new VirtualButton.KeyboardKey(key)).ToArray());
        }
    }

    public class Session {
    }

    public class HiresSnow {
    }

    public class SaveData {
        public static SaveData Instance = new SaveData();

        public Session CurrentSession_Safe;
    }

    public static class GFX {
        public static Atlas Game = new Atlas(Path.Combine(AppContext.BaseDirectory, "Graphics", "Atlases", "Gameplay"));
    }

    public class Level : Scene {
        public Session Session = new Session();

        public void LoadLevel(Player.IntroTypes playerIntro, bool isFromLoader = false) {
            // In this stub LoadLevel only raises the loader's event, whereas the game's LoadLevel
            // first builds the room and places the player.
            Mod.Everest.Events.Level.LoadLevel(this, playerIntro, isFromLoader);
        }

        public void Pause(int startIndex = 0, bool minimal = false, bool quickReset = false) {
            // In this stub Pause only sets Paused and raises the event, whereas the game also
            // opens its pause menu.
            Paused = true;
            Mod.Everest.Events.Level.Pause(this, startIndex, minimal, quickReset);
        }

        public void EndPauseEffects() {
            On.Celeste.Level.WrapEndPauseEffects(self => self.Paused = false)(this);
        }

        public void Render() {
            foreach (Entity entity in Entities) {
                entity.Render();
            }
        }
    }

    /// <summary>
    /// Leaving a level; the loader's exit event is raised as it begins.
    /// </summary>
    public class LevelExit {
        public enum Mode { SaveAndQuit }

        public LevelExit(Level level, Mode mode) {
            Mod.Everest.Events.Level.Exit(level, this, mode, level.Session, null);
        }
    }

    public class Player : Entity {
        public enum IntroTypes { Respawn }

        public const int StNormal = 0;
        public const int StStarFly = 19;

        public StateMachine StateMachine = new StateMachine();
        public Sprite Sprite;
        public bool InControl = true;
        public bool TimePaused;

        public Player(Vector2 position) : base(position) {
            Sprite = new Sprite { Entity = this };
        }

        public bool StartStarFly() {
            return On.Celeste.Player.WrapStartStarFly(self => {
                self.StateMachine.State = StStarFly;
                return true;
            })(this);
        }

        public void StarFlyEnd() {
            On.Celeste.Player.WrapStarFlyEnd(self => self.StateMachine.State = StNormal)(this);
        }
    }

    public class TextMenu {
        public List<Item> Items = new List<Item>();

        public TextMenu Add(Item item) {
            Items.Add(item);
            return this;
        }

        public abstract class Item {
            public string Label;
            public bool Disabled;
            public int Index;
            public List<string> ValueLabels = new List<string>();
            protected Action changed;

            /// <summary>
            /// The player's presses: they move Index within its range and call the change handler.
            /// </summary>
            public void LeftPressed() {
                Move(-1);
            }

            public void RightPressed() {
                Move(1);
            }

            private void Move(int step) {
                if (Disabled || Index + step < 0 || Index + step >= ValueLabels.Count) {
                    return;
                }
                Index += step;
                changed?.Invoke();
            }
        }

        public abstract class Option<T> : Item {
            public List<T> Values = new List<T>();

            public Option<T> Change(Action<T> onValueChange) {
                changed = () => onValueChange(Values[Index]);
                return this;
            }

            protected void AddValue(string label, T value) {
                ValueLabels.Add(label);
                Values.Add(value);
            }
        }

        public class OnOff : Option<bool> {
            public OnOff(string label, bool on) {
                Label = label;
                // These are fixed English labels in this stub, whereas the game takes its ON and
                // OFF labels from its dialog text.
                AddValue("OFF", false);
                AddValue("ON", true);
                Index = on ? 1 : 0;
            }
        }

        public class Slider : Option<int> {
            public Slider(string label, Func<int, string> values, int min, int max, int value) {
                Label = label;
                for (int i = min; i <= max; i++) {
                    AddValue(values(i), i);
                }
                Index = value - min;
            }
        }
    }
}

namespace Celeste.Editor {
    public class LevelTemplate {
    }

    public class MapEditor {
        /// <summary>
        /// All three editor methods have empty bodies in this stub, so only the hooks do anything,
        /// whereas the game's editor does its own work in each.
        /// </summary>
        public void GainFocus() {
            On.Celeste.Editor.MapEditor.WrapGainFocus(self => { })(this);
        }

        public void LoadLevel(LevelTemplate level, Vector2 at) {
            On.Celeste.Editor.MapEditor.WrapLoadLevel((self, template, position) => { })(this, level, at);
        }

        public void Update() {
            On.Celeste.Editor.MapEditor.WrapUpdate(self => { })(this);
        }
    }
}
