/*
 * Display metadata for a property control, serialized with Newtonsoft.Json: label, icons and
 * tooltips, variant, colors, units, step and precision, style, actions and grouping ids. Most
 * string and nullable members carry NullValueHandling.Ignore, so they are left out when null. A
 * few members have no JsonProperty and take the serializer's name for the C# property. Clone
 * builds a new instance member by member, copying ActionableValues deeply and sharing Style and
 * the id arrays with the source.
 */
using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

[Serializable]
public class Metadata : ICloneable
{
    [JsonProperty("labelValue", NullValueHandling = NullValueHandling.Ignore)]
    public string LabelValue { get; set; }

    [JsonProperty("labelPosition", NullValueHandling = NullValueHandling.Ignore)]
    public string LabelPosition { get; set; }

    [JsonProperty("iconPath", NullValueHandling = NullValueHandling.Ignore)]
    public string IconPath { get; set; }

    [JsonProperty("iconPosition", NullValueHandling = NullValueHandling.Ignore)]
    public string IconPosition { get; set; }

    [JsonProperty("iconDimensionWidth", NullValueHandling = NullValueHandling.Ignore)]
    public string IconDimensionWidth { get; set; }

    [JsonProperty("iconDimensionHeight", NullValueHandling = NullValueHandling.Ignore)]
    public string IconDimensionHeight { get; set; }

    [JsonProperty("iconTooltipValue", NullValueHandling = NullValueHandling.Ignore)]
    public string IconTooltipValue { get; set; }

    [JsonProperty("iconTooltipValueType", NullValueHandling = NullValueHandling.Ignore)]
    public string IconTooltipValueType { get; set; }

    [JsonProperty("iconTooltipId", NullValueHandling = NullValueHandling.Ignore)]
    public string IconTooltipId { get; set; }

    /// <summary>
    /// With no JsonProperty here, the JSON key follows the serializer's naming of the C# name
    /// rather than a camel-case key like its neighbours; the same holds for AutoCorrection, Step,
    /// DecimalAllowed and EmitFocusInOut.
    /// </summary>
    public bool Hover { get; set; }

    /// <summary>
    /// A bool is never null, so the Ignore setting never drops it and false is written like any
    /// other value; the same goes for the value types VariantFluid, CustomStepWithCtrlKey and
    /// NavigationSelection.
    /// </summary>
    [JsonProperty("skipDebounce", NullValueHandling = NullValueHandling.Ignore)]
    public bool SkipDebounce { get; set; } = false;

    [JsonProperty("variantType", NullValueHandling = NullValueHandling.Ignore)]
    public string VariantType { get; set; }

    [JsonProperty("variantFluid", NullValueHandling = NullValueHandling.Ignore)]
    public bool VariantFluid { get; set; }

    [JsonProperty("color", NullValueHandling = NullValueHandling.Ignore)]
    public string Color { get; set; }

    [JsonProperty("innerIconPath", NullValueHandling = NullValueHandling.Ignore)]
    public string InnerIconPath { get; set; }

    [JsonProperty("unit", NullValueHandling = NullValueHandling.Ignore)]
    public string Unit { get; set; }

    public bool AutoCorrection { get; set; }
    public double Step { get; set; }

    /// <summary>
    /// The key is a dotted string, so JSON carrying this value must use exactly that name; the
    /// value stays a string, not a number.
    /// </summary>
    [JsonProperty("cloudworX.Precision", NullValueHandling = NullValueHandling.Ignore)]
    public string Precision { get; set; }

    [JsonProperty("placeHolderColor", NullValueHandling = NullValueHandling.Ignore)]
    public string PlaceHolderColor { get; set; }

    [JsonProperty("innerIconTooltipValue", NullValueHandling = NullValueHandling.Ignore)]
    public string InnerIconTooltipValue { get; set; }

    [JsonProperty("innerIconTooltipId", NullValueHandling = NullValueHandling.Ignore)]
    public string InnerIconTooltipId { get; set; }

    [JsonProperty("innerIconTooltipPosition", NullValueHandling = NullValueHandling.Ignore)]
    public string InnerIconTooltipPosition { get; set; }

    public bool DecimalAllowed { get; set; }

    [JsonProperty("alignText", NullValueHandling = NullValueHandling.Ignore)]
    public string AlignText { get; set; }

    public bool EmitFocusInOut { get; set; }

    /// <summary>
    /// With no null handling, a missing Style is written as an explicit null.
    /// </summary>
    [JsonProperty("style")]
    public Style Style { get; set; }

    [JsonProperty("focus")]
    public bool Focus { get; set; }

    [JsonProperty("clickable")]
    public bool Clickable { get; set; }

    [JsonProperty("avoidRoundOff")]
    public bool AvoidRoundOff { get; set; }

    [JsonProperty("controlVisibility")]
    public bool ControlVisibility { get; set; }

    [JsonProperty("isTextCaseSensitive")]
    public bool IsTextCaseSensitive { get; set; }

    /// <summary>
    /// Written even when null, since no null handling is set.
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>
    /// Nullable, so an unset value is left out of the JSON and can be told apart from an explicit
    /// false.
    /// </summary>
    [JsonProperty("needUnitCalculation", NullValueHandling = NullValueHandling.Ignore)]
    public bool? NeedUnitCalculation { get; set; }

    [JsonProperty("customStepWithCtrlKey", NullValueHandling = NullValueHandling.Ignore)]
    public double CustomStepWithCtrlKey { get; set; }

    [JsonProperty("actionableValues", NullValueHandling = NullValueHandling.Ignore)]
    public ActionableValues ActionableValues { get; set; }

    [JsonProperty("iconClass", NullValueHandling = NullValueHandling.Ignore)]
    public string IconClass { get; set; }

    [JsonProperty("navigationSelection", NullValueHandling = NullValueHandling.Ignore)]
    public bool NavigationSelection { get; set; }

    /// <summary>
    /// Arrays of ids; Clone shares these arrays with the source, so changing an element through
    /// either object shows in both.
    /// </summary>
    [JsonProperty("sameGroupIds", NullValueHandling = NullValueHandling.Ignore)]
    public string[] SameGroupIds { get; set; }

    [JsonProperty("mappableIds", NullValueHandling = NullValueHandling.Ignore)]
    public string[] MappableIds { get; set; }

    [JsonProperty("selectable")]
    public bool Selectable { get; set; }

    /// <summary>
    /// Copies the members one by one; a member added to the class must also be added here, or
    /// clones will carry its default.
    /// </summary>
    public object Clone()
    {
        Metadata cloned = new Metadata();
        cloned.LabelPosition = this.LabelPosition;
        cloned.LabelValue = this.LabelValue;
        cloned.IconPath = this.IconPath;
        cloned.IconPosition = this.IconPosition;
        cloned.IconDimensionWidth = this.IconDimensionWidth;
        cloned.IconDimensionHeight = this.IconDimensionHeight;
        cloned.IconTooltipValue = this.IconTooltipValue;
        cloned.IconTooltipValueType = this.IconTooltipValueType;
        cloned.IconTooltipId = this.IconTooltipId;
        cloned.Hover = this.Hover;
        cloned.VariantType = this.VariantType;
        cloned.VariantFluid = this.VariantFluid;
        cloned.Color = this.Color;
        cloned.InnerIconPath = this.InnerIconPath;
        cloned.Unit = this.Unit;
        cloned.AutoCorrection = this.AutoCorrection;
        cloned.Step = this.Step;
        cloned.Precision = this.Precision;
        cloned.PlaceHolderColor = this.PlaceHolderColor;
        cloned.InnerIconTooltipId = this.InnerIconTooltipId;
        cloned.InnerIconTooltipPosition = this.InnerIconTooltipPosition;
        cloned.InnerIconTooltipValue = this.InnerIconTooltipValue;
        cloned.DecimalAllowed = this.DecimalAllowed;
        cloned.AlignText = this.AlignText;
        cloned.EmitFocusInOut = this.EmitFocusInOut;
        // Style is assigned by reference, so the clone and the source share one Style object, and
        // changes to its widths show in both.
        cloned.Style = this.Style;
        cloned.Focus = this.Focus;
        cloned.Clickable = this.Clickable;
        cloned.AvoidRoundOff = this.AvoidRoundOff;
        cloned.IsTextCaseSensitive = this.IsTextCaseSensitive;
        cloned.ControlVisibility = this.ControlVisibility;
        cloned.SkipDebounce = this.SkipDebounce;
        cloned.Type = this.Type;
        cloned.NeedUnitCalculation = this.NeedUnitCalculation;
        cloned.CustomStepWithCtrlKey = this.CustomStepWithCtrlKey;
        // ActionableValues is copied through its own Clone, so the clone gets a separate object;
        // null stays null.
        cloned.ActionableValues = this.ActionableValues != null ? (ActionableValues)this.ActionableValues.Clone() : null;
        cloned.IconClass = this.IconClass;
        cloned.NavigationSelection = this.NavigationSelection;
        cloned.SameGroupIds = this.SameGroupIds;
        cloned.MappableIds = this.MappableIds;
        cloned.Selectable = this.Selectable;
        return cloned;
    }
}
