/// <summary>
/// Two members, Gain (0) and Spend (1), with no explicit values set.
/// </summary>
public enum TransactionType
{
    Gain,
    Spend
}
