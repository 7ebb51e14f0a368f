/*
 * Declares an empty MonoBehaviour component that adds no fields or behaviour.
 */
using UnityEngine;

namespace Assets._Scripts.Store
{
    public class EconomyController : MonoBehaviour
    {
    }
}
