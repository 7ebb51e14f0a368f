/*
 * Names a tap and the four swipe directions as one enum.
 */
namespace Assets._Scripts.Control
{
    public enum SwipeDirection
    {
        Tap,
        Left,
        Right,
        Up,
        Down
    }
}
