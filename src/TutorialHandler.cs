using UnityEngine;

// Scene wiring (public fields):
//   Mask      - the TutorialMask that darkens the screen around the highlighted zone.
//   TapZone   - the RectTransform highlighted at each step (where the player taps).
//   StepHints - localization keys of the hint shown at each step (defaults below).
/// <summary>
/// Shows the tutorial steps of the run: at each stop step the mask highlights the tap zone with a
/// clicking hand and the step's hint, until the run hides it.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    public TutorialMask Mask;
    public RectTransform TapZone;
    public string[] StepHints = { "tuto_jump_hole", "tuto_jump_spikes", "tuto_jump_double" };

    /// <summary>
    /// The stop step on display, -1 when none.
    /// </summary>
    int _currentStep = -1;

    public void DisplayTutorialStep(int step)
    {
        _currentStep = step;
        gameObject.SetActive(true);
        Mask.ShowTutoMaskWithClick(TapZone, StepHints[Mathf.Min(step, StepHints.Length - 1)]);
    }

    /// <summary>
    /// Shows the step again after the game was paused during it.
    /// </summary>
    public void ResumeTutorial()
    {
        if (_currentStep >= 0)
        {
            DisplayTutorialStep(_currentStep);
        }
    }

    public void HideTutorialHandOfStopSteps()
    {
        _currentStep = -1;
        Mask.HideMask();
    }

    /// <summary>
    /// A lone hand over the tap zone, without the mask.
    /// </summary>
    public void TutoMatrixHandDisplay(bool shouldDisplay)
    {
        if (shouldDisplay)
        {
            Mask.AddHand(Vector2.zero, Vector3.one, TapZone);
        }
        else
        {
            Mask.DeleteAllHands();
        }
    }

    public void EndTutorial()
    {
        HideTutorialHandOfStopSteps();
        gameObject.SetActive(false);
    }
}
