/// <summary>
/// Defines a parameterless callback type with no return value.
/// </summary>
public delegate void ActionDelegate();
