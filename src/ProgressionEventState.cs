/// <summary>
/// Started is 0, Completed 1 and Failed 2, since no values are given.
/// </summary>
public enum ProgressionEventState
{
    Started,
    Completed,
    Failed
}
