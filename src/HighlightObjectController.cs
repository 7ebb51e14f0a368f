/*
 * Shows highlightObject while the pointer is over this UI element or while it is selected, and
 * hides it on pointer exit or deselect. Both kinds of event set the same active flag, so moving
 * the pointer away hides the object even while it is still selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HighlightObjectController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {

    public GameObject highlightObject;

    public void OnPointerEnter(PointerEventData eventData)
    {
        highlightObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        highlightObject.SetActive(false);
    }

    public void OnSelect(BaseEventData eventData)
    {
        highlightObject.SetActive(true);
    }

    public void OnDeselect(BaseEventData data)
    {
        highlightObject.SetActive(false);
    }
}
