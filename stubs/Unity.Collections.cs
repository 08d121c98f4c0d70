// Stand-in for Unity's Collections package (Unity.Collections): a NativeArray over a managed
// array, and the allocator and attribute types that the game names.
using System;

namespace Unity.Collections
{
    public enum Allocator { TempJob }

    public enum NativeArrayOptions { ClearMemory }

    public struct NativeArray<T> : IDisposable
    {
        T[] _items;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            _items = new T[length];
        }

        internal NativeArray(T[] items) { _items = items; }

        public int Length => _items.Length;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public T[] ToArray() => (T[])_items.Clone();

        public void Dispose() => _items = null;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute { }

    /// <summary>Only named as a component field's type.</summary>
    public struct FixedString32Bytes { }
}
