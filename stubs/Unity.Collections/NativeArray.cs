// Stand-in for Unity.Collections' NativeArray<T>: a struct over one managed buffer, so every copy of
// it (a job's field, say) reads and writes the same elements. Dispose frees the buffer and makes the
// array it is called on report !IsCreated; the other copies then throw on use.
using System;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        sealed class Buffer
        {
            public T[] items;
        }

        Buffer buffer;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            buffer = new Buffer { items = new T[length] };
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            buffer = new Buffer { items = (T[])array.Clone() };
        }

        public bool IsCreated => buffer != null;

        public int Length => Items.Length;

        public T this[int index]
        {
            get { return Items[index]; }
            set { Items[index] = value; }
        }

        T[] Items
        {
            get
            {
                Check();
                return buffer.items;
            }
        }

        void Check()
        {
            if (buffer?.items == null) throw new ObjectDisposedException("NativeArray", "The NativeArray has been deallocated");
        }

        public T[] ToArray() { return (T[])Items.Clone(); }

        public void Dispose()
        {
            Check();
            buffer.items = null;
            buffer = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableUnsafePtrRestrictionAttribute : Attribute { }
}
