using System.Collections;
using Assets._Scripts.Data;
using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// The level prefab of the last played level, put in under this object and moved to the left.
    /// Positions passed in are in the level's own space, x from its start.
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        [SerializeField] private GameObject[] _pack0Levels;
        [SerializeField] private GameObject[] _pack1Levels;

        private GameObject _level;
        private LevelProperties _levelProperties;
        private Vector3 _startPosition;

        public float LevelSize
        {
            get { return _levelProperties.GetLevelSize(); }
        }

        public IEnumerator LoadLevel()
        {
            UserData userData = FindObjectOfType<UserData>();
            int packId = userData.LastPlayedPackId;
            GameObject[] levels = 0 == packId ? _pack0Levels : _pack1Levels;

            _level = Instantiate(levels[userData.GetLastPlayedLevelId(packId)]);
            _level.transform.SetParent(transform, false);
            _startPosition = _level.transform.localPosition;
            _levelProperties = _level.GetComponent<LevelProperties>();

            // One frame for the level's own Start (a TutorialController asks for its tutorial there).
            yield return null;
        }

        public void Move(int speed)
        {
            _level.transform.Translate(Vector3.left * (speed * Time.deltaTime));
        }

        public void Restart()
        {
            _level.transform.localPosition = _startPosition;
        }

        public LevelProperties GetLevelProperties()
        {
            return _levelProperties;
        }

        public float PassDistance(Vector3 localPosition)
        {
            return Mathf.Clamp(localPosition.x, 0f, LevelSize);
        }

        public int PassDistancePercent(Vector3 localPosition)
        {
            return Mathf.Clamp(Mathf.RoundToInt(100f * PassDistance(localPosition) / LevelSize), 0, 100);
        }
    }
}
