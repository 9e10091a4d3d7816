/*
 * Adds mobile-only result handlers to the base interface; each receives its outcome wrapped in a
 * ResultContainer, not a raw string.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookResultHandler : IFacebookResultHandler
    {        
        void OnAppInviteComplete(ResultContainer resultContainer);

        void OnRefreshCurrentAccessTokenComplete(ResultContainer resultContainer);

        void OnFetchDeferredAppLinkComplete(ResultContainer resultContainer);
    }
}
