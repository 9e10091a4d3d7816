/*
 * Delegate types for SDK init, Unity hide or show notices, and typed IResult callbacks.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
