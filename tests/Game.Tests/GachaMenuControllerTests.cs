/*
 * Boots to the home menu with a fresh save and gives the player the gacha price plus 10 coins. It
 * then draws once and checks the payment and the new selected character, and that the gacha UI
 * stays hidden until 3.5 seconds of engine time have run.
 */
using Xunit;

namespace Game.Tests
{
    public class GachaMenuControllerTests
    {
        [Fact]
        public void DrawPaysThePriceGivesANewCharacterAndShowsItAfterTheAnimation()
        {
            GameManager game = GameManagerTests.Boot();
            int price = LocalRegistryManager.GetLocalRegistry().Config.GachaPrice;
            game.GetCurrentSave().CurrencyAmount = price + 10L;
            game.MenuController.GoToCatGatcha();

            game.Gacha.OnDrawClicked();

            GameProgressData save = game.GetCurrentSave().GameSave;
            Assert.Equal(10L, game.GetCurrentSave().CurrencyAmount.Value);
            // Two owned characters is taken to mean the draw added one to the single character a
            // fresh save starts with.
            Assert.Equal(2, save.OwnedCharacters.Count);
            Assert.NotEqual("Indy", save.SelectedCharacter);
            Assert.False(game.Gacha.UI.activeSelf);
            UnityEngine.Host.Run(3.5f);
            Assert.True(game.Gacha.UI.activeSelf);
            Assert.True(game.Gacha.RewardDisplay.CharacterRoot.activeSelf);
        }
    }
}
