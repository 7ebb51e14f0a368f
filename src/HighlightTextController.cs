/*
 * Colors the first child Text white on pointer enter or select, and gray on pointer exit or
 * deselect, finding the component again on every event. Pointer and selection events share one
 * color, so whichever event came last decides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HighlightTextController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{ 
    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GetComponentInChildren<Text>().color = Color.gray;
    }

    public void OnSelect(BaseEventData eventData)
    {
        GetComponentInChildren<Text>().color = Color.white;
    }

    public void OnDeselect(BaseEventData data)
    {
        GetComponentInChildren<Text>().color = Color.gray;
    }
}
