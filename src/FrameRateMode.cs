/// <summary>
/// Activity comes first: the controller made from code starts in it, so declared activity counts.
/// </summary>
public enum FrameRateMode
{
    Activity,
    Const
}
