using UnityEngine;

/// <summary>
/// Per-field attribute that takes a method name. Whenever the field is
/// modified in the inspector, the method will be called.
/// </summary>
public class ChangeCheckAttribute : PropertyAttribute
{
    /// <summary>
    /// Stored as a string, so renaming the method does not update the attribute.
    /// </summary>
    public readonly string method;
    public readonly ChangeCheckFlags flags;

    public ChangeCheckAttribute(string method, ChangeCheckFlags flags)
    {
        this.method = method;
        this.flags = flags;
    }

    /// <summary>
    /// Shorthand for ChangeCheckFlags.None.
    /// </summary>
    public ChangeCheckAttribute(string method)
        : this(method, ChangeCheckFlags.None)
    {
    }
}
