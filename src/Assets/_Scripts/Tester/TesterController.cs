using UnityEngine;

namespace Assets._Scripts.Tester
{
    /// <summary>
    /// Test-mode tools kept with the other controllers.
    /// </summary>
    public class TesterController : MonoBehaviour
    {
        [SerializeField] private TestPopupController _testPopupController;

        public TestPopupController TestPopupController
        {
            get { return _testPopupController; }
        }
    }
}
