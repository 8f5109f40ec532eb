// Stand-in for the engine's SceneManagement and EventSystems namespaces: the game imports them but uses no member.
namespace UnityEngine.SceneManagement
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.EventSystems
{
    internal static class Placeholder
    {
    }
}
