// Plays the mod loader's and the game's part: starts the mod, shows its options and saves them.
using System;
using System.IO;
using Celeste;
using Celeste.Mod.MouseControls;

new Celeste.Celeste();
Input.Initialize();
var module = new MouseControlsModule();
module.LoadSettings();
module.Load();
module.LoadContent(true);

var menu = new TextMenu();
module.CreateModMenuSection(menu, false);
PrintMenu("Options menu:");
menu.Items[0].RightPressed();
PrintMenu("After pressing right on Control Scheme:");

module.SaveSettings();
Console.WriteLine("Saved " + module.SettingsPath + ":");
Console.Write(File.ReadAllText(module.SettingsPath));

void PrintMenu(string title) {
    Console.WriteLine(title);
    foreach (TextMenu.Item item in menu.Items) {
        Console.WriteLine($"  {item.Label}: {item.ValueLabels[item.Index]}{(item.Disabled ? " (disabled)" : "")}");
    }
}
