using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class SecureValueConverterTests
    {
        // A plain JSON number, read as a long, loads into an int holder.
        [Fact]
        public void IntHolderLoadsFromAJsonNumber()
        {
            Host.Reset();
            SecureValue<int> count = JsonConvert.DeserializeObject<SecureValue<int>>("5", new SecureValueConverter<int>());

            Assert.Equal(5, count.Value);
        }
    }
}
