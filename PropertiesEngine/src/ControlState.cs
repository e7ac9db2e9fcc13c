namespace PropertiesEngine;

/// <summary>
/// The state a handler gives a property or section; its name, as Convert.ToString gives it, is
/// the state sent to the panel.
/// </summary>
public enum ControlState
{
    Enabled,
    Enable,
    Disabled,
    Disable,
    disabled,
    ReadOnly,
    Readonly,
    Editable,
    MakeItEditable,
    Updateable,
}
