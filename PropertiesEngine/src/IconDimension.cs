/*
 * Width and height of an icon, both kept as strings.
 */
using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

[Serializable]
public class IconDimension
{
    public string Width { get; set; }
    public string Height { get; set; }
}
