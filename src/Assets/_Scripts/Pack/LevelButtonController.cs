/*
 * Shows one level's label, its locked and passed marks, and sends clicks with its serialized id to
 * the nearest PackController among its parents. The id must equal the button's index in that
 * pack's button array.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Pack
{
    /// <summary>
    /// A level button of a pack page. Its click goes to the PackController above it.
    /// </summary>
    public class LevelButtonController : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private Text _text;
        [SerializeField] private GameObject _lockedObject;
        [SerializeField] private GameObject _passedObject;

        private void Awake()
        {
            PackController packController = GetComponentInParent<PackController>();
            // The PackController found at Awake is captured, so moving the button to another pack
            // later does not change where clicks go.
            GetComponent<Button>().onClick.AddListener(() => packController.LevelButtonClickHandler(_id));
        }

        public int GetId()
        {
            return _id;
        }

        public void SetText(string text)
        {
            _text.text = text;
        }

        public void SetState(bool isUnlocked, bool isPassed)
        {
            _lockedObject.SetActive(!isUnlocked);
            _passedObject.SetActive(isPassed);
        }
    }
}
