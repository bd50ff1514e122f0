using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   UI            - the screen's buttons and price, hidden while the animation plays.
//   GachaAnim     - the gacha scene (GachaAnimScript with an Animator, active with this screen); its
//                   "GachaOpen" state calls OpenDoor, LightTorch and, at its end, EndOfAnim.
//   RewardDisplay - shows the character won (CharacterUIDisplayer).
//   PriceText     - the Text showing the price (GameConfig GachaPrice).
//   Characters    - the character select's IndySelector; the gacha draws from its CharacterIds.
// Buttons: draw -> OnDrawClicked, back -> OnBackClicked.
/// <summary>
/// The gacha screen: pays the price, plays the animation and gives a character not yet owned.
/// </summary>
public class GachaMenuController : MonoBehaviour
{
    public GameObject UI;
    public GachaAnimScript GachaAnim;
    public CharacterUIDisplayer RewardDisplay;
    public Text PriceText;
    public IndySelector Characters;

    private string _reward;

    private void OnEnable()
    {
        RewardDisplay.CleanDisplayer();
        PriceText.text = LocalRegistryManager.GetLocalRegistry().Config.GachaPrice.ToString();
        HideUI(false);
    }

    public void OnDrawClicked()
    {
        GameProgressData game = GameManager.Instance.GetCurrentSave().GameSave;
        List<string> notOwned = new List<string>();
        foreach (string id in Characters.CharacterIds)
        {
            if (!game.OwnedCharacters.Contains(id))
            {
                notOwned.Add(id);
            }
        }
        if (notOwned.Count == 0)
        {
            HyperCubeCanvas.Instance.ShowMessagePopup("gacha_allowned_message");
            return;
        }
        if (!GameManager.Instance.SpendCurrency(LocalRegistryManager.GetLocalRegistry().Config.GachaPrice, "Gacha", "Gacha"))
        {
            return;
        }
        // Given at once, so a run cut during the animation keeps what was paid for.
        _reward = notOwned[Random.Range(0, notOwned.Count)];
        game.OwnedCharacters.Add(_reward);
        game.SelectedCharacter = _reward;
        HyperCubePlatform.Instance.SaveGame(false);

        HideUI(true);
        RewardDisplay.CleanDisplayer();
        GachaAnim.GetComponent<Animator>().Play("GachaOpen", 0);
    }

    /// <summary>
    /// The end of the animation: shows the character won.
    /// </summary>
    public void OnGachaDisplayed()
    {
        RewardDisplay.Init(_reward);
        HideUI(false);
    }

    public void HideUI(bool hide)
    {
        UI.SetActive(!hide);
    }

    public void OnBackClicked()
    {
        GameManager.Instance.ReturnToHomeMenu(true);
    }
}
