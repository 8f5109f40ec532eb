// Stand-in for the engine's AudioSource: keeps the clip, loop and playing state it is given and makes no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        // Only a played clip counts; one-shots do not, as in the engine.
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
