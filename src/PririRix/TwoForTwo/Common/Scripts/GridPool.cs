using UnityEngine;

namespace PririRix.TwoForTwo.Common.Scripts
{
    /// <summary>
    /// Marker for the scene's tile pool; GridAnimations looks it up, while the pooling itself is
    /// done by TrashMan.
    /// </summary>
    public class GridPool : MonoBehaviour
    {
    }
}
