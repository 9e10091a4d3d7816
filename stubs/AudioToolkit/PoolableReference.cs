// Stand-in for ClockStone's Audio Toolkit (PoolableReference<T>): not the library; a reference to
// a pooled sound that reads null once the sound was stopped (given back to the pool).
public class PoolableReference<T> where T : AudioObject {
    private readonly T _reference;

    public PoolableReference(T reference) {
        _reference = reference;
    }

    public T Get() {
        return _reference == null || _reference.stopped ? null : _reference;
    }
}
