/// <summary>
/// Answer of a backend command: the decoded response (or null), its status and an error message.
/// </summary>
public delegate void CommandResultDelegate(object response, RequestResultType status, string error);
