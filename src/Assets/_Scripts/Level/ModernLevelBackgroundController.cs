/*
 * Scrolls two groups of background layers, upper and lower, each in its own direction. Awake
 * records the layers' start positions, and SetParams turns the speed and two sides into a
 * per-second step for each group. MoveBackgrounds applies that step scaled by frame time, and
 * Restart puts every layer back at its recorded position.
 */
using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// Upper and lower layers move to their half's side at speed * parallax factor.
    /// </summary>
    public class ModernLevelBackgroundController : MonoBehaviour
    {
        [SerializeField] private Transform[] _upLayers;
        [SerializeField] private Transform[] _downLayers;
        [SerializeField] private float _parallaxFactor = 0.5f;

        private Vector3[] _upStartPositions;
        private Vector3[] _downStartPositions;
        /// <summary>
        /// Zero until SetParams runs, so MoveBackgrounds called before it moves nothing.
        /// </summary>
        private Vector3 _upStep;
        private Vector3 _downStep;

        private void Awake()
        {
            _upStartPositions = GetPositions(_upLayers);
            _downStartPositions = GetPositions(_downLayers);
        }

        public void SetParams(int speed, MovementSide upSide, MovementSide downSide)
        {
            // Example: speed 5 and factor 0.5 give 2.5 units per second toward the chosen side.
            _upStep = GetDirection(upSide) * (speed * _parallaxFactor);
            _downStep = GetDirection(downSide) * (speed * _parallaxFactor);
        }

        public void MoveBackgrounds()
        {
            foreach (Transform layer in _upLayers)
            {
                // Translate uses the layer's own space by default, so the layer's rotation affects
                // the direction.
                layer.Translate(_upStep * Time.deltaTime);
            }

            foreach (Transform layer in _downLayers)
            {
                layer.Translate(_downStep * Time.deltaTime);
            }
        }

        public void Restart()
        {
            for (int i = 0; i < _upLayers.Length; i++)
            {
                _upLayers[i].localPosition = _upStartPositions[i];
            }

            for (int i = 0; i < _downLayers.Length; i++)
            {
                _downLayers[i].localPosition = _downStartPositions[i];
            }
        }

        private static Vector3 GetDirection(MovementSide side)
        {
            // Any side other than Left moves right.
            return MovementSide.Left == side ? Vector3.left : Vector3.right;
        }

        private static Vector3[] GetPositions(Transform[] layers)
        {
            Vector3[] positions = new Vector3[layers.Length];
            for (int i = 0; i < layers.Length; i++)
            {
                positions[i] = layers[i].localPosition;
            }

            return positions;
        }
    }
}
