// Stands in for the GAF plug-in's object interfaces (an animated object and its implementation
// data) with one plain class implementing both, for the scene and the tests to fill an asset.
using System;
using UnityEngine;

namespace GAFInternal.Objects
{
    public interface IGAFObject
    {
        IGAFObjectImpl impl { get; }
    }

    public interface IGAFObjectImpl
    {
        GAFObjectSerializedProperties serializedProperties { get; }

        Vector3[] initialVertices { get; }
    }

    [Serializable]
    public class GAFObjectSerializedProperties
    {
        // Offset in units added to the object's position.
        public Vector2 offset;
    }

    [Serializable]
    public class GAFObjectData : IGAFObject, IGAFObjectImpl
    {
        public GAFObjectSerializedProperties serializedProperties { get; set; }

        // The object's corners before any state is applied (at most four).
        public Vector3[] initialVertices { get; set; }

        public IGAFObjectImpl impl
        {
            get { return this; }
        }

        public GAFObjectData(Vector2 offset, params Vector3[] initialVertices)
        {
            serializedProperties = new GAFObjectSerializedProperties();
            serializedProperties.offset = offset;
            this.initialVertices = initialVertices;
        }
    }
}
