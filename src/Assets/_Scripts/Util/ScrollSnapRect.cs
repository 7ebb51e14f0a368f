/*
 * Snaps CustomScrollRect content to whole pages. Awake counts the pages and subscribes to the
 * wheel event, and every page request stores a clamped target. Update then eases the content
 * toward that target until it is close enough. OnDestroy removes the handler again.
 */
using Assets._Scripts.Pack;
using UnityEngine;

namespace Assets._Scripts.Util
{
    /// <summary>
    /// Vertical pages of a pack: page 0 is the title page, then two levels a page. The content
    /// glides to the chosen page over the next frames; the wheel pages through CustomScrollRect.
    /// </summary>
    public class ScrollSnapRect : MonoBehaviour
    {
        [SerializeField] private float _decelerationRate = 10f;

        private CustomScrollRect _scrollRect;
        private int _pageCount;
        private int _currentPage;
        private bool _isLerping;
        private Vector2 _lerpTo;

        private void Awake()
        {
            _scrollRect = GetComponent<CustomScrollRect>();
            // Title page plus one page per two buttons, rounding up: 5 buttons give 1 + 6/2 = 4
            // pages, 4 buttons give 1 + 5/2 = 3.
            _pageCount = 1 + (GetComponent<PackController>().GetButtonsCount() + 1) / 2;
            _scrollRect.ScrollListener += ScrollListener;
        }

        private void Update()
        {
            if (!_isLerping)
            {
                return;
            }

            RectTransform content = _scrollRect.content;
            // Each frame covers a share of the remaining gap (10 × delta, about 0.17 at 60 fps),
            // so motion slows near the target; unscaled time keeps it moving while Time.timeScale
            // is 0.
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, _lerpTo,
                _decelerationRate * Time.unscaledDeltaTime);

            // Lerp alone only nears the target, so the content is snapped once it is within 0.25
            // units.
            if (Vector2.Distance(content.anchoredPosition, _lerpTo) < 0.25f)
            {
                content.anchoredPosition = _lerpTo;
                _isLerping = false;
            }
        }

        public void LerpToPage(int page)
        {
            // Requests past either end are clamped, so NextScreen on the last page keeps it there.
            _currentPage = Mathf.Clamp(page, 0, _pageCount - 1);
            float pageHeight = GetComponent<RectTransform>().rect.height;
            // Page n lies at y = n × this object's rect height; x is kept as it is.
            _lerpTo = new Vector2(_scrollRect.content.anchoredPosition.x, _currentPage * pageHeight);
            _isLerping = true;
        }

        public int GetCurrentPage()
        {
            return _currentPage;
        }

        public void NextScreen()
        {
            LerpToPage(_currentPage + 1);
        }

        public void PreviousScreen()
        {
            LerpToPage(_currentPage - 1);
        }

        private void ScrollListener(bool scrollDown)
        {
            if (scrollDown)
            {
                NextScreen();
            }
            else
            {
                PreviousScreen();
            }
        }

        private void OnDestroy()
        {
            _scrollRect.ScrollListener -= ScrollListener;
        }
    }
}
