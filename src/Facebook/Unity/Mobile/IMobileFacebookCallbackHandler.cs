/*
 * Adds mobile-only completion callbacks to the base handler; each receives its outcome as a raw
 * string message.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);

        void OnRefreshCurrentAccessTokenComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);
    }
}
