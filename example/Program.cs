// Plays the mod loader's and the game's part: starts the mod, shows its options and saves them, then plays a level with the mouse and draws the aim indicator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.MouseControls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;

// Constructing the game sets Engine.Width and Height to 320 and 180, which PlayFrame uses to put
// the cursor at (220, 90). Input.Initialize then clears every registered virtual input and builds
// the inputs anew from keyboard nodes.
new Celeste.Celeste();
Input.Initialize();
var module = new MouseControlsModule();
// This reads the YAML that SaveSettings below writes, whenever a previous run left that file, so a
// second run starts from the first run's choices.
module.LoadSettings();
module.Load();
module.LoadContent(true);

var menu = new TextMenu();
module.CreateModMenuSection(menu, false);
PrintMenu("Options menu:");
// This is the first entry in the order GetProperties gives. RightPressed moves its Index up by one
// and calls its change handler, unless the entry is disabled or already on its last value.
menu.Items[0].RightPressed();
PrintMenu("After pressing right on Control Scheme:");

module.SaveSettings();
Console.WriteLine("Saved " + module.SettingsPath + ":");
Console.Write(File.ReadAllText(module.SettingsPath));

var level = new Level();
level.Add(new Player(new Vector2(100, 120)));
level.LoadLevel(Player.IntroTypes.Respawn, true);
Console.WriteLine("Level loaded from the loader; the cursor 60 px right of centre, left button down:");
int wheel = 0;
// The mouse's previous state starts as the default one, so only frame 1 sees the cursor move and
// the left button go down; the other seven see both held.
for (int frame = 1; frame <= 8; frame++) {
    PlayFrame(ButtonState.Pressed);
}
Console.WriteLine("The wheel turned:");
// PlayFrame reads this local, so the next frame's WheelDelta is 120. That frame also releases the
// left button.
wheel += 120;
PlayFrame(ButtonState.Released);

level.Render();
foreach (var drawn in MTexture.Drawn) {
    Console.WriteLine($"Drawn: {drawn.Texture} at {drawn.Position}, rotation {drawn.Rotation}");
}

level.Pause();
Console.WriteLine("Paused; mouse aim in Aim: " + MouseAim());
level.EndPauseEffects();
Console.WriteLine("Pause ended; mouse aim in Aim: " + MouseAim());

new LevelExit(level, LevelExit.Mode.SaveAndQuit);
var inputs = new IEnumerable<object>[] { Input.Aim.Nodes, Input.MoveX.Nodes, Input.MoveY.Nodes, Input.GliderMoveY.Nodes, Input.Jump.Nodes, Input.Dash.Nodes, Input.Talk.Nodes, Input.Grab.Nodes };
Console.WriteLine("Level left; mouse nodes in the inputs: " + inputs.SelectMany(nodes => nodes).Count(node => node is VirtualMouse.MouseJoystick or VirtualMouse.MouseX or VirtualMouse.MouseY or VirtualMouse.MouseBtn));
module.Unload();

bool MouseAim() {
    return Input.Aim.Nodes.Any(node => node is VirtualMouse.MouseJoystick);
}

void PlayFrame(ButtonState left) {
    MInput.Update(new MouseState(Engine.Width / 2 + 60, Engine.Height / 2, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
    Console.WriteLine($"  Aim {Input.Aim.Value}, MoveX {Input.MoveX.Value}, MoveY {Input.MoveY.Value}, Jump {Input.Jump.Check}/{Input.Jump.Pressed}, Dash {Input.Dash.Check}/{Input.Dash.Pressed}, Grab {Input.Grab.Check}");
}

void PrintMenu(string title) {
    Console.WriteLine(title);
    foreach (TextMenu.Item item in menu.Items) {
        Console.WriteLine($"  {item.Label}: {item.ValueLabels[item.Index]}{(item.Disabled ? " (disabled)" : "")}");
    }
}
