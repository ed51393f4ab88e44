using System;

/// <summary>
/// Marks a static method of FGOTreeManager that registers recipes; FGOTreeManager.Init finds and
/// runs every method that carries it.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
public class GOTreeInit : Attribute
{
    public GOTreeInit()
    {
    }
}
