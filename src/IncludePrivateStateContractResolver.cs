/*
 * Makes Json.NET handle every instance field and property of a type, public or not.
 * GetSerializableMembers supplies that member list. CreateProperty then loosens each member's
 * Readable and Writable flags, using HasSetter from TypeExtensions for properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class IncludePrivateStateContractResolver : DefaultContractResolver
{
    protected override List<MemberInfo> GetSerializableMembers(Type objectType)
    {
        var props = objectType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        var fields = objectType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // Properties come first, then fields.
        var serializeProps = props.Cast<MemberInfo>().Union(fields);

        return serializeProps.ToList();
    }

    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);

        var propertyInfo = member as PropertyInfo;
        // A property counts as writable if its type has any set_ method of that name, private ones
        // included; every field becomes writable.
        if (!property.Writable)
        {
            if (propertyInfo != null)
            {
                property.Writable = propertyInfo.HasSetter();
            }
            else
            {
                var fieldInfo = member as FieldInfo;
                if (fieldInfo != null)
                {
                    property.Writable = true;
                }
            }
        }

        // Only fields gain readability here; a property the base marks unreadable stays
        // unreadable.
        if (!property.Readable)
        {
            var fieldInfo = member as FieldInfo;
            if (fieldInfo != null)
            {
                property.Readable = true;
            }
        }

        return property;
    }
}
