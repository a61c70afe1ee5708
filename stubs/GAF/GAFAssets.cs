// Stands in for the GAF plug-in's internal asset classes: the converted animation (frame count,
// named sequences, objects and their per-frame states) and its textures resource.
using System;
using System.Collections.Generic;
using GAFInternal.Data;
using GAFInternal.Objects;

namespace GAFInternal.Assets
{
    [Serializable]
    public class GAFAnimationAssetInternal : UnityEngine.Object
    {
        // Number of frames of the whole timeline (frames are numbered from 1).
        public uint frameCount = 1;

        // Named parts of the timeline, each with its first and last frame.
        public List<GAFSequenceData> sequences = new List<GAFSequenceData>();

        // The animated objects, by id.
        public Dictionary<uint, IGAFObject> objects = new Dictionary<uint, IGAFObject>();

        // The objects' states (one per object and frame in the plug-in).
        public List<GAFObjectStateData> states = new List<GAFObjectStateData>();
    }

    [Serializable]
    public class GAFTexturesResourceInternal : UnityEngine.Object
    {
    }
}
