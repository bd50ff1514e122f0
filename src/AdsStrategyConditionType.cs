/// <summary>
/// The "type" of an ads strategy condition, read by name from the config.
/// </summary>
public enum AdsStrategyConditionType
{
    /// <summary>
    /// Being first, this member has the value 0, so a field of this type holds it until something
    /// sets another.
    /// </summary>
    Disabled,
    SessionTotalCountLowerThan,
    SessionTotalCountHigherThan,
    SessionCountThisDayLowerThan,
    SessionCountThisDayHigherThan,
    InstallDaysLowerThan,
    InstallDaysHigherThan,
    PlayDaysLowerThan,
    PlayDaysHigherThan,
    SessionMinutesLowerThan,
    SessionMinutesHigherThan,
    MinimumIntervalSinceLastAdInSpace,
    MinimumIntervalSinceLastInterstital,
    MinimumIntervalSinceLastRewarded,
    PlayerValueHigherThan,
    PlayerValueLowerThan,
    MinimumPlaysSinceLastAdInSpace,
    MinimumPlaysSinceLastInterstital,
    MinimumPlaysSinceLastRewarded,
    PlaysInSessionLowerThan,
    PlaysInSessionHigherThan,
    PlaysLowerThan,
    PlaysHigherThan,
    /// <summary>
    /// The members take the values 0 to 23 in the order listed, so inserting a member before
    /// another renumbers every member after it.
    /// </summary>
    RandomPercent
}
