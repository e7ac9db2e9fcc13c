/*
 * Text of a property label and where it is placed.
 */
using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

[Serializable]
public class PropertyLabel
{
    public string Value { get; set; }

    public string Position { get; set; }
}
