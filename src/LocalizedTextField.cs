/*
 * A UI Text whose content is driven by a localization key: assigning LocalizedText stores the key,
 * shows its translation and switches to the local font.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedTextField : Text
{
    public string LocalizedText
    {
        get
        {
            return _localizedText;
        }
        set
        {
            _localizedText = value;
            text = LocalizationManager.Instance.Localize(value);
            HypercubeUtils.SwitchToLocalFont(this);
        }
    }

    [SerializeField]
    private string _localizedText;

    /// <summary>
    /// Applies a key set in the Inspector while the object loads.
    /// </summary>
    protected override void Awake()
    {
        base.Start();
        if (!string.IsNullOrEmpty(_localizedText))
            LocalizedText = _localizedText;
        
    }
}
