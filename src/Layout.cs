using System;
using System.Collections.Generic;

/// <summary>
/// A pool of interchangeable room scenes that Random slots draw from.
/// </summary>
[Serializable]
public class Layout
{
    public List<string> scenes;
}
