using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   CountdownText - the Text that shows 3, 2, 1 (on this object or a child; the object is shown
//                   for the countdown and hidden after).
/// <summary>
/// Counts down before the run goes on after a pause or a continue, then resumes the game view.
/// </summary>
public class TransitionToResumeController : MonoBehaviour
{
    public Text CountdownText;
    public int CountFrom = 3;

    public void StartCountDown()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        for (int i = CountFrom; i > 0; i--)
        {
            CountdownText.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        gameObject.SetActive(false);
        GameManager.Instance.GameView.ResumeGame();
    }
}
