/*
 * Drives the mod's options menu through the shared test helpers and checks how each step of an
 * entry changes the stored settings and the other entries. Entry finds an entry by its label, and
 * RightPressed or LeftPressed step it one value. The assertions then read Settings, each entry's
 * Disabled and Index, the mouse nodes' sensitivity, and the saved settings file.
 */
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.MouseControls;
using Xunit;

namespace MouseControls.Tests {
    public class MenuTests : HostTest {
        [Fact]
        public void TitleMenuHasFiveEntriesAndInGameMenuTwo() {
            Assert.Equal(new[] { "Control Scheme", "Show Indicator", "Mouse Feather Controls", "Mouse Jellyfish Controls", "Mouse Sensitivity" }, Menu.Items.Select(item => item.Label));
            var inGame = new TextMenu();
            // Passing true builds the in-game section, which keeps only the two entries that don't
            // change the control scheme.
            Module.CreateModMenuSection(inGame, true);
            Assert.Equal(new[] { "Show Indicator", "Mouse Sensitivity" }, inGame.Items.Select(item => item.Label));
        }

        [Fact]
        public void FeatherControlsTurnTheIndicatorOnAndOff() {
            // Turning feather controls on also turns the indicator on and enables its entry;
            // turning them off turns the indicator off and disables the entry again.
            Entry("Mouse Feather Controls").RightPressed();
            Assert.True(Settings.FeatherMouse);
            Assert.True(Settings.IndicatorDisplay);
            Assert.False(Entry("Show Indicator").Disabled);

            Entry("Mouse Feather Controls").LeftPressed();
            Assert.False(Settings.IndicatorDisplay);
            Assert.True(Entry("Show Indicator").Disabled);
        }

        [Fact]
        public void MouseSchemeForcesOptionsAndDefaultSchemeReversesThem() {
            // Feather controls are switched on first, so the test can see the mouse scheme (option
            // 1) force them off and disable their entry, while it turns on glider steering and the
            // indicator and enables the entries that only a mouse scheme uses.
            Entry("Mouse Feather Controls").RightPressed();
            Entry("Control Scheme").RightPressed();
            Assert.Equal(1, Settings.ControlSchemeOption);
            Assert.False(Settings.FeatherMouse);
            Assert.Equal(0, Entry("Mouse Feather Controls").Index);
            Assert.True(Entry("Mouse Feather Controls").Disabled);
            Assert.True(Settings.MouseGliderMoveY);
            Assert.False(Entry("Mouse Jellyfish Controls").Disabled);
            Assert.True(Settings.IndicatorDisplay);
            Assert.False(Entry("Show Indicator").Disabled);
            Assert.False(Entry("Mouse Sensitivity").Disabled);

            // Moving between the two mouse schemes leaves the options as they are.
            Entry("Show Indicator").LeftPressed();
            Entry("Control Scheme").RightPressed();
            Assert.Equal(2, Settings.ControlSchemeOption);
            Assert.False(Settings.IndicatorDisplay);

            // Two left steps go from 2 to 1 to 0. Back on the default scheme, feather controls are
            // enabled again and the mouse-only entries are disabled.
            Entry("Control Scheme").LeftPressed();
            Entry("Control Scheme").LeftPressed();
            Assert.Equal(0, Settings.ControlSchemeOption);
            Assert.False(Entry("Mouse Feather Controls").Disabled);
            Assert.True(Entry("Mouse Jellyfish Controls").Disabled);
            Assert.True(Entry("Show Indicator").Disabled);
            Assert.True(Entry("Mouse Sensitivity").Disabled);
        }

        [Fact]
        public void SensitivitySliderSetsTheMouseNodes() {
            Entry("Control Scheme").RightPressed();
            // One right step from the default of 100% gives 110%, and all three mouse nodes take
            // it as the factor 1.1.
            Entry("Mouse Sensitivity").RightPressed();
            Assert.Equal("110%", Settings.MouseSensitivity);
            Assert.Equal(1.1f, Mouse.MouseJoystick.Sensitivity, 4);
            Assert.Equal(1.1f, Mouse.MouseX.Sensitivity, 4);
            Assert.Equal(1.1f, Mouse.MouseY.Sensitivity, 4);
        }

        [Fact]
        public void SavedSettingsLoadBackUnderTheirAliases() {
            Entry("Control Scheme").RightPressed();
            Entry("Mouse Sensitivity").LeftPressed();
            // The YAML file stores the settings under underscored alias keys and the scheme under
            // its name. Loading it back restores that name and the options the scheme forced on.
            Module.SaveSettings();
            string yaml = File.ReadAllText(Module.SettingsPath);
            Assert.Contains("Control_Scheme_Option_Name: Mouse And Keys", yaml);
            Assert.Contains("Mouse_Sensitivity: 90%", yaml);

            Module.LoadSettings();
            Assert.Equal("Mouse And Keys", Settings.ControlScheme);
            Assert.True(Settings.IndicatorDisplay);
            Assert.True(Settings.MouseGliderMoveY);
            Assert.Equal("90%", Settings.MouseSensitivity);
        }
    }
}
