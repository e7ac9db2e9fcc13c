using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

/// <summary>
/// Icon path, position and size.
/// </summary>
[Serializable]
public class PropertyIcon
{
    public string Path { get; set; }
    public string Position { get; set; }
    public IconDimension Dimension { get; set; }
}
