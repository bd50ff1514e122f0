/// <summary>
/// ScaleDown is 0 and Identitiy 1, spelled as they stand, with no values given.
/// </summary>
public enum VisualEffect
{
    ScaleDown,
    Identitiy
}
