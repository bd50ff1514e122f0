/// <summary>
/// Written by name in the settings file; a new SettingModel starts at NotAsked.
/// </summary>
public enum RequestNotificationsStatus
{
    NotAsked,
    AnsweredNo,
    AnsweredYes
}
