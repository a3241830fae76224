// Stand-in for the mod loader: the module base class with its settings file and options menu, the settings attributes and the level events.
using System;
using System.IO;
using System.Reflection;
using YamlDotNet.Serialization;

namespace Celeste.Mod {
    public abstract class EverestModule {
        public EverestModuleSettings _Settings;

        public virtual Type SettingsType => null;

        public string SettingsPath => Path.Combine(AppContext.BaseDirectory, "Saves", GetType().Name + ".yaml");

        public abstract void Load();

        public virtual void LoadContent(bool firstLoad) {
        }

        public abstract void Unload();

        /// <summary>
        /// New settings, or the saved ones where the file exists; the YAML names are the properties' aliases.
        /// </summary>
        public void LoadSettings() {
            if (File.Exists(SettingsPath)) {
                IDeserializer deserializer = new DeserializerBuilder().IgnoreUnmatchedProperties().Build();
                _Settings = (EverestModuleSettings) deserializer.Deserialize(File.ReadAllText(SettingsPath), SettingsType);
            }
            else {
                _Settings = (EverestModuleSettings) Activator.CreateInstance(SettingsType);
            }
        }

        public void SaveSettings() {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, new SerializerBuilder().Build().Serialize(_Settings));
        }

        /// <summary>
        /// Each public settings property not marked SettingIgnore gets its entry from the settings' Create(Name)Entry method.
        /// </summary>
        public void CreateModMenuSection(TextMenu menu, bool inGame) {
            // In this stub only properties with a Create…Entry method get an entry, whereas
            // Everest builds default entries for plain bool, int and enum settings.
            foreach (PropertyInfo property in SettingsType.GetProperties()) {
                if (property.GetCustomAttribute<SettingIgnoreAttribute>() == null) {
                    SettingsType.GetMethod("Create" + property.Name + "Entry")?.Invoke(_Settings, new object[] { menu, inGame });
                }
            }
        }
    }

    public class EverestModuleSettings {
    }

    public class SettingNameAttribute : Attribute {
        /// <summary>
        /// In this stub the name is dropped, whereas Everest uses it as the dialog key for the
        /// option's label.
        /// </summary>
        public SettingNameAttribute(string name) {
        }
    }

    public class SettingIgnoreAttribute : Attribute {
    }

    public class SettingInGameAttribute : Attribute {
        public SettingInGameAttribute(bool inGame) {
        }
    }

    public static class Everest {
        public static class Events {
            public static class Level {
                public static event Action<global::Celeste.Level, Player.IntroTypes, bool> OnLoadLevel;
                public static event Action<global::Celeste.Level, LevelExit, LevelExit.Mode, Session, HiresSnow> OnExit;
                public static event Action<global::Celeste.Level, int, bool, bool> OnPause;

                internal static void LoadLevel(global::Celeste.Level level, Player.IntroTypes playerIntro, bool isFromLoader) => OnLoadLevel?.Invoke(level, playerIntro, isFromLoader);
                internal static void Exit(global::Celeste.Level level, LevelExit exit, LevelExit.Mode mode, Session session, HiresSnow snow) => OnExit?.Invoke(level, exit, mode, session, snow);
                internal static void Pause(global::Celeste.Level level, int startIndex, bool minimal, bool quickReset) => OnPause?.Invoke(level, startIndex, minimal, quickReset);
            }
        }
    }
}
