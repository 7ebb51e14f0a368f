/*
 * Extension methods that tell whether a property has a setter or getter by searching its declaring
 * type's instance methods, of any visibility, for "set_" or "get_" plus its name.
 */
using System.Linq;
using System.Reflection;

public static class TypeExtensions
{
    public static bool HasSetter(this PropertyInfo property)
    {
        return property.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Any(m => m.Name == ("set_" + property.Name));
    }

    public static bool HasGetter(this PropertyInfo property)
    {
        return property.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Any(m => m.Name == ("get_" + property.Name));
    }
}
