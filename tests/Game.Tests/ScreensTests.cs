/*
 * Drives the menu screens of the booted game through their own objects. It buys a character with
 * seeded coins, reads the coin shop's offer rows and checks the order and names of the language
 * list. It also confirms that every language resolves every key the scene and the toggle use, and
 * that a missing image yields the error texture. The language tests switch back to "en" at the
 * end, so later tests read English text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The character select, the coin shop, the language list and the resources they show, in the player's scene.
    /// </summary>
    public class ScreensTests
    {
        [Fact]
        public void ACharacterBoughtWithCoinsShowsUnlocked()
        {
            GameManager game = GameManagerTests.Boot();
            // 1000 coins and Browse(1), a move to the next character, set up the purchase. The
            // test expects that character to be Ninja and to show as unlocked after buying.
            game.GetCurrentSave().CurrencyAmount = 1000L;
            game.CharacterSelect.gameObject.SetActive(true);
            game.CharacterSelect.CharactersManager.Browse(1);

            game.CharacterSelect.PurchaseSelectedCharacter();

            Assert.Contains("Ninja", game.GetCurrentSave().GameSave.OwnedCharacters);
            Assert.False(game.CharacterSelect.CharactersManager.Display.Locked);
        }

        [Fact]
        public void TheCoinShopShowsEachInAppCoinOfferWithItsAmountAndPrice()
        {
            // A fresh registry, as a new program has, so its offers are the bundled config's.
            LocalRegistryManager.EraseRegistry();
            GameManager game = GameManagerTests.Boot();

            game.OpenCoinShop();

            // Each row is compared as button name, then its label text (amount, dash, price), in
            // shop order.
            Assert.Equal(new[] { "coins_small 500 - N/A", "coins_medium 1500 - N/A", "coins_large 5000 - N/A" },
                game.CoinShop.OfferButtons.Select(b => b.name + " " + b.GetComponentInChildren<Text>().text));
        }

        [Fact]
        public void TheLanguageListShowsTheDeviceLanguageFirstThenTheOthersByName()
        {
            GameManager game = GameManagerTests.Boot();

            game.LanguageList.SetActive(true);
            game.LanguageButtons.First(b => b.name == "Français").ThisButton.onClick.Invoke();
            // The suffix is read right after the click and before switching back to English.
            string picked = LocalizationManager.Instance.LanguageCodeSuffix;
            game.ChangeLanguageTo("en");

            // The rows' names are what the player's `click` finds them by.
            string[] shown = { "English", "Deutsch", "Español", "Français", "Italiano" };
            // After the switch to "en", English comes first and the rest follow by name. The same
            // names are the buttons' object names.
            Assert.Equal(shown, game.LanguageButtons.Select(b => b.LanguageName.text));
            Assert.Equal(shown, game.LanguageButtons.Select(b => b.name));
            Assert.Equal("fr", picked);
        }

        [Fact]
        public void EveryLanguageFileHoldsEveryKeyTheCodeNames()
        {
            GameManager game = GameManagerTests.Boot();
            ToggleButtonScript toggle = new GameObject("Toggle").AddComponent<ToggleButtonScript>();
            // Keys come from every LocalizedTextField and TextLocalizer in the scene, with empty
            // ones dropped. The fresh toggle adds its on and off strings.
            List<string> keys = Host.AllGameObjects.SelectMany(go => go.GetComponents<LocalizedTextField>()).Select(f => f.LocalizedText)
                .Concat(Host.AllGameObjects.SelectMany(go => go.GetComponents<TextLocalizer>()).Select(l => l.LocalizationKey))
                .Where(k => !string.IsNullOrEmpty(k)).Concat(new[] { toggle.OnString, toggle.OffString }).ToList();
            // Each branch of LocalizeTime, with one and with more of each unit.
            TimeSpan[] spans = { new TimeSpan(1, 1, 0, 0), new TimeSpan(2, 2, 0, 0), new TimeSpan(1, 1, 0), new TimeSpan(2, 2, 0), new TimeSpan(0, 1, 1), new TimeSpan(0, 2, 2) };

            foreach (string code in LocalizationManager.SupportedLocales)
            {
                game.ChangeLanguageTo(code);
                Assert.Equal(code, LocalizationManager.Instance.LanguageCodeSuffix);
                // A key that Localize returns unchanged counts as missing from that language.
                Assert.All(keys, k => Assert.NotEqual(k, LocalizationManager.Instance.Localize(k)));
                // Any "time_" left in the text means a time key went untranslated, in either form
                // of LocalizeTime.
                Assert.All(spans, s => Assert.DoesNotContain("time_", LocalizationManager.Instance.LocalizeTime(s) + LocalizationManager.Instance.LocalizeTime(s, true)));
            }
            game.ChangeLanguageTo("en");
        }

        [Fact]
        public void AMissingImageIsAnsweredWithTheErrorTexture()
        {
            GameManagerTests.Boot();
            Texture2D texture = null;

            // The callback gets the name and the texture. The one second of frames allows an
            // answer that comes after a load.
            ImageManager.Instance.GetTexture("no_such_image.png", (name, t) => texture = t);
            Host.Run(1f);

            Assert.Equal("errorTex", texture.name);
            Assert.Equal(8, texture.width);
        }
    }
}
