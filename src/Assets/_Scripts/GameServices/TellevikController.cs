/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
namespace Assets._Scripts.GameServices
{
    using UnityEngine;

    public class TellevikController : MonoBehaviour
    {
    }
}
