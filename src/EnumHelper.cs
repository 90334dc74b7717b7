using System;
using System.Reflection;

public static class EnumHelper
{
    /// <summary>
    /// The attribute of type T on the enum member, or null when it has none.
    /// </summary>
    public static T GetAttributeOfType<T>(Enum value) where T : Attribute
    {
        MemberInfo[] members = value.GetType().GetMember(value.ToString());
        if (members.Length == 0)
        {
            return null;
        }
        return (T)Attribute.GetCustomAttribute(members[0], typeof(T), false);
    }
}
