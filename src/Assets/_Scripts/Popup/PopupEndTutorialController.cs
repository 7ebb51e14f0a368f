namespace Assets._Scripts.Popup
{
    /// <summary>
    /// The tutorial-end popup: its close button hides the popup, then raises its close action, as the
    /// tutorial popup does.
    /// </summary>
    public class PopupEndTutorialController : PopupTutorialController
    {
    }
}
