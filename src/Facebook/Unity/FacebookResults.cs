namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result interface.
    /// All Facebook calls that use <see cref="Facebook.Unity.FacebookDelegate{T}"/> results
    /// implement this interface.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Error is a string, separate from the Cancelled flag below.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Parsed form of the response, next to RawResult below.
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Unparsed response text behind ResultDictionary.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// Cancelled is its own flag, apart from Error.
        /// </summary>
        bool Cancelled { get; }
    }

    /// <summary>
    /// Login result.
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.LogInAsync(System.String, Facebook.Unity.FacebookDelegate{Facebook.Unity.ILoginResult})"/>
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Login and refresh results expose the token through the same property shape.
        /// </summary>
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// Refresh of token result. Facebook.Unity.
    /// <see cref="Facebook.Unity.FB.Mobile.RefreshCurrentAccessTokenAsync(Facebook.Unity.FacebookDelegate{Facebook.Unity.IAccessTokenRefreshResult})"/>
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// Separate interface from ILoginResult despite the identical member.
        /// </summary>
        AccessToken AccessToken { get; }
    }
	
	/// <summary>
    /// App link result Facebook.Unity.
    /// <see cref="Facebook.Unity.FB.Mobile.FetchDeferredAppLinkAsync(Facebook.Unity.FacebookDelegate{Facebook.Unity.IAppLinkResult})"/>
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Url and TargetUrl are distinct strings on the same result.
        /// </summary>
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        /// <summary>
        /// Extra app-link data comes as a string-keyed dictionary.
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }

    /// <summary>
    /// Share result.
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.API(System.String, Facebook.Unity.HttpMethod, Facebook.Unity.FacebookDelegate{Facebook.Unity.GraphResult}, System.Collections.Generic.IDictionary{System.String,System.String})"/>
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Graph results may carry a list, a texture, or both fields.
        /// </summary>
        IList<object> ResultList { get; }

        UnityEngine.Texture2D Texture { get; }
    }

    /// <summary>
    /// Payment result.
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.Canvas.Pay(System.String, System.String, System.String, System.String, System.Collections.Generic.IList{System.Object}, System.Int32?, System.String, System.String, System.String, System.String, Facebook.Unity.FacebookDelegate{Facebook.Unity.IPayResult})"/>
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.Canvas.Pay(System.String, System.String, System.String, System.String, System.Collections.Generic.IList{System.Object}, System.Int32?, System.String, System.String, System.String, System.String, System.String, System.Collections.Generic.IDictionary{System.String,System.Object}, Facebook.Unity.FacebookDelegate{Facebook.Unity.IPayResult})"/>
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.Canvas.PayPremium(Facebook.Unity.FacebookDelegate{Facebook.Unity.IPayResult})"/>
    /// </summary>
    public interface IPayResult : IResult
    {
        /// <summary>
        /// A numeric long code alongside the string Error inherited from IResult.
        /// </summary>
        long ErrorCode { get; }
    }

    /// <summary>
    /// App request result.
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.Canvas.AppRequest(System.String, System.Collections.Generic.IEnumerable{System.String}, System.Nullable{Facebook.Unity.OGActionType}, System.String, System.Collections.Generic.IEnumerable{System.Object}, System.Collections.Generic.IEnumerable{System.String}, System.Nullable{System.Int32}, System.String, Facebook.Unity.FacebookDelegate{Facebook.Unity.IAppRequestResult})"/>
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.Canvas.AppRequest(System.String, Facebook.Unity.OGActionType, System.String, System.Collections.Generic.IEnumerable{System.Object}, System.Collections.Generic.IEnumerable{System.String}, System.Nullable{System.Int32}, System.String, Facebook.Unity.FacebookDelegate{Facebook.Unity.IAppRequestResult})"/>
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        /// <summary>
        /// Recipients are a sequence of strings, not a single ID.
        /// </summary>
        IEnumerable<string> To { get; }
    }

    /// <summary>
    /// Share result.
    /// Facebook.Unity.<see cref="Facebook.Unity.FB.ShareLink(System.Uri, System.String, System.String, System.Uri, FacebookDelegate{ShareResult})"/>
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// The shared post's ID comes back as a string.
        /// </summary>
        string PostId { get; }
    }

    /// <summary>
    /// Group create result.
    /// <see cref="Facebook.Unity.FB.Canvas.CreateGroup(System.String, System.String, System.String, System.String, Facebook.Unity.FacebookDelegate{Facebook.Unity.IGroupCreateResult})"/>
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// The created group's ID comes back as a string.
        /// </summary>
        string GroupId { get; }
    }

    /// <summary>
    /// Internal-only; adds CallbackId on top of the public IResult members.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
