namespace Assets._Scripts.Level
{
    /// <summary>
    /// Which actor runs in the upper half of the level.
    /// </summary>
    public enum PlayerState
    {
        Actor1Up,
        Actor2Up
    }

    /// <summary>
    /// The way a half of the level (upper or lower) runs on screen.
    /// </summary>
    public enum MovementSide
    {
        Left,
        Right
    }

    public enum PlayerAnimation
    {
        Idle,
        Stop,
        Jump,
        Switch,
        Die,
        Win,
        LevelEnd,
        LastLevelEnd
    }
}
