// Stand-in for the Prime31 plugin: Prime31.Reflection.ReflectionUtils, the reflection helpers used alongside SimpleJson. Written for this project from how the game's scripts call it.

using System;

namespace Prime31.Reflection
{
    public static class ReflectionUtils
    {
        /// <summary>True when <paramref name="type"/> is a closed Nullable&lt;T&gt; (e.g. int?, SomeEnum?).</summary>
        public static bool isNullableType(Type type)
        {
            if (type == null)
                return false;
            return type.IsGenericType && !type.IsGenericTypeDefinition &&
                   type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
