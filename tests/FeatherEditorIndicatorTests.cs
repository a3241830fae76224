/*
 * Checks, on the game and menu that HostTest starts, that feather flight and pausing add and
 * remove the mouse aim node, and that the map editor stops and restarts the mouse nodes. It also
 * checks that after Unload the hooked methods do only their own work, and where the aim indicator
 * is drawn and when it is not.
 */
using System.Linq;
using Celeste;
using Celeste.Editor;
using Monocle;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace MouseControls.Tests {
    public class FeatherEditorIndicatorTests : HostTest {
        [Fact]
        public void FeatherFlightAddsTheMouseAimOnceUntilItEnds() {
            Entry("Mouse Feather Controls").RightPressed();
            Level level = StartLevel(0);
            Player player = level.Tracker.GetEntity<Player>();
            Assert.True(player.StartStarFly());
            Assert.Equal(Player.StStarFly, player.StateMachine.State);
            // A second start while already flying must not add another node, so the count stays 1.
            player.StartStarFly();
            Assert.Equal(1, MouseAimNodes());

            level.Pause();
            Assert.Equal(0, MouseAimNodes());
            level.EndPauseEffects();
            Assert.Equal(1, MouseAimNodes());

            player.StarFlyEnd();
            Assert.Equal(0, MouseAimNodes());
            Assert.Equal(Player.StNormal, player.StateMachine.State);
        }

        [Fact]
        public void MapEditorStopsAndStartsTheControls() {
            StartLevel(1);
            var editor = new MapEditor();
            editor.GainFocus();
            Assert.Equal(0, MouseNodes());
            editor.LoadLevel(new LevelTemplate(), Vector2.Zero);
            Assert.Equal(1, MouseAimNodes());
            editor.Update();
            Assert.Equal(0, MouseNodes());

            // ESC back into a session starts them again.
            SaveData.Instance.CurrentSession_Safe = new Session();
            Frame(0, 0, key: Keys.Escape);
            editor.Update();
            // This is reset because the game's state is static and is seen by the tests that
            // follow.
            SaveData.Instance.CurrentSession_Safe = null;
            Assert.Equal(1, MouseAimNodes());
        }

        [Fact]
        public void AfterUnloadTheHookedMethodsRunTheirOwnBodiesOnly() {
            Entry("Mouse Feather Controls").RightPressed();
            Module.Unload();
            Level level = StartLevel(0);
            // With the module unloaded, loading a level adds no indicator, and the hooked methods
            // still have their own effects: the state changes and EndPauseEffects unpauses.
            Assert.Empty(level.Entities.OfType<Celeste.Mod.MouseControls.MouseControlsModule.MouseIndicator>());
            Player player = level.Tracker.GetEntity<Player>();
            Assert.True(player.StartStarFly());
            Assert.Equal(Player.StStarFly, player.StateMachine.State);
            Assert.Equal(0, MouseAimNodes());
            level.Pause();
            level.EndPauseEffects();
            Assert.False(level.Paused);
            Assert.Equal(0, MouseAimNodes());
        }

        [Fact]
        public void IndicatorDrawsAlongTheAimAboveThePlayer() {
            Level level = StartLevel(1);
            MTexture.Drawn.Clear();
            level.Render();
            var drawn = Assert.Single(MTexture.Drawn);
            Assert.Equal("objects/joystickindicator00", drawn.Texture);
            // The player stands at (100, 120). The constructor left the cursor at the centre, and
            // the idle texture is drawn 4 px above the player.
            Assert.Equal(new Vector2(100, 116), drawn.Position);

            // With the cursor 1000 px right of centre, the arrow sits 25 px right of the first
            // draw point with rotation 0, the angle of an aim pointing right.
            Frame(1000, 0);
            MTexture.Drawn.Clear();
            level.Render();
            drawn = Assert.Single(MTexture.Drawn);
            Assert.Equal("objects/joystickarrow00", drawn.Texture);
            Assert.Equal(125, drawn.Position.X, 3);
            Assert.Equal(116, drawn.Position.Y, 3);
            Assert.Equal(0, drawn.Rotation, 3);

            MTexture.Drawn.Clear();
            level.Pause();
            level.Render();
            level.EndPauseEffects();
            Entry("Show Indicator").LeftPressed();
            level.Render();
            // Neither render drew anything: the first ran while paused, the second after Show
            // Indicator went one step left.
            Assert.Empty(MTexture.Drawn);
        }
    }
}
