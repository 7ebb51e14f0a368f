/*
 * Replaces the ScrollRect's mouse-wheel handling with an event. A scroll step beyond the threshold
 * raises ScrollListener with true for downward and false for upward, and steps within plus or
 * minus 1.5 are ignored.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

namespace Assets._Scripts
{
    public class CustomScrollRect : ScrollRect
    {
        public delegate void ScrollDownAction(bool scrollDown);

        public float ScrollThreshold = 1.5f;

        public event ScrollDownAction ScrollListener;

        /// <summary>
        /// Base OnScroll is not called, so the wheel no longer moves the content itself.
        /// </summary>
        public override void OnScroll(PointerEventData data)
        {
            if (data.scrollDelta.y > ScrollThreshold)
            {
                if (ScrollListener != null)
                    ScrollListener(false);
            }
            else if (data.scrollDelta.y < -ScrollThreshold)
                if (ScrollListener != null)
                    ScrollListener(true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops every subscriber so no handler is held past this object's lifetime.
            ScrollListener = null;
        }
    }
}
