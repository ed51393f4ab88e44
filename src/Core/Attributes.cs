using System;
using UnityEngine;

/// <summary>
/// Marks a static method as the console command of the given name (see FConsoleCore).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ConsoleCommandAttribute : Attribute
{
    public string Name { get; private set; }

    public ConsoleCommandAttribute(string name)
    {
        Name = name;
    }
}

/// <summary>
/// The save format version of a saved class.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class SaveVersionAttribute : Attribute
{
    public int Version { get; private set; }

    public SaveVersionAttribute(int version)
    {
        Version = version;
    }
}

/// <summary>
/// Shows a field read-only in the Unity inspector.
/// </summary>
public class ReadOnlyInspectorAttribute : PropertyAttribute
{
}
