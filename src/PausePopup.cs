using UnityEngine;

// Scene wiring: the resume button -> OnResumeClicked. The game view's "AnimPausePopup" animation
// calls GameViewScript.AllowPausePopupClose when it ends, which lets the back button resume.
/// <summary>
/// The pause popup of the run: its resume button and the back button count down and resume.
/// </summary>
public class PausePopup : MonoBehaviourPopup
{
    public override void OnEnable()
    {
        base.OnEnable();
        // Closable once the popup's animation is over (GameViewScript.AllowPausePopupClose).
        IsClosable = false;
    }

    public void OnResumeClicked()
    {
        IsClosable = false;
        GameManager.Instance.GameView.AnimTransitionToResume(true);
    }

    public override void HandleAndroidBackButton()
    {
        OnResumeClicked();
    }
}
