/*
 * Example menu that draws a button to fetch the app link and, on mobile only, a second button to
 * fetch deferred app link data. Both results go to the inherited HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(
                    HandleResult);
            }

            if (Constants.IsMobile)
            {
                if (this.Button("Fetch Deferred App Link"))
                {
                    FB.Mobile.FetchDeferredAppLinkData(
                        HandleResult);
                }
            }
        }
    }
}
