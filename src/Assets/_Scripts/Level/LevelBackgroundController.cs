using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// Moves the background layers to the left at the game speed, each deeper layer slower
    /// (layer i at speed * parallax factor / (i + 1)).
    /// </summary>
    public class LevelBackgroundController : MonoBehaviour
    {
        [SerializeField] private Transform[] _layers;
        [SerializeField] private float _parallaxFactor = 0.5f;

        private Vector3[] _startPositions;
        private int _speed;

        private void Awake()
        {
            _startPositions = new Vector3[_layers.Length];
            for (int i = 0; i < _layers.Length; i++)
            {
                _startPositions[i] = _layers[i].localPosition;
            }
        }

        public void SetSpeed(int speed)
        {
            _speed = speed;
        }

        public void MoveBackgrounds()
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                _layers[i].Translate(Vector3.left * (_speed * _parallaxFactor / (i + 1) * Time.deltaTime));
            }
        }

        public void Restart()
        {
            for (int i = 0; i < _layers.Length; i++)
            {
                _layers[i].localPosition = _startPositions[i];
            }
        }
    }
}
