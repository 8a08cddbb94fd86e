using System;

/// <summary>
/// Marks a class whose public fields are all meant to be serialized. A marker only; nothing
/// reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SerializeAllAttribute : Attribute
{
}
