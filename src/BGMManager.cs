/*
 * Keeps at most one streamed background track and remembers its file path and whether it counts as
 * playing. SetBGM starts a stream only when the requested path differs from the current one or a
 * restart is asked, so repeated calls with the same path leave the track running. FadeOut, Stop
 * and Clear reset the playing flag so the next SetBGM can start again. Volumes given to SetVolume
 * are divided by 1000 before they reach the stream.
 */
using umw;

namespace FENNOVEL
{
    class BGMManager
    {
        bool IsPlaying;
        StreamSound BGM;

        public BGMManager()
        {
            BGM = null;
            IsPlaying = false;
        }


        public void SetBGM(string BGM_FilePath, float LoopStart, float LoopEnd, bool Restart = false, int LoopCount = -1)
        {

            // A new path stops the current stream. The same path with Restart stops it too.
            // Otherwise IsPlaying stays true and the return below keeps the track going.
            if (NowPlay != BGM_FilePath)
            {
                if (BGM != null)
                {
                    BGM.Stop();
                    Stop();
                }
            }
            else if (Restart)
            {
                if (BGM != null)
                {
                    Stop();
                }
            }
            if (IsPlaying)
                return;

            NowPlay = BGM_FilePath;
            BGM = SoundManager.CreateStreamSound(BGM_FilePath, 5);
            BGM.SetLoop(LoopStart, LoopEnd);
            
            BGM.Play(LoopCount);
            // Option.MaxBGMVolume defaults to 40, which SetVolume turns into 0.04.
            SetVolume(Option.MaxBGMVolume);

            IsPlaying = true;
        }

        /// <summary>
        /// Needs a stream that SetBGM has already created. The volume is passed as given, without
        /// the division by 1000 that SetVolume applies, and -1 matches SetBGM's default loop count.
        /// </summary>
        public void Play(float BGMVolume)
        {
            IsPlaying = true;
            BGM.SetVolume(BGMVolume);
            BGM.Play(-1);
        }

        public void FadeOut(float Seconds)
        {
            if (BGM!=null&&IsPlaying)
            {
                // The flag is cleared at once, so SetBGM with the same path starts a new stream
                // while this one is still fading.
                BGM.FadeOut(Seconds);
                IsPlaying = false;
            }
        }
        private string NowPlay;

        protected void Stop()
        {
            IsPlaying = false;
            BGM.Stop();
        }

        public void Clear()
        {
            if (BGM != null)
            {
                BGM.Stop();
            }
            BGM = null;
            IsPlaying = false;
            // An empty path never equals a real file path, so the next SetBGM always starts a
            // stream.
            NowPlay = "";
        }

        public void SetVolume(float volume)
        {
            if (BGM!=null)
            {
                BGM.SetVolume(volume/1000);
            }
        }

        public bool isPlaying() { return IsPlaying; }
    }
}
