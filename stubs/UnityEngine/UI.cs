// Stand-in for Unity's UnityEngine.UI components (state only, nothing is drawn): the engine is not on this machine.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Selectable : Behaviour
{
    [SerializeField] private bool _interactable = true;

    public bool interactable
    {
        get => _interactable;
        set => _interactable = value;
    }

    public bool IsInteractable() => _interactable;

    public virtual void Select()
    {
        if (null != EventSystem.current)
            EventSystem.current.SetSelectedGameObject(gameObject);
    }
}

public class Button : Selectable
{
    public class ButtonClickedEvent : UnityEvent
    {
    }

    [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick
    {
        get => _onClick;
        set => _onClick = value;
    }
}

public class Toggle : Selectable
{
    public bool isOn { get; set; }
}

public class Text : Behaviour
{
    public string text { get; set; } = "";
    public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f);
}

public class Image : Behaviour
{
    public float fillAmount { get; set; } = 1f;
    public Color color { get; set; } = Color.white;
}

public sealed class Canvas : Behaviour
{
}

public class ScrollRect : Behaviour, IScrollHandler
{
    public RectTransform content;


    /// <summary>
    /// Empty here, so scrolling moves nothing, unlike Unity's ScrollRect, which moves its content.
    /// </summary>
    public virtual void OnScroll(PointerEventData data)
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
