/// <summary>
/// Two enums: a rolling or lineup mode, and a hide or show state.
/// </summary>
public enum CP_Mode
{
    ROLLING = 0,
    LINEUP = 1,
}

public enum CP_State
{
    HIDE = 0,
    SHOW = 1,
}
