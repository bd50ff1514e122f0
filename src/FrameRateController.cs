/*
 * Sets Application.targetFrameRate every frame. Const mode holds FrameRateTarget, and any other
 * mode runs HighActivityFPS while a declared activity window lasts and LowActivityFPS after it
 * ends.
 */
using UnityEngine;

public class FrameRateController : MonoBehaviour
{

    public FrameRateMode Mode;
    public int FrameRateTarget = 30;


    public int HighActivityFPS = 60;
    public int LowActivityFPS = 30;

    private float _activityEnds = float.MinValue;
    private int _lastValueSet = -1;


    private static FrameRateController _instance;
    public void SetHighTarget()
    {
        FrameRateTarget = HighActivityFPS;
    }

    /// <summary>
    /// When none is set, creates a controller on a new GameObject that is kept across scene loads.
    /// </summary>
    public static FrameRateController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject fpsController = new GameObject();
                fpsController.name = "FrameRateController";
                DontDestroyOnLoad(fpsController);
                _instance = fpsController.AddComponent<FrameRateController>();
            }
            return _instance;
        }
    }

    public void Update()
    {
        switch (Mode)
        {
            case FrameRateMode.Const:
                LazyFrameRate = FrameRateTarget;
                break;
            default:
                if (Time.time < _activityEnds)
                {
                    LazyFrameRate = HighActivityFPS;

                }
                else
                {
                    LazyFrameRate = LowActivityFPS;
                }
                break;

        }
    }

    /// <summary>
    /// Writes targetFrameRate only when the value changes, and _lastValueSet starting at -1 forces
    /// the first write.
    /// </summary>
    private int LazyFrameRate
    {
        set
        {

            if (_lastValueSet != value)
            {
                _lastValueSet = Application.targetFrameRate = value;

            }
        }
    }

    /// <summary>
    /// Only extends the window and never shortens it: at Time.time 10, declaring 5 ends it at 15,
    /// and declaring 1 at time 12 keeps 15.
    /// </summary>
    public void DeclareActivity(float durationInSeconds)
    {
       
        _activityEnds = Mathf.Max(_activityEnds, Time.time + durationInSeconds);

    }

}
