/*
 * Defines combinable bit flags, where None (0) means neither flag is set.
 */
using System;

[Flags]
public enum ChangeCheckFlags
{
    None = 0,
    RuntimeOnly = 1 << 0,
    SceneOnly = 1 << 1
}
