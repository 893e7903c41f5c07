using UnityEngine;

/// Shows a serialized field in the inspector without letting it be edited: no effect at run time.
public class ReadOnlyAttribute : PropertyAttribute
{
}
