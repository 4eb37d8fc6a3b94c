// Stand-in for Il2CppInterop's arrays: a managed array behind the interop array types.
using System.Collections;

namespace Il2CppInterop.Runtime.InteropTypes.Arrays;

/// <summary>
/// Indexer writes reach the passed array directly; nothing is copied.
/// </summary>
public class Il2CppArrayBase<T>(T[] items) : IEnumerable<T>
{
    public int Length => items.Length;

    public T this[int i]
    {
        get => items[i];
        set => items[i] = value;
    }

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class Il2CppReferenceArray<T>(T[] items) : Il2CppArrayBase<T>(items)
{
    public Il2CppReferenceArray(long size) : this(new T[size]) { }
}
