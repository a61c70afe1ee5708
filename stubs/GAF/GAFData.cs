// Stands in for the GAF plug-in's timeline data: an object's state on a frame, and a named
// sequence of frames.
using System;
using UnityEngine;

namespace GAFInternal.Data
{
    [Serializable]
    public class GAFObjectStateData
    {
        public uint id;

        // The 2x2 linear part of the state's transform: x' = a x + c y, y' = b x + d y.
        public float a;
        public float b;
        public float c;
        public float d;

        // Position in pixels.
        public Vector2 localPosition;

        // Filled by the clip's setState when it caches states.
        public Vector3[] vertices;

        public GAFObjectStateData(uint id)
        {
            this.id = id;
        }
    }

    [Serializable]
    public class GAFSequenceData
    {
        public string name;
        public uint startFrame;
        public uint endFrame;

        public GAFSequenceData(string name, uint startFrame, uint endFrame)
        {
            this.name = name;
            this.startFrame = startFrame;
            this.endFrame = endFrame;
        }
    }
}
