using umw;

namespace FENNOVEL
{
    /// <summary>
    /// Shared volume limits and joypad bindings, which ReadSetting overwrites from the settings
    /// file.
    /// </summary>
    static class Option
    {
        public static float MaxSEVolume = 0.4f;
        public static float MaxBGMVolume = 40;
        public static KeySet JoyPadKeySet=new KeySet();
    }
}
