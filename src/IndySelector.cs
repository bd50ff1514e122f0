using UnityEngine;
using UnityEngine.UI;

// Scene wiring (public fields):
//   CharacterIds - every character, each the Resources path of its prefab; a character is sold by
//                  the config offer whose "content" is its id (coins when "currencyCost" is set,
//                  in-app when the offer has store SKUs).
//   Display      - the IndyShopElement showing the current character (locked when not owned).
//   PlayButton   - shown for an owned character; BuyButton for one not owned.
//   PriceText    - the price of the character shown.
// Buttons: next -> Browse(1), previous -> Browse(-1).
/// <summary>
/// The character carousel: browse the characters, play with an owned one, buy or share one.
/// </summary>
public class IndySelector : MonoBehaviour
{
    public string[] CharacterIds;
    public IndyShopElement Display;
    public GameObject PlayButton;
    public GameObject BuyButton;
    public Text PriceText;

    private int _shown;

    private string ShownId
    {
        get { return CharacterIds[_shown]; }
    }

    private GameProgressData Game
    {
        get { return GameManager.Instance.GetCurrentSave().GameSave; }
    }

    private void OnEnable()
    {
        _shown = Mathf.Max(0, System.Array.IndexOf(CharacterIds, Game.SelectedCharacter));
        ShowCharacter();
    }

    public void Browse(int step)
    {
        _shown = (_shown + step + CharacterIds.Length) % CharacterIds.Length;
        ShowCharacter();
    }

    private void ShowCharacter()
    {
        bool owned = Game.OwnedCharacters.Contains(ShownId);
        // Init keeps the lock of a character already shown, so it is set here too.
        if (Display.Init(ShownId))
        {
            Display.Locked = !owned;
        }
        PlayButton.SetActive(owned);
        BuyButton.SetActive(!owned);
        Offer offer = GetOffer(ShownId);
        PriceText.text = offer == null ? string.Empty : offer.IsAnInApp ? offer.FormattedPrice : offer.CurrencyCost.Value.ToString();
    }

    private static Offer GetOffer(string characterId)
    {
        GameConfig config = LocalRegistryManager.GetLocalRegistry().Config;
        if (config.Offers != null)
        {
            foreach (Offer offer in config.Offers)
            {
                if (offer.Content.Value == characterId)
                {
                    return offer;
                }
            }
        }
        return null;
    }

    public void OnPlayButtonClicked()
    {
        if (Game.OwnedCharacters.Contains(ShownId))
        {
            Game.SelectedCharacter = ShownId;
            GameManager.Instance.StartaNewGame();
        }
    }

    /// <summary>
    /// onDone gets whether the character was bought.
    /// </summary>
    public void OnBuyclicked(CallbackInvoker.EventCallback onDone)
    {
        string id = ShownId;
        Offer offer = GetOffer(id);
        if (offer == null || Game.OwnedCharacters.Contains(id))
        {
            onDone(false);
        }
        else if (offer.IsAnInApp)
        {
            InAppManager.Instance.PurchaseInApp(offer, (success, bought) =>
            {
                if (success)
                {
                    Unlock(id);
                }
                onDone(success);
            });
        }
        else
        {
            bool paid = GameManager.Instance.SpendCurrency(offer.CurrencyCost.Value, "Character", id);
            if (paid)
            {
                Unlock(id);
            }
            onDone(paid);
        }
    }

    private void Unlock(string id)
    {
        Game.OwnedCharacters.Add(id);
        Game.SelectedCharacter = id;
        HyperCubePlatform.Instance.SaveGame(true);
        ShowCharacter();
    }

    public void OnShareClicked()
    {
        string title = LocalizationManager.Instance.Localize("share_title");
        string text = LocalizationManager.Instance.Format("share_character_message", ShownId);
        NativeFeaturesManager.Instance.SocialShare(title, text, (Texture2D)null);
    }
}
