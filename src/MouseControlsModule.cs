/*
 * Ties the node switching in Mouse to game and editor events, according to the saved settings.
 * Load subscribes the level, pause, map editor and feather hooks, and Unload removes the same set.
 * StartControls puts mouse nodes in when a non-default scheme is chosen and, for
 * MOUSE_ONLY_CONTROL, takes keyboard nodes out; StopControls reverses this on level exit and while
 * the map editor runs. Under the default scheme, FeatherMouse adds the mouse joystick to Aim only
 * between StartStarFly and StarFlyEnd, and the pause handlers take it out and put it back. A
 * nested entity draws an aim marker beside the player.
 */
using System;
using Celeste.Mod;
using On.Celeste.Editor;
using Monocle;
using Microsoft.Xna.Framework;
using MonoMod.RuntimeDetour;

namespace Celeste.Mod.MouseControls {
    using Celeste = global::Celeste;
    public class MouseControlsModule : EverestModule {

        /// <summary>
        /// Set by the constructor. MouseSettings and the nested indicator read it, so both need a
        /// constructed module.
        /// </summary>
        public static MouseControlsModule Instance;

        public override Type SettingsType => typeof(MouseControlsSettings);
        /// <summary>
        /// Casts the base settings object to the type that SettingsType declares.
        /// </summary>
        public static MouseControlsSettings MouseSettings => (MouseControlsSettings) Instance._Settings;

        private static MTexture JoystickIndicator;
        private static MTexture JoystickArrow;

        public MouseControlsModule() {
            Instance = this;
        }

        public override void Load() {
            Everest.Events.Level.OnLoadLevel += Level_OnLoadLevel;
            Everest.Events.Level.OnExit += Level_OnExit;
            MapEditor.GainFocus += MapEditor_GainFocus;
            MapEditor.LoadLevel += MapEditor_LoadLevel;
            MapEditor.Update += MapEditor_Update;
            Everest.Events.Level.OnPause += Level_OnPause;
            On.Celeste.Level.EndPauseEffects += Level_EndPauseEffects;
            On.Celeste.Player.StartStarFly += StartStarFly;
            On.Celeste.Player.StarFlyEnd += StarFlyEnd;
        }

        public override void LoadContent(bool firstLoad) {
            // Looked up on each content load and shared statically by every MouseIndicator, whose
            // Render draws with them.
            JoystickIndicator = GFX.Game["objects/joystickindicator00"];
            JoystickArrow = GFX.Game["objects/joystickarrow00"];
        }

        public override void Unload() {
            Everest.Events.Level.OnLoadLevel -= Level_OnLoadLevel;
            Everest.Events.Level.OnExit -= Level_OnExit;
            MapEditor.GainFocus -= MapEditor_GainFocus;
            MapEditor.LoadLevel -= MapEditor_LoadLevel;
            MapEditor.Update -= MapEditor_Update;
            Everest.Events.Level.OnPause -= Level_OnPause;
            On.Celeste.Level.EndPauseEffects -= Level_EndPauseEffects;
            On.Celeste.Player.StartStarFly -= StartStarFly;
            On.Celeste.Player.StarFlyEnd -= StarFlyEnd;
        }


        public void StartControls() {

            // The default scheme adds nothing here. FeatherMouse handles its own joystick in the
            // star-fly hooks.
            if (MouseSettings.ControlSchemeOption != Globals.DEFAULT_CONTROL) {
                Mouse.EnableMouseX(true);
                Mouse.EnableMouseY(true);
                Mouse.EnableMouseJoystick(true);
                Mouse.EnableMouseControls(true);
                // GliderMoveY gets the mouse only when that setting is on.
                if (MouseSettings.MouseGliderMoveY) {
                    Mouse.EnableMouseGliderMoveY(true);
                }
                if (MouseSettings.ControlSchemeOption == Globals.MOUSE_ONLY_CONTROL) {
                    Mouse.EnableKeyboardAxis(false);
                    Mouse.EnableKeyboardJoystick(false);
                    Mouse.EnableKeyboardControls(false);
                }
            }
        }
        public void StopControls() {
            // FeatherMouse is included so the default-scheme feather joystick is also taken out,
            // for example on leaving a level mid flight.
            if (MouseSettings.ControlSchemeOption != Globals.DEFAULT_CONTROL || MouseSettings.FeatherMouse) {
                // Read before EnableMouseControls(false) removes MouseJump; after that the check
                // would always be false.
                bool mouseControls = Input.Jump.Nodes.Contains(Mouse.MouseJump);
                Mouse.EnableMouseX(false);
                Mouse.EnableMouseY(false);
                Mouse.EnableMouseJoystick(false);
                Mouse.EnableMouseControls(false);
                // Runs whether or not the glider node was added. RemoveAll on a list without a
                // match changes nothing.
                Mouse.EnableMouseGliderMoveY(false);
                // Restores keyboard nodes only for scheme 2 and only while StartControls' mouse
                // buttons are in, mirroring StartControls, so a call each editor frame adds no
                // second set; if the scheme changed in between, they are not restored.
                if (MouseSettings.ControlSchemeOption == Globals.MOUSE_ONLY_CONTROL && mouseControls) {
                    Mouse.EnableKeyboardAxis(true);
                    Mouse.EnableKeyboardJoystick(true);
                    Mouse.EnableKeyboardControls(true);
                }
            }
        }

        public void Level_OnLoadLevel(Level level, Player.IntroTypes playerIntro, bool isFromLoader) {
            // Calls with isFromLoader false skip StartControls, so later loads in the same session
            // don't add a second set of nodes.
            if (isFromLoader)
                StartControls();
            // An indicator entity is added on every call, independent of isFromLoader.
            level.Add(new MouseIndicator(Vector2.Zero));
        }
        public void Level_OnExit(Level level, LevelExit exit, LevelExit.Mode mode, Session session, HiresSnow snow) {
            StopControls();
        }

        private void MapEditor_GainFocus(MapEditor.orig_GainFocus orig, Celeste.Editor.MapEditor self) {
            // Runs before orig, so mouse nodes are out by the time the editor takes focus.
            StopControls();
            orig(self);
        }

        private void MapEditor_LoadLevel(MapEditor.orig_LoadLevel orig, Celeste.Editor.MapEditor self, Celeste.Editor.LevelTemplate level, Vector2 at) {
            // Mouse nodes go back in before orig loads the chosen level from the editor.
            StartControls();
            orig(self, level, at);
        }

        private void MapEditor_Update(MapEditor.orig_Update orig, Celeste.Editor.MapEditor self) {
            // ESC or MenuCancel with an active session counts as returning to play, so controls
            // start. Every other editor frame runs StopControls.
            if ((Input.ESC.Pressed || Input.MenuCancel.Pressed) && SaveData.Instance.CurrentSession_Safe != null) {
                StartControls();
            }
            else
                StopControls();
            orig(self);
        }

        private void Level_OnPause(Level level, int startIndex, bool minimal, bool quickReset) {
            var player = level.Tracker.GetEntity<Player>();
            // && binds tighter than ||, so this reads: any non-default scheme, or FeatherMouse
            // while the player is in StStarFly. Under the default scheme the joystick is only in
            // Aim during star fly, so only then is there one to remove.
            if (MouseSettings.ControlSchemeOption != Globals.DEFAULT_CONTROL || MouseSettings.FeatherMouse && player != null && player.StateMachine.State == Player.StStarFly) {
                Mouse.EnableMouseJoystick(false);
            }
        }

        public bool StartStarFly(On.Celeste.Player.orig_StartStarFly orig, Player self) {
            if (MouseSettings.ControlSchemeOption == Globals.DEFAULT_CONTROL) {
                // Runs before orig. The state check skips adding when the player is already in
                // StStarFly, as when another feather is taken mid flight, since Aim would
                // otherwise hold two MouseJoystick nodes.
                if (MouseSettings.FeatherMouse && self.StateMachine.State != Player.StStarFly) {
                    Mouse.EnableMouseJoystick(true);
                }
            }
            return orig(self);
        }

        public void StarFlyEnd(On.Celeste.Player.orig_StarFlyEnd orig, Player self) {
            // Only the default scheme removes it here. Other schemes keep the joystick in Aim from
            // StartControls.
            if (MouseSettings.ControlSchemeOption == Globals.DEFAULT_CONTROL && MouseSettings.FeatherMouse) {
                Mouse.EnableMouseJoystick(false);
            }
            orig(self);
        }

        public void Level_EndPauseEffects(On.Celeste.Level.orig_EndPauseEffects orig, Level self) {
            var player = self.Tracker.GetEntity<Player>();
            // Same condition as Level_OnPause, so the joystick removed at pause is put back when
            // the pause effects end.
            if (MouseSettings.ControlSchemeOption != Globals.DEFAULT_CONTROL || MouseSettings.FeatherMouse && player != null && player.StateMachine.State == Player.StStarFly) {
                Mouse.EnableMouseJoystick(true);
            }
            orig(self);
        }

        public class MouseIndicator : Entity {

            public MouseIndicator(Vector2 position) : base(position) {
                Depth = -10000;
            }

            public override void Render() {
                base.Render();

                Player player = Scene.Tracker.GetEntity<Player>();

                if (player == null || !MouseSettings.IndicatorDisplay || Scene.Paused) {
                    return;
                }

                // Drawn at any time under a mouse scheme, but under the default scheme only in
                // star fly. In both cases it is drawn only while the player is in control and time
                // is not paused.
                if (MouseSettings.ControlSchemeOption != Globals.DEFAULT_CONTROL || player.StateMachine.State == Player.StStarFly) {
                    if (player.InControl && !player.TimePaused) {
                        Vector2 aim = Input.Aim.Value;
                        Vector2 lastAim = Input.LastAim;

                        // Here aim.Length() is 0, so both offset terms vanish and the marker sits
                        // at (0, -4) from the sprite, whatever LastAim points to.
                        if (aim == Vector2.Zero) {
                            float angle = Calc.Angle(lastAim);
                            JoystickIndicator.DrawCentered(player.Sprite.RenderPosition + new Vector2((float) Math.Cos(angle) * aim.Length() * 25f, (float) Math.Sin(angle) * aim.Length() * 20f - 4f), Color.White, 1f, Calc.Angle(aim));
                        }
                        else {
                            // The offset is the aim direction times its length times 25, shifted
                            // by -4 on y. Aim (1, 0) gives (25, -4), and aim (0, 0.5) gives (0,
                            // 8.5).
                            float angle = Calc.Angle(aim);
                            JoystickArrow.DrawCentered(player.Sprite.RenderPosition + new Vector2((float) Math.Cos(angle) * aim.Length() * 25f, (float) Math.Sin(angle) * aim.Length() * 25f - 4f), Color.White, 1f, Calc.Angle(aim));
                        }
                    }
                }
            }
        }
    }
}
