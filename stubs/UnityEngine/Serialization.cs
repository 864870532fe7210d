// Stand-in only: sets a serialized field as a loaded scene would, for the host and the tests.
using System;
using System.Reflection;

namespace UnityEngine.Serialization
{
    public static class SerializedFields
    {
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            var info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null || !info.IsPublic && !info.IsDefined(typeof(SerializeField)))
            {
                throw new ArgumentException(target.GetType().Name + " has no serialized field " + field);
            }
            info.SetValue(target, value);
            return target;
        }
    }
}
