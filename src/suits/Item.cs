/*
 * Component giving an entity a short label in a fixed-size 32-byte string.
 */
using Unity.Entities;
using UnityEngine;

namespace suits
{
    public struct Item : IComponentData
    {
        public Unity.Collections.FixedString32Bytes Label;
    }
}
