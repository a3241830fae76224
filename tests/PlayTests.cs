/*
 * Starts levels under scheme 0 (default), 1 (mouse and keys) or 2 (mouse only), and feeds in
 * simulated frames of mouse motion, buttons, wheel and keys. The tests then read the game's Input
 * bindings and count their mouse nodes. Node counts are checked across room reloads, pausing,
 * leaving the level and opening the map editor, so that no node is lost or added twice.
 */
using System.Linq;
using Celeste;
using Celeste.Editor;
using Celeste.Mod.MouseControls;
using Monocle;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace MouseControls.Tests {
    public class PlayTests : HostTest {
        [Fact]
        public void LoaderStartsTheSchemeAndEveryLoadAddsAnIndicator() {
            Level level = StartLevel(1);
            Assert.Equal(1, MouseAimNodes());
            Assert.Single(level.Entities.OfType<MouseControlsModule.MouseIndicator>());

            // Reloading the room adds a second indicator entity but no second mouse aim node.
            level.LoadLevel(Player.IntroTypes.Respawn, false);
            Assert.Equal(1, MouseAimNodes());
            Assert.Equal(2, level.Entities.OfType<MouseControlsModule.MouseIndicator>().Count());
        }

        [Fact]
        public void DefaultSchemeAddsNoMouseNodes() {
            StartLevel(0);
            Assert.Equal(0, MouseNodes());
        }

        [Fact]
        public void MouseAndKeysSteersAndPresses() {
            StartLevel(1);
            // A left click presses Jump. Six moves of 60 add up to 360, which reads as an aim of
            // 0.6 on X. That is already enough to hold MoveX at 1.
            Frame(60, 0, left: true);
            Assert.True(Input.Jump.Pressed);
            for (int i = 0; i < 5; i++) {
                Frame(60, 0, left: true);
            }
            Assert.Equal(0.6f, Input.Aim.Value.X, 3);
            Assert.Equal(1, Input.MoveX.Value);
            Assert.Equal(0, Input.MoveY.Value);

            // Eight moves of 60 down give a Y of 0.8. Together with the X of 0.6, the aim has a
            // length of exactly 1, which drives both MoveY and GliderMoveY to 1.
            for (int i = 0; i < 8; i++) {
                Frame(0, 60);
            }
            Assert.Equal(1, Input.MoveY.Value);
            Assert.Equal(1, Input.GliderMoveY.Value);

            // Each input is checked on a frame of its own: a wheel step presses Dash, the middle
            // button holds Dash, the right button holds Talk and Grab together, and Space still
            // jumps because this scheme keeps the keyboard.
            Frame(0, 0, scroll: 120);
            Assert.True(Input.Dash.Pressed);
            Frame(0, 0, middle: true);
            Assert.True(Input.Dash.Check);
            Frame(0, 0, right: true);
            Assert.True(Input.Talk.Check && Input.Grab.Check);
            Frame(0, 0, key: Keys.Space);
            Assert.True(Input.Jump.Check);
        }

        [Fact]
        public void MouseOnlyTakesTheKeyboardOutUntilTheLevelEnds() {
            // The count is taken before the level starts, so the test can check that leaving the
            // level restores it.
            int aimNodes = Input.Aim.Nodes.Count;
            Level level = StartLevel(2);
            Frame(0, 0, key: Keys.Space);
            Assert.False(Input.Jump.Check);
            Assert.Single(Input.Aim.Nodes);

            // A room transition adds no second set of nodes.
            level.LoadLevel(Player.IntroTypes.Respawn, false);
            Assert.Single(Input.Aim.Nodes);
            Assert.Single(Input.Jump.Nodes);

            // Constructing the exit alone returns Aim to its count from before the level and makes
            // Space jump again.
            new LevelExit(level, LevelExit.Mode.SaveAndQuit);
            Assert.Equal(aimNodes, Input.Aim.Nodes.Count);
            Frame(0, 0, key: Keys.Space);
            Assert.True(Input.Jump.Check);

            // The map editor, open for frames, adds no second set of keyboard nodes.
            var editor = new MapEditor();
            editor.GainFocus();
            editor.Update();
            Assert.Equal(aimNodes, Input.Aim.Nodes.Count);
        }

        [Fact]
        public void PauseTakesTheMouseAimOutUntilItsEffectsEnd() {
            Level level = StartLevel(1);
            // The mouse aim node is gone during the pause and back once the pause effects end, by
            // which time the level is no longer paused.
            level.Pause();
            Assert.Equal(0, MouseAimNodes());
            level.EndPauseEffects();
            Assert.Equal(1, MouseAimNodes());
            Assert.False(level.Paused);
        }

        [Fact]
        public void LeavingTheLevelLeavesNoMouseNode() {
            Level level = StartLevel(1);
            Assert.True(MouseNodes() > 0);
            new LevelExit(level, LevelExit.Mode.SaveAndQuit);
            Assert.Equal(0, MouseNodes());
        }

        [Fact]
        public void SensitivityScalesOneMovement() {
            // The scheme step enables the sensitivity entry, which the default scheme disables.
            // Ten steps of 10% raise it from 100% to 200%, so three moves of 60 (180) count as 360
            // and give the same 0.6 as six unscaled moves.
            Entry("Control Scheme").RightPressed();
            for (int i = 0; i < 10; i++) {
                Entry("Mouse Sensitivity").RightPressed();
            }
            StartLevel(0);
            for (int i = 0; i < 3; i++) {
                Frame(60, 0);
            }
            Assert.Equal(0.6f, Input.Aim.Value.X, 3);
        }
    }
}
