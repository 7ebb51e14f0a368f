// Stand-in for Unity's UnityEngine.EventSystems (selection and handler dispatch; the host sends pointer events):
// the engine is not on this machine.
namespace UnityEngine.EventSystems;

public interface IPointerEnterHandler
{
    void OnPointerEnter(PointerEventData eventData);
}

public interface IPointerExitHandler
{
    void OnPointerExit(PointerEventData eventData);
}

public interface IScrollHandler
{
    void OnScroll(PointerEventData eventData);
}

public interface ISelectHandler
{
    void OnSelect(BaseEventData eventData);
}

public interface IDeselectHandler
{
    void OnDeselect(BaseEventData eventData);
}

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem)
    {
    }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem) : base(eventSystem)
    {
    }

    public Vector2 scrollDelta { get; set; }
}

public class EventSystem : Behaviour
{
    private GameObject _currentSelected;
    private bool _selecting;

    public static EventSystem current { get; set; }

    public GameObject currentSelectedGameObject => _currentSelected;

    /// <summary>
    /// A call from inside a select or deselect handler is dropped silently here; Unity logs an
    /// error for it.
    /// </summary>
    public void SetSelectedGameObject(GameObject selected)
    {
        if (_selecting || ReferenceEquals(selected, _currentSelected))
            return;
        _selecting = true;
        BaseEventData data = new BaseEventData(this);
        ExecuteEvents.Execute(_currentSelected, data, ExecuteEvents.deselectHandler);
        _currentSelected = selected;
        ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
        _selecting = false;
    }

    private void OnEnable()
    {
        current = this;
    }

    private void OnDisable()
    {
        if (ReferenceEquals(current, this))
            current = null;
    }
}

public static class ExecuteEvents
{
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
    public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
    public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll((PointerEventData)d);
    public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
    public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

    /// <summary>
    /// A handler's exception escapes here and skips the remaining handlers; Unity catches and logs
    /// each one.
    /// </summary>
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
    {
        bool handled = false;
        if (null == target)
            return false;
        foreach (Component c in target._components.ToArray())
            if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
            {
                functor(handler, eventData);
                handled = true;
            }
        return handled;
    }
}
