/*
 * Which tutorial a TutorialController's level teaches: switching or jumping.
 */
namespace Assets._Scripts.Level
{
    public enum Tutorial
    {
        Switch,
        Jump
    }
}
