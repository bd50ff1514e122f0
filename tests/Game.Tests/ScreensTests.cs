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
            game.GetCurrentSave().CurrencyAmount = 1000L;
            game.CharacterSelect.gameObject.SetActive(true);
            game.CharacterSelect.CharactersManager.Browse(1);

            game.CharacterSelect.PurchaseSelectedCharacter();

            Assert.Contains("Ninja", game.GetCurrentSave().GameSave.OwnedCharacters);
            Assert.False(game.CharacterSelect.CharactersManager.Display.Locked);
        }
    }
}
