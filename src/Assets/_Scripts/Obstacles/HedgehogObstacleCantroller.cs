using UnityEngine;

namespace Assets._Scripts.Obstacles
{
    /// <summary>
    /// Marks a hedgehog obstacle: Actor1 failing on one is offered the hedgehog jump hint.
    /// </summary>
    public class HedgehogObstacleCantroller : MonoBehaviour
    {
    }
}
