/// <summary>
/// Defines a parameterless test that tells whether an action is offered.
/// </summary>
public delegate bool TestDelegate();
