// Stand-in for the Google Play services binding (Com.Google.Android.Gms.Common.Api.Status), the type
// that src/Com's Result interface returns: not the binding; nothing creates or reads one.
namespace Com.Google.Android.Gms.Common.Api {
    public class Status {
    }
}
