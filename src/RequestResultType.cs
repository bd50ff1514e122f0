/// <summary>
/// Success is 0, Error 1 and TimeOut 2, since no values are set.
/// </summary>
public enum RequestResultType
{
    Success,
    Error,
    TimeOut
}
