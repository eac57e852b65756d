// Stand-in for the maker's engine "umw" (absent from this repository): textures, fonts, sounds, effects and
// the game's file access. No art, sound or effect file is read and nothing is heard: a texture keeps the
// name of its file (the window labels its boxes with it), sounds are silent, an effect "plays"
// for EffectFrames frames. FileManager opens the game's data files under the root folder beside the exe.
using System.IO;

namespace umw
{
    public class Texture
    {
        public readonly string FileName;

        internal Texture(string fileName)
        {
            FileName = fileName;
        }
    }

    public class Font
    {
        internal Font() { }
    }

    public static class GraphicsManager
    {
        public static Texture CreateTexture(string path)
        {
            return new Texture(path);
        }

        public static Font CreateFont(string path)
        {
            return new Font();
        }
    }

    public static class SoundManager
    {
        public static float MasterVolume { get; set; }

        public static StaticSound CreateStaticSound(string path, int count, float volume, bool loop = false)
        {
            return new StaticSound();
        }

        public static StreamSound CreateStreamSound(string path, int count)
        {
            return new StreamSound();
        }
    }

    public class StaticSound
    {
        public void Play() { }
        public void Play(bool loop) { }
    }

    public class StreamSound
    {
        public void SetLoop(float start, float end) { }
        public void Play(int loops) { }
        public void SetVolume(float volume) { }
        public void FadeOut(float seconds) { }
        public void Stop() { }
    }

    public class Effect
    {
        internal Effect() { }
    }

    public class EffectHandle
    {
        /// <summary>How long an effect "plays": no effect file is read, so none has a length of its own.</summary>
        public const int EffectFrames = 60;
        readonly long End;
        bool Stopped;

        internal EffectHandle()
        {
            End = Core.FrameCount + EffectFrames;
        }

        public bool Exists()
        {
            return !Stopped && Core.FrameCount < End;
        }

        public void Stop()
        {
            Stopped = true;
        }

        public void Pause() { }
        public void SetBaseSRT(float sx, float sy, float sz, float rx, float ry, float rz, float tx, float ty, float tz) { }
        public void SetSRT(float sx, float sy, float sz, float rx, float ry, float rz, float tx, float ty, float tz) { }
    }

    public class EffectManager
    {
        public Effect CreateEffect(string path)
        {
            return new Effect();
        }

        public EffectHandle PlayEffect(Effect effect, float x, float y, float z)
        {
            return new EffectHandle();
        }

        public void Set2DProjection(ref Vector2D resolution, ref Vector2D zNear, float near, float far) { }
        public void Set2DCamera(float eyeX, float eyeY, float eyeZ, float atX, float atY, float atZ) { }
    }

    public static class FileManager
    {
        static string Root = System.AppDomain.CurrentDomain.BaseDirectory;

        public static void SetRootDirectories(string root)
        {
            Root = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, root);
        }

        public static Stream OpenRead(string path)
        {
            return File.OpenRead(Path.Combine(Root, path));
        }
    }
}
