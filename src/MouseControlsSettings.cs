/*
 * Holds the saved options and builds their menu entries, keeping the entries enabled or disabled
 * in step with each other. The scheme is stored as its display name, and ControlSchemeOption turns
 * it back into an index into ControlSchemeNames, the number the module compares against Globals
 * values. The TextMenu items are kept in ignored properties so one entry's change handler can set
 * another entry's index and Disabled flag. controlSchemeChanged drives the others when the scheme
 * crosses into or out of the default. The sensitivity handler writes its value straight into the
 * shared Mouse nodes.
 */
using Celeste;
using System;
using System.Collections.Generic;
using System.Linq;
using YamlDotNet.Serialization;

namespace Celeste.Mod.MouseControls {
    [SettingName("Advanced Feather Controls")]
    public class MouseControlsSettings : EverestModuleSettings {
        /// <summary>
        /// The list order sets the index that ControlSchemeOption returns. The first name is the
        /// value for new settings.
        /// </summary>
        private static readonly List<string> ControlSchemeNames = new List<string>() {
            "Default Controls",
            "Mouse And Keys",
            "Mouse Only"
        };

        /// <summary>
        /// Saved as the display name. A saved name missing from ControlSchemeNames makes
        /// ControlSchemeOption -1.
        /// </summary>
        [SettingName("Control Scheme")]
        [YamlMember(Alias = "Control_Scheme_Option_Name")]
        public string ControlScheme { get; protected set; } = ControlSchemeNames.First();

        /// <summary>
        /// The menu item for IndicatorDisplay, kept out of the generated menu and the save file.
        /// The other Option properties follow the same pattern.
        /// </summary>
        [SettingIgnore]
        [YamlIgnore]
        public TextMenu.OnOff IndicatorDisplayOption { get; protected set; }
        [SettingName("Show Indicator")]
        [YamlMember(Alias = "Display_Indicator")]
        public bool IndicatorDisplay { get; protected set; } = false;

        [SettingIgnore]
        [YamlIgnore]
        public TextMenu.OnOff FeatherMouseOption { get; protected set; }
        [SettingInGame(false)]
        [YamlMember(Alias = "Feather_Mouse_Control")]
        public bool FeatherMouse { get; protected set; } = false;

        [SettingIgnore]
        [YamlIgnore]
        public TextMenu.OnOff MouseGliderMoveYOption { get; protected set; }
        [SettingInGame(false)]
        [YamlMember(Alias = "Mouse_Jellyfish_Controls")]
        public bool MouseGliderMoveY { get; protected set; } = false;

        [SettingIgnore]
        [YamlIgnore]
        public TextMenu.Slider MouseSensitivityOption { get; protected set; }

        /// <summary>
        /// Twenty labels from "10%" to "200%". Index i stands for a sensitivity of (i + 1) / 10.
        /// </summary>
        private static readonly List<string> MouseSensitivityStrings = Enumerable.Range(1, 20).Select(intValue => intValue.ToString() + "0%").ToList();
        [YamlMember(Alias = "Mouse_Sensitivity")]
        public string MouseSensitivity { get; protected set; } = "100%";
        /// <summary>
        /// Static. It is set when the scheme entry is built and after each change, so
        /// controlSchemeChanged can tell a move out of the default scheme from a move between two
        /// mouse schemes.
        /// </summary>
        private static int previousControlScheme;

        [SettingIgnore]
        [YamlMember(Alias = "Control_Scheme_Option")]
        public int ControlSchemeOption => ControlSchemeNames.IndexOf(ControlScheme);

        public void CreateControlSchemeEntry(TextMenu menu, bool inGame) {
            if (!inGame) {
                menu.Add(new TextMenu.Slider("Control Scheme", index => ControlSchemeNames[index], 0, ControlSchemeNames.Count() - 1, ControlSchemeNames.IndexOf(ControlScheme)).Change(index => controlSchemeChanged(index)));
                previousControlScheme = ControlSchemeNames.IndexOf(ControlScheme);
            }
        }

        private void controlSchemeChanged(int index) {
            ControlScheme = ControlSchemeNames[index];
            // Only on leaving the default scheme: feather mouse is switched off and locked, while
            // jellyfish control and the indicator are switched on. A move between two non-default
            // schemes reaches neither branch and only updates the name.
            if (index != Globals.DEFAULT_CONTROL && previousControlScheme == Globals.DEFAULT_CONTROL) {
                // Null checks are needed because these two entries are built only outside the
                // game.
                if (FeatherMouseOption != null) {
                    FeatherMouseOption.Index = Globals.OFF;
                    FeatherMouseOption.Disabled = true;
                    // updateIndicator is false because the indicator is set just below.
                    featherMouseChanged(false, false);
                }
                if (MouseGliderMoveYOption != null) {
                    MouseGliderMoveYOption.Index = Globals.ON;
                    MouseGliderMoveYOption.Disabled = false;
                    MouseGliderMoveY = true;
                }
                IndicatorDisplayOption.Index = Globals.ON;
                IndicatorDisplayOption.Disabled = false;
                indicatorDisplayChanged(true);
                MouseSensitivityOption.Disabled = false;
            }
            else if (index == Globals.DEFAULT_CONTROL) {
                FeatherMouseOption.Disabled = false;
                MouseGliderMoveYOption.Disabled = true;
                if (FeatherMouseOption.Index == Globals.OFF) {
                    IndicatorDisplayOption.Disabled = true;
                }
                IndicatorDisplayOption.Index = Globals.OFF;
                indicatorDisplayChanged(false);
                MouseSensitivityOption.Disabled = true;
            }
            previousControlScheme = index;
        }

        public void CreateIndicatorDisplayEntry(TextMenu menu, bool inGame) {
            menu.Add(IndicatorDisplayOption = new TextMenu.OnOff("Show Indicator", IndicatorDisplay));
            IndicatorDisplayOption.Change(enabled => indicatorDisplayChanged(enabled));
            // Locked when nothing would show it, meaning the default scheme with feather mouse
            // off.
            IndicatorDisplayOption.Disabled = !FeatherMouse && ControlSchemeOption == Globals.DEFAULT_CONTROL;
        }

        private void indicatorDisplayChanged(bool enabled) {
            IndicatorDisplay = enabled;
        }

        public void CreateFeatherMouseEntry(TextMenu menu, bool inGame) {
            if (!inGame) {
                menu.Add(FeatherMouseOption = new TextMenu.OnOff("Mouse Feather Controls", FeatherMouse));
                FeatherMouseOption.Change(enabled => featherMouseChanged(enabled, true));
                FeatherMouseOption.Disabled = inGame || ControlSchemeOption != Globals.DEFAULT_CONTROL;
            }
        }

        private void featherMouseChanged(bool enabled, bool updateIndicator) {
            FeatherMouse = enabled;
            if (updateIndicator) {
                // Turning feather mouse on or off sets the indicator to match.
                IndicatorDisplayOption.Index = enabled ? Globals.ON : Globals.OFF;
                indicatorDisplayChanged(enabled);
                // The indicator is locked only when feather mouse is off under the default scheme.
                if (!enabled && ControlSchemeOption == Globals.DEFAULT_CONTROL) {
                    IndicatorDisplayOption.Disabled = true;
                }
                else {
                    IndicatorDisplayOption.Disabled = false;
                }
            }
        }

        public void CreateMouseGliderMoveYEntry(TextMenu menu, bool inGame) {
            if (!inGame) {
                menu.Add(MouseGliderMoveYOption = new TextMenu.OnOff("Mouse Jellyfish Controls", MouseGliderMoveY));
                MouseGliderMoveYOption.Change(enabled => MouseGliderMoveY = enabled);
                MouseGliderMoveYOption.Disabled = inGame || ControlSchemeOption == Globals.DEFAULT_CONTROL;
            }
        }

        public void CreateMouseSensitivityEntry(TextMenu menu, bool inGame) {
            // Math.Max(0, ...) maps an unknown saved string to index 0.
            menu.Add(MouseSensitivityOption = new TextMenu.Slider("Mouse Sensitivity", index => MouseSensitivityStrings[index], 0, MouseSensitivityStrings.Count - 1, Math.Max(0, MouseSensitivityStrings.IndexOf(MouseSensitivity))));
            MouseSensitivityOption.Change(value => mouseSensitivityChanged(value));
            MouseSensitivityOption.Disabled = ControlSchemeOption == Globals.DEFAULT_CONTROL;
            // Applied when the entry is built, so the Mouse nodes get the saved value even if the
            // slider never moves. An unknown string is rewritten to "10%" here.
            mouseSensitivityChanged(Math.Max(0, MouseSensitivityStrings.IndexOf(MouseSensitivity)));
        }

        private void mouseSensitivityChanged(int index) {
            MouseSensitivity = MouseSensitivityStrings[index];
            // Index 9 ("100%") gives 1.0, index 0 gives 0.1, and index 19 gives 2.0.
            float sensitivity = (index+1) / 10f;
            Mouse.MouseJoystick.Sensitivity = sensitivity;
            Mouse.MouseX.Sensitivity = sensitivity;
            // MouseGliderMoveY is not updated here, so it keeps its own sensitivity.
            Mouse.MouseY.Sensitivity = sensitivity;
        }
    }
}
