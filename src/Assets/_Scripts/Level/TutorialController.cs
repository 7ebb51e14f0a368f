using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// One per tutorial level, above its "TutorialProperties" triggers; Restart switches on again
    /// those that fired.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        [SerializeField] private Tutorial _tutorial;

        private TutorialProperties[] _triggers;

        private void Awake()
        {
            _triggers = GetComponentsInChildren<TutorialProperties>(true);
        }

        private void Start()
        {
            FindObjectOfType<GameController>().CheckTutorial(_tutorial);
        }

        public Tutorial GetTutorial()
        {
            return _tutorial;
        }

        public void Restart()
        {
            foreach (TutorialProperties trigger in _triggers)
            {
                trigger.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// On a "TutorialProperties" trigger: its screen, and whether it asks for the right button.
    /// </summary>
    public class TutorialProperties : MonoBehaviour
    {
        [SerializeField] private GameObject _tutorialScreen;
        [SerializeField] private bool _isRightButtonEnabled;

        public GameObject GetTutorialScreen()
        {
            return _tutorialScreen;
        }

        public bool IsRightButtonEnabled()
        {
            return _isRightButtonEnabled;
        }
    }
}
