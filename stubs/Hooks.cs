// Stand-in for the mod loader's generated On.* hook classes: each handler added to an event wraps the method's own body, the last one added outermost.
using System;
using Microsoft.Xna.Framework;

namespace On.Celeste {
    internal static class Hooks {
        /// <summary>
        /// This stub composes the current handlers around body at each call of the stub method,
        /// whereas MonoMod's hooks patch the method itself.
        /// </summary>
        public static T Wrap<T>(Delegate handlers, T body, Func<Delegate, T, T> wrap) {
            foreach (Delegate handler in handlers?.GetInvocationList() ?? []) {
                body = wrap(handler, body);
            }
            return body;
        }
    }

    public static class Player {
        public delegate bool orig_StartStarFly(global::Celeste.Player self);
        public delegate bool hook_StartStarFly(orig_StartStarFly orig, global::Celeste.Player self);
        public delegate void orig_StarFlyEnd(global::Celeste.Player self);
        public delegate void hook_StarFlyEnd(orig_StarFlyEnd orig, global::Celeste.Player self);

        public static event hook_StartStarFly StartStarFly;
        public static event hook_StarFlyEnd StarFlyEnd;

        internal static orig_StartStarFly WrapStartStarFly(orig_StartStarFly body) => Hooks.Wrap(StartStarFly, body, (hook, orig) => self => ((hook_StartStarFly) hook)(orig, self));
        internal static orig_StarFlyEnd WrapStarFlyEnd(orig_StarFlyEnd body) => Hooks.Wrap(StarFlyEnd, body, (hook, orig) => self => ((hook_StarFlyEnd) hook)(orig, self));
    }

    public static class Level {
        public delegate void orig_EndPauseEffects(global::Celeste.Level self);
        public delegate void hook_EndPauseEffects(orig_EndPauseEffects orig, global::Celeste.Level self);

        public static event hook_EndPauseEffects EndPauseEffects;

        internal static orig_EndPauseEffects WrapEndPauseEffects(orig_EndPauseEffects body) => Hooks.Wrap(EndPauseEffects, body, (hook, orig) => self => ((hook_EndPauseEffects) hook)(orig, self));
    }
}

namespace On.Celeste.Editor {
    using global::Celeste.Editor;

    public static class MapEditor {
        public delegate void orig_GainFocus(global::Celeste.Editor.MapEditor self);
        public delegate void hook_GainFocus(orig_GainFocus orig, global::Celeste.Editor.MapEditor self);
        public delegate void orig_LoadLevel(global::Celeste.Editor.MapEditor self, LevelTemplate level, Vector2 at);
        public delegate void hook_LoadLevel(orig_LoadLevel orig, global::Celeste.Editor.MapEditor self, LevelTemplate level, Vector2 at);
        public delegate void orig_Update(global::Celeste.Editor.MapEditor self);
        public delegate void hook_Update(orig_Update orig, global::Celeste.Editor.MapEditor self);

        public static event hook_GainFocus GainFocus;
        public static event hook_LoadLevel LoadLevel;
        public static event hook_Update Update;

        internal static orig_GainFocus WrapGainFocus(orig_GainFocus body) => Hooks.Wrap(GainFocus, body, (hook, orig) => self => ((hook_GainFocus) hook)(orig, self));
        internal static orig_LoadLevel WrapLoadLevel(orig_LoadLevel body) => Hooks.Wrap(LoadLevel, body, (hook, orig) => (self, level, at) => ((hook_LoadLevel) hook)(orig, self, level, at));
        internal static orig_Update WrapUpdate(orig_Update body) => Hooks.Wrap(Update, body, (hook, orig) => self => ((hook_Update) hook)(orig, self));
    }
}
