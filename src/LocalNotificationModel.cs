/*
 * Describes one local notification read from JSON and computes how many seconds from now it should
 * fire.
 */
using Newtonsoft.Json;
using System;

public class LocalNotificationModel
{
    [JsonProperty("id")]
    public string Id;
    [JsonProperty("title")]
    public string Title;
    [JsonProperty("bodyMessage")]
    public string BodyMessage;
    [JsonProperty("numberOfDays")]
    public int NumberOfDaysBeforeNotif;
    [JsonProperty("time")]
    public string timeOfNotification;


    /// <summary>
    /// Takes the date NumberOfDaysBeforeNotif days ahead and sets its clock to the hour:minute in
    /// timeOfNotification. For example, at 10:00 with 1 day and "09:30", the result is 84600. With
    /// 0 days and a time already passed, the result is negative.
    /// </summary>
    public int GetSecondsBeforeNotif()
    {
        DateTime scheduleDate = DateTime.Now;
        scheduleDate = scheduleDate.AddDays(NumberOfDaysBeforeNotif);

        string[] daytime = timeOfNotification.Split(':');
        int scheduleSeconds = (int)Math.Floor(new DateTime(scheduleDate.Year, scheduleDate.Month, scheduleDate.Day, Int32.Parse(daytime[0]), Int32.Parse(daytime[1]), 0).Subtract(DateTime.Now).TotalSeconds);
        return scheduleSeconds;
    }
}
