// Stand-in for the Facebook SDK example scene base classes (Facebook.Unity.Example, outside code; public here because
// the game's internal AppLinks derives from MenuBase): the menu draws in OnGUI, a button is clicked when the player
// clicked its label, and a result is printed. Written from the game's callers.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        protected bool Button(string label)
        {
            return Host.ConsumeGuiClick(label);
        }
    }

    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected void OnGUI()
        {
            GetGui();
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                Host.Notice("Facebook: null result");
                return;
            }
            IAppLinkResult appLink = result as IAppLinkResult;
            Host.Notice("Facebook: " + (string.IsNullOrEmpty(result.Error) ? "result " + result.RawResult : "error " + result.Error)
                + (appLink == null ? "" : ", app link '" + appLink.Url + "'"));
        }
    }
}
