// Stand-in for the Facebook SDK for Unity (Facebook.Unity results: ResultContainer, IAppInviteResult
// and the classes behind src's IResult family): not the SDK; RawResult is the JSON answer of the
// stand-in and ResultDictionary its parse (objects as Dictionary<string, object>, arrays as
// List<object>, numbers as long or double).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity {
    // App invite result (FB.Mobile.AppInvite).
    public interface IAppInviteResult : IResult {
    }

    internal class ResultContainer {
        public ResultContainer(string result) {
            RawResult = result;
            ResultDictionary = Parse(Json(result)) as IDictionary<string, object>;
        }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        // JSON text as it is: date-like strings stay strings
        internal static JToken Json(string text) {
            return JsonConvert.DeserializeObject<JToken>(text,
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        internal static object Parse(JToken token) {
            switch (token.Type) {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Parse(p.Value));
                case JTokenType.Array:
                    return token.Select(Parse).ToList();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    internal class ResultBase : IResult {
        internal ResultBase(ResultContainer result) {
            RawResult = result.RawResult;
            ResultDictionary = result.ResultDictionary;
            object error;
            if (ResultDictionary != null && ResultDictionary.TryGetValue("error", out error)) {
                var details = error as IDictionary<string, object>;
                Error = details != null ? (string)details["message"] : error.ToString();
            }
            object cancelled;
            Cancelled = ResultDictionary != null && ResultDictionary.TryGetValue("cancelled", out cancelled)
                && true.Equals(cancelled);
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }
    }

    internal class LoginResult : ResultBase, ILoginResult {
        internal LoginResult(ResultContainer result) : base(result) {
            AccessToken = AccessToken.CurrentAccessToken;
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal class GraphResult : ResultBase, IGraphResult {
        internal GraphResult(ResultContainer result) : base(result) {
            ResultList = ResultContainer.Parse(ResultContainer.Json(result.RawResult)) as IList<object>;
        }

        public IList<object> ResultList { get; private set; }

        /// <summary>
        /// Texture is always null in this stub, while the SDK's GraphResult carries the downloaded
        /// image when the Graph answer is a picture.
        /// </summary>
        public UnityEngine.Texture2D Texture { get { return null; } }
    }

    internal class AppRequestResult : ResultBase, IAppRequestResult {
        internal AppRequestResult(ResultContainer result) : base(result) {
            object value;
            if (ResultDictionary.TryGetValue("request", out value)) {
                RequestID = (string)value;
            }
            if (ResultDictionary.TryGetValue("to", out value)) {
                To = ((string)value).Split(',');
            }
        }

        public string RequestID { get; private set; }

        public IEnumerable<string> To { get; private set; }
    }

    internal class AppInviteResult : ResultBase, IAppInviteResult {
        internal AppInviteResult(ResultContainer result) : base(result) {
        }
    }
}
