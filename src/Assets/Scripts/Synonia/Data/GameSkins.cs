using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    /// <summary>
    /// Marker for the scene's skin object; the board and menus look it up, while the skin data
    /// itself comes from ResourceManager.Skins.
    /// </summary>
    public class GameSkins : MonoBehaviour
    {
    }
}
