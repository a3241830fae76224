/*
 * Shared integer constants: three control modes, an off/on pair, and one state number named for
 * starfly.
 */
namespace Celeste.Mod.MouseControls
{
    static class Globals
    {
        public const int DEFAULT_CONTROL = 0;
        public const int MOUSE_AND_KEYS_CONTROL = 1;
        public const int MOUSE_ONLY_CONTROL = 2;

        public const int OFF = 0;
        public const int ON = 1;

        public const int STATE_STARFLY = 19;
    }
}
