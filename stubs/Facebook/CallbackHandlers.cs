// Stand-in for the Facebook SDK for Unity (Facebook.Unity.IFacebookCallbackHandler and
// IFacebookResultHandler, the internal bases of src/Facebook/Unity/Mobile's handlers): not the SDK;
// the stand-in answers its calls itself, so nothing implements or calls them.
namespace Facebook.Unity {
    internal interface IFacebookCallbackHandler {
    }

    internal interface IFacebookResultHandler {
    }
}
