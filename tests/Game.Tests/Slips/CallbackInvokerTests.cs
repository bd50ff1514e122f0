using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class CallbackInvokerTests
    {
        // A due callback that cancels one scheduled before it leaves the one scheduled after it to run.
        [Fact]
        public void CancellingAnEarlierCallbackKeepsTheNextOne()
        {
            SlipScene.Begin();
            CallbackInvoker invoker = new GameObject("CallbackInvoker").AddComponent<CallbackInvoker>();
            List<string> ran = new List<string>();
            invoker.InvokeCallback(p => ran.Add("late"), null, 1f, "Late");
            invoker.InvokeCallback(p => invoker.CancelScheduledCallback("Late"), null, 0.5f);
            invoker.InvokeCallback(p => ran.Add("next"), null, 0.5f);

            Host.Run(1.5f);

            Assert.Equal(new[] { "next" }, ran);
        }
    }
}
