/// <summary>
/// Internal contract that exposes one read-only flag, isSingletonObject.
/// </summary>
internal interface ISingletonMonoBehaviour
{
    bool isSingletonObject { get; }
}
