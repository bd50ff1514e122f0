using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class LocalizationManagerTests
    {
        // The first reference's text is shorter than "$slip_name", and the second reference still gets its argument.
        [Fact]
        public void SecondReferenceAfterALengthChangeGetsItsArguments()
        {
            Host.Reset();
            LocalizationManager.Instance.LoadLocalizationFile("slip_line;$slip_name has $slip_coins{7}\nslip_name;Indiana\nslip_coins;{0} coins");

            Assert.Equal("Indiana has 7 coins", LocalizationManager.Instance.Localize("slip_line"));
        }
    }
}
