using System;

namespace VBoxVideo.Shared;

/// <summary>
/// Marks a class that code coverage leaves out.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class CodeCoverageExclusionAttribute : Attribute
{
}
