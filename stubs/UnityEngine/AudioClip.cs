// Stand-in for the engine's AudioClip: a named sound that holds no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
