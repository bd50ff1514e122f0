/*
 * Runs the home menu: starting a game after an interstitial unless ads are disabled, opening the
 * gacha screen, the tutorial replay popup and Escape handling. _canCloseGame decides whether
 * Escape opens the exit-game popup. It is cleared while a game is starting, while the tutorial
 * popup is open or while the exit popup is shown, and callbacks or re-enabling set it again. On
 * each enable, SetFakeTitle fills the title with a random phrase from GenerateSubTitle and narrows
 * the text box until the text nearly fills the allowed height. The first enable reuses the loading
 * screen's title so both screens match.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeMenuController : MonoBehaviour
{

    public GameObject TutoPopup;

    public Text FakeTitleText;

    bool _canCloseGame;

    public TextLocalizer TapToPlayText;

    public Text FakeTitleTextLoadingScreen;

    public void StartNewGame()
    {

        _canCloseGame = false;
        if (GameManager.Instance.AreAdsDisabled())
        {
            GameManager.Instance.StartaNewGame();

        }
        else
        {
            // The callback ignores its bool argument, so the game starts whatever the interstitial
            // reports.
            HyperCubePlatform.Instance.DisplayInterstitialAd("FirstPlayInterstitial"
                , b => { GameManager.Instance.StartaNewGame();});
        }
    }

    public void GoToCatGatcha()
    {
        // Character select and this menu are turned off before the gacha screen is turned on.
        GameManager.Instance.CharacterSelect.gameObject.SetActive(false);
        gameObject.SetActive(false);
        GameManager.Instance.Gacha.gameObject.SetActive(true);
    }


    bool _firstTime = true;
    void OnEnable()
    {
        if (_firstTime)
        {
            // Only the first enable copies the loading screen's title; each later enable rolls a
            // new random one.
            SetFakeTitle(FakeTitleText,FakeTitleTextLoadingScreen.text);
            _firstTime = false;
        }
        else
        {
            SetFakeTitle(FakeTitleText);
        }
        _canCloseGame = true;
        UpdateDisplay();
        TutoPopup.SetActive(false);
        // Keeps the gameplay object active behind the menu.
        GameManager.Instance.GameView.GamePlay.gameObject.SetActive(true);

    }


    /// <summary>
    /// Tries titles until one fits. Each attempt resets the box to a pixelMargin of 470.5 on each
    /// side of the anchors and rejects any title taller than 178. A title shorter than 89 is kept
    /// at full width. Otherwise the margin shrinks by 10 until the height reaches 178 or the margin
    /// drops to 90 or less, then steps back 10. For example, if the height first reaches 178 at a
    /// margin of 300.5, the final margin is 310.5, and the narrowest possible is 90.5.
    /// </summary>
    public static void SetFakeTitle(Text text, string defaultText = null)
    {
        bool titleKept = false;
        float maxSize = 178f, minSize = 89f;
        RectTransform rect = text.transform as RectTransform;
        Vector2 minBound = rect.offsetMin, maxBound = rect.offsetMax;

        do
        {
            if (string.IsNullOrEmpty(defaultText))
            {
                text.text = GenerateSubTitle();
            }
            else
            {
                text.text = defaultText;
                // defaultText is used for the first attempt only; if it proves too tall, later
                // attempts generate random titles.
                defaultText = null;
            }
            float pixelMargin = 470.5f;
            minBound.x = -pixelMargin;
            maxBound.x = pixelMargin;

            rect.offsetMin = minBound;
            rect.offsetMax = maxBound;
            if (text.preferredHeight > maxSize)
            {
                // In a do-while, continue jumps to the loop condition; titleKept is still false,
                // so a new title is tried.
                continue;
            }
            titleKept = true;
            if (text.preferredHeight < minSize)
            {
                break;
            }
            do
            {
                pixelMargin -= 10f;
                minBound.x = -pixelMargin;
                maxBound.x = pixelMargin;

                rect.offsetMin = minBound;
                rect.offsetMax = maxBound;
            }
            while (pixelMargin > 90f && text.preferredHeight < maxSize);
            // Steps back to the last margin tested before the loop stopped.
            pixelMargin += 10f;
            minBound.x = -pixelMargin;
            maxBound.x = pixelMargin;

            rect.offsetMin = minBound;
            rect.offsetMax = maxBound;
        }
        while (!titleKept);
    }

	void OnDisable()
    {
        _canCloseGame = false;
    }

    public void UpdateDisplay()
    {
        TapToPlayText.LocalizeText();
        GameManager.Instance.UpdateCurrencyDisplay();
    }


    void Update()
    {
        // The exit popup opens only when no other MonoBehaviourPopup is displayed, and the flag is
        // cleared until OnExitGamePopupClosed sets it again.
        if (_canCloseGame && !MonoBehaviourPopup.APopIsDisplayed && Input.GetKeyUp(KeyCode.Escape))
        {
            _canCloseGame = false;
            HyperCubeCanvas.Instance.DisplayExitgame(OnExitGamePopupClosed);
        }
        // _canCloseGame stays false while the tutorial popup is open, so Escape only closes that
        // popup here; closing the game is re-enabled through CallbackInvoker with a 0.5f argument.
        if (Input.GetKeyUp(KeyCode.Escape) && TutoPopup.activeInHierarchy)
        {
            TutoPopup.SetActive(false);
            CallbackInvoker.Instance.InvokeCallback(ReEnableClose, null, 0.5f);
        }
    }

    void ReEnableClose(object param)
    {
        _canCloseGame = true;
    }

    void OnExitGamePopupClosed(object param)
    {
        _canCloseGame = true;
    }
    /// <summary>
    /// Only opens the confirmation popup; ReplayTutorial turns on tutorial mode and starts the
    /// game, and CancelReplayTotorial restores Escape handling.
    /// </summary>
    public void SetTutorialModeAndPlay()
    {
        GameManager.AutoReplayTutoPopupCounter = 0;
        _canCloseGame = false;
        TutoPopup.SetActive(true);
    }
    public void CancelReplayTotorial()
    {
        TutoPopup.SetActive(false);
        _canCloseGame = true;
    }

	public void ReplayTutorial()
    {
        TutoPopup.SetActive(false);
        GameManager.Instance.TutorialModeIsOn = true;
        StartNewGame();
    }

    /// <summary>
    /// Picks one of six templates and then fills each placeholder with a random word from its list.
    /// Templates without a given placeholder leave that pick unused. For example, "and the (object)
    /// of (qualifier)" can become "and the Crypt of Jade". Every result begins with "and the".
    /// </summary>
    static string GenerateSubTitle()
    {
        string fstr = "";
        string[] phraseFormats = new string[]{
            "and the (adj) (object)",
            "and the (adj) (object) of (qualifier)",
            "and the (object) of (qualifier)",
            "and the (subject) of the (object) of (qualifier)",
            "and the (subject) of the (adj) (object)",
            "and the (subject) of the (adj) (object) of (qualifier)",
        };
        fstr = phraseFormats[UnityEngine.Random.Range(0, phraseFormats.Length)];
        string[] subjects = new string[] {
            "Fate",
            "Destiny",
            "Curse",
            "Fear",
            "Shadow",
            "Plague",
            "Raiders",
            "Escape",
            "Descent",
            "Treasure",
            "Return",
            "Pursuit",
            "Legend",
            "Prophecy",
            "Deception",
            "Abyss",
            "Adventure",
        };
        string[] objects = new string[] {
            "Book",
            "Temple",
            "Desert",
            "Mountain",
            "Volcano",
            "Jungle",
            "Spirit",
            "Pyramid",
            "Warrior",
            "Scorpion",
            "Scarab",
            "Skull",
            "Ark",
            "Armadillo",
            "Crypt",
            "Castle",
            "Dragon",
            "Fortress",
            "Wizard",
            "Idol",
            "Scepter",
            "Sword",
            "Ring",
            "Sushi",
            "Spear",
            "Kings",
            "Thieves",
            "Labrador",
            "Cavern",
            "Tamagochi",
            "GameBoy",
            "Tweet",
            "Gate",
            "Toaster",
            "Lobster",
        };
        string[] qualifiers = new string[] {
            "War",
            "Doom",
            "Hell",
            "Glory",
            "Jade",
            "Darkness",
            "Pixels",
            "Beer",
            "the Night",
            "Dreams",
            "Evil",
            "Fire",
            "Ice",
            "the Winds",
            "Fate",
            "Code",
            "Shame",
            "Wax",
            "Goo",
            "Poo",
            "Fortune",
            "Love",
            "Danger",
            "Fear",
            "Destiny"
        };
        string[] adjective = new string[]{
            "Golden",
            "Dark",
            "Holy",
            "Forbidden",
            "Crystal",
            "Haunted",
            "Mighty",
            "Green",
            "Red",
            "Pixel",
            "Voxel",
            "Magic",
            "Lost",
            "Shining",
            "Jelly",
            "Ninja",
            "Vegan",
            "Lava",
            "Flying",
            "Zombie",
            "Golden"
        };
        fstr = fstr.Replace("(subject)", subjects[UnityEngine.Random.Range(0, subjects.Length)]);
        fstr = fstr.Replace("(object)", objects[UnityEngine.Random.Range(0, objects.Length)]);
        fstr = fstr.Replace("(qualifier)", qualifiers[UnityEngine.Random.Range(0, qualifiers.Length)]);
        fstr = fstr.Replace("(adj)", adjective[UnityEngine.Random.Range(0, adjective.Length)]);
        return fstr;
    }
}
