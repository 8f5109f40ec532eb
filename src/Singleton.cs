using UnityEngine;

/// <summary>
/// One shared component of type T. Instance finds the scene's component, or makes one on a new
/// GameObject when the scene has none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T cached;

    public static T Instance
    {
        get
        {
            // A destroyed component compares equal to null, so a lookup follows a scene reload.
            if (cached == null)
            {
                cached = FindObjectOfType<T>();
                if (cached == null)
                {
                    cached = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return cached;
        }
    }

    /// <summary>
    /// True when no live instance is held; lets OnDisable skip a teardown that would create one.
    /// </summary>
    public static bool IsNull { get { return cached == null; } }
}
