using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   ScoreText - the Text showing the run's score.
//   BestText  - the Text showing the best score.
// Buttons: Replay -> OnReplayClicked, Home -> OnHomeClicked.
/// <summary>
/// The end-of-run card with the score and the best score.
/// </summary>
public class ScoreCardScript : MonoBehaviour
{
    public Text ScoreText;
    public Text BestText;

    public void Show(long score, long best)
    {
        ScoreText.text = score.ToString();
        BestText.text = best.ToString();
        gameObject.SetActive(true);
    }

    public void OnReplayClicked()
    {
        GameManager.Instance.StartaNewGame();
    }

    public void OnHomeClicked()
    {
        GameManager.Instance.ReturnToHomeMenu(true);
    }
}
