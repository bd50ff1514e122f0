/*
 * Shows a live countdown to ReferenceDate, or with CountUp the time elapsed since it, inside a
 * localized template. The difference is recomputed every fixed update, clamped at zero and
 * formatted by LocalizationManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerText : MonoBehaviour
{
    public Text TextComponent;

    public string TextTemplate;
    public string TextAtTimeUp = string.Empty;

    public bool CountUp;

    public bool ShortTime;

    private DateTime _referenceDate;

    public DateTime ReferenceDate
    {
        set
        {
            // Stored in UTC so it can be compared directly with DateTime.UtcNow.
            _referenceDate = value.ToUniversalTime();
        }
    }

    private void FixedUpdate()
    {
        if (TextComponent == null)
            return;

        DateTime now = DateTime.UtcNow;
        long subtract;

        if (!CountUp)
            subtract = _referenceDate.Ticks - now.Ticks;
        else
            subtract = now.Ticks - _referenceDate.Ticks;

        // Clamped, so a countdown that has passed its date, or a count-up date still ahead, shows
        // zero.
        if (subtract < 0)
            subtract = 0;

        // The time-up text replaces the formatted time only when the difference is zero and that
        // text is set.
        if (subtract == 0 && !string.IsNullOrEmpty(TextAtTimeUp))
        {
            TextComponent.text = LocalizationManager.Instance.Localize(TextAtTimeUp);
        }
        else
        {
            // The localized template must contain {0}; without a template the bare time is shown.
            string value = string.IsNullOrEmpty(TextTemplate) ? "{0}" : LocalizationManager.Instance.Localize(TextTemplate);
            TextComponent.text = string.Format(value, LocalizationManager.Instance.LocalizeTime(new TimeSpan(subtract),
                ShortTime, false));
        }
    }
}
