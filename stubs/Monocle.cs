// Stand-in for the game engine's Monocle library: screen size, math helpers, mouse and keyboard, virtual inputs, entities and textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Monocle {
    public static class Engine {
        public static int Width;
        public static int Height;
        // One frame of a 60 Hz game.
        public static float DeltaTime = 1f / 60f;
    }

    public static class Calc {
        public static Vector2 AngleToVector(float angle, float length) {
            return new Vector2((float) Math.Cos(angle) * length, (float) Math.Sin(angle) * length);
        }

        public static float SignThreshold(float value, float threshold) {
            return Math.Abs(value) >= threshold ? Math.Sign(value) : 0;
        }

        public static float Angle(Vector2 vector) {
            return (float) Math.Atan2(vector.Y, vector.X);
        }
    }

    public static class MInput {
        public static MouseData Mouse = new MouseData();
        public static KeyboardData Keyboard = new KeyboardData();
        public static List<VirtualInput> VirtualInputs = new List<VirtualInput>();

        /// <summary>
        /// One frame: the host hands in the devices' states, then every virtual input updates its nodes.
        /// </summary>
        public static void Update(MouseState mouse, KeyboardState keyboard) {
            // Monocle's own Update takes no states: it reads the devices itself and only while the
            // game window is active.
            Mouse.Previous = Mouse.Current;
            Mouse.Current = mouse;
            Keyboard.Previous = Keyboard.Current;
            Keyboard.Current = keyboard;
            foreach (VirtualInput input in VirtualInputs) {
                input.Update();
            }
        }

        public class MouseData {
            public MouseState Previous;
            public MouseState Current;

            public float X => Current.X;
            public float Y => Current.Y;
            public bool WasMoved => Current.X != Previous.X || Current.Y != Previous.Y;
            public int WheelDelta => Current.ScrollWheelValue - Previous.ScrollWheelValue;

            /// <summary>
            /// Moves the cursor in the current state, so the next frame's offset is a fresh movement.
            /// </summary>
            public Vector2 Position {
                get => new Vector2(Current.X, Current.Y);
                set => Current = new MouseState((int) value.X, (int) value.Y, Current.ScrollWheelValue, Current.LeftButton, Current.MiddleButton, Current.RightButton, Current.XButton1, Current.XButton2);
            }

            public bool CheckLeftButton => Current.LeftButton == ButtonState.Pressed;
            public bool CheckRightButton => Current.RightButton == ButtonState.Pressed;
            public bool CheckMiddleButton => Current.MiddleButton == ButtonState.Pressed;
            public bool PressedLeftButton => CheckLeftButton && Previous.LeftButton == ButtonState.Released;
            public bool PressedRightButton => CheckRightButton && Previous.RightButton == ButtonState.Released;
            public bool PressedMiddleButton => CheckMiddleButton && Previous.MiddleButton == ButtonState.Released;
            public bool ReleasedLeftButton => !CheckLeftButton && Previous.LeftButton == ButtonState.Pressed;
            public bool ReleasedRightButton => !CheckRightButton && Previous.RightButton == ButtonState.Pressed;
            public bool ReleasedMiddleButton => !CheckMiddleButton && Previous.MiddleButton == ButtonState.Pressed;
        }

        public class KeyboardData {
            public KeyboardState Previous;
            public KeyboardState Current;

            public bool Check(Keys key) => Current.IsKeyDown(key);
            public bool Pressed(Keys key) => Current.IsKeyDown(key) && Previous.IsKeyUp(key);
            public bool Released(Keys key) => Current.IsKeyUp(key) && Previous.IsKeyDown(key);
        }
    }

    public abstract class VirtualInput {
        public enum OverlapBehaviors { CancelOut }

        public VirtualInput() {
            MInput.VirtualInputs.Add(this);
        }

        public abstract void Update();

        public abstract class Node {
            public virtual void Update() {
            }
        }

        // With CancelOut, opposite keys held together give 0.
        protected static float KeyAxis(Keys negative, Keys positive) {
            return (MInput.Keyboard.Check(positive) ? 1 : 0) - (MInput.Keyboard.Check(negative) ? 1 : 0);
        }
    }

    /// <summary>
    /// A virtual input made of nodes, each updated every frame.
    /// </summary>
    public abstract class VirtualInput<TNode> : VirtualInput where TNode : VirtualInput.Node {
        public List<TNode> Nodes;

        public VirtualInput(TNode[] nodes) {
            Nodes = nodes.ToList();
        }

        public override void Update() {
            Nodes.ForEach(node => node.Update());
        }
    }

    public class VirtualJoystick : VirtualInput<VirtualJoystick.Node> {
        public VirtualJoystick(params Node[] nodes) : base(nodes) {
        }

        public Vector2 Value => Nodes.Select(node => node.Value).FirstOrDefault(value => value != Vector2.Zero);

        public new abstract class Node : VirtualInput.Node {
            public abstract Vector2 Value { get; }
        }

        public class KeyboardKeys : Node {
            public Keys Left, Right, Up, Down;

            /// <summary>
            /// This stub ignores the overlap behaviour and always cancels out, which is what
            /// Monocle does for CancelOut.
            /// </summary>
            public KeyboardKeys(OverlapBehaviors overlapBehavior, Keys left, Keys right, Keys up, Keys down) {
                Left = left;
                Right = right;
                Up = up;
                Down = down;
            }

            public override Vector2 Value => new Vector2(KeyAxis(Left, Right), KeyAxis(Up, Down));
        }
    }

    public class VirtualAxis : VirtualInput<VirtualAxis.Node> {
        public VirtualAxis(params Node[] nodes) : base(nodes) {
        }

        public float Value => Nodes.Select(node => node.Value).FirstOrDefault(value => value != 0);

        public new abstract class Node : VirtualInput.Node {
            public abstract float Value { get; }
        }

        public class KeyboardKeys : Node {
            public Keys Negative, Positive;

            public KeyboardKeys(OverlapBehaviors overlapBehavior, Keys negative, Keys positive) {
                Negative = negative;
                Positive = positive;
            }

            public override float Value => KeyAxis(Negative, Positive);
        }
    }

    public class VirtualButton : VirtualInput<VirtualButton.Node> {
        public VirtualButton(params Node[] nodes) : base(nodes) {
        }

        public bool Check => Nodes.Any(node => node.Check);
        /// <summary>
        /// This stub has no press buffer, so Pressed holds only on the frame a key goes down,
        /// whereas Monocle's VirtualButton can keep it true for a buffer time.
        /// </summary>
        public bool Pressed => Nodes.Any(node => node.Pressed);
        public bool Released => Nodes.Any(node => node.Released);

        public new abstract class Node : VirtualInput.Node {
            public abstract bool Check { get; }
            public abstract bool Pressed { get; }
            public abstract bool Released { get; }
        }

        public class KeyboardKey : Node {
            public Keys Key;

            public KeyboardKey(Keys key) {
                Key = key;
            }

            public override bool Check => MInput.Keyboard.Check(Key);
            public override bool Pressed => MInput.Keyboard.Pressed(Key);
            public override bool Released => MInput.Keyboard.Released(Key);
        }
    }

    public class Entity {
        public Vector2 Position;
        public int Depth;
        public Scene Scene;

        public Entity(Vector2 position) {
            Position = position;
        }

        public virtual void Render() {
        }
    }

    public class Scene {
        public List<Entity> Entities = new List<Entity>();
        public Tracker Tracker;
        public bool Paused;

        public Scene() {
            Tracker = new Tracker(Entities);
        }

        public void Add(Entity entity) {
            // This stub adds the entity at once, whereas Monocle's Scene queues it until its
            // entity list next updates.
            Entities.Add(entity);
            entity.Scene = this;
        }
    }

    public class Tracker {
        private List<Entity> entities;

        public Tracker(List<Entity> entities) {
            this.entities = entities;
        }

        public T GetEntity<T>() where T : Entity {
            // This stub scans every entity of the type, subclasses included, whereas Monocle's
            // Tracker answers only for tracked types from its own lists.
            return entities.OfType<T>().FirstOrDefault();
        }
    }

    public class StateMachine {
        /// <summary>
        /// This is a plain field in this stub, whereas in Monocle setting State runs the old
        /// state's end and the new state's begin callbacks.
        /// </summary>
        public int State;
    }

    public class Sprite {
        public Entity Entity;

        /// <summary>
        /// In this stub this is only the entity's position, whereas Monocle also adds the
        /// component's own offset.
        /// </summary>
        public Vector2 RenderPosition => Entity.Position;
    }

    /// <summary>
    /// Renderer stand-in: drawing records what was drawn.
    /// </summary>
    public class MTexture {
        public static List<(string Texture, Vector2 Position, Color Color, float Scale, float Rotation)> Drawn = new List<(string, Vector2, Color, float, float)>();

        public string Path;

        public MTexture(string path) {
            Path = path;
        }

        public void DrawCentered(Vector2 position, Color color, float scale, float rotation) {
            Drawn.Add((Path, position, color, scale, rotation));
        }
    }

    public class Atlas {
        private string directory;

        public Atlas(string directory) {
            this.directory = directory;
        }

        /// <summary>
        /// Serves a texture only where its PNG is shipped.
        /// </summary>
        public MTexture this[string id] {
            get {
                if (!File.Exists(System.IO.Path.Combine(directory, id + ".png"))) {
                    throw new FileNotFoundException("No texture " + id + " in " + directory);
                }
                return new MTexture(id);
            }
        }
    }
}
