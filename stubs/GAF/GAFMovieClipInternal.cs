// Stand-in for the GAF plug-in's movie clip core: a component that plays the timeline of its
// animation asset at 30 frames a second of game time, inside named sequences, fires the triggers of
// the frames it enters, and hands the asset's object states to setState when it loads them.
using System;
using System.Collections.Generic;
using GAFInternal.Assets;
using GAFInternal.Data;
using GAFInternal.Objects;
using UnityEngine;

namespace GAFInternal.Core
{
    public class GAFBaseClip : MonoBehaviour
    {
    }

    [Serializable]
    public class GAFAnimationPlayerSettings
    {
        public bool cacheStates = true;
        public float pixelsPerUnit = 100f;
        public float scale = 1f;
        public Vector2 pivotOffset;
    }

    public abstract class GAFMovieClipInternal<TManager> : GAFBaseClip where TManager : Component
    {
        const double FrameDuration = 1.0 / 30.0;

        public GAFAnimationAssetInternal asset;
        public GAFAnimationPlayerSettings settings = new GAFAnimationPlayerSettings();

        bool _loaded, _playing;
        uint _frame = 1;
        double _elapsed;
        int _changes;
        GAFSequenceData _sequence;
        Dictionary<uint, List<Action<GAFBaseClip>>> _triggers = new Dictionary<uint, List<Action<GAFBaseClip>>>();

        protected abstract void setState(ref GAFObjectStateData state, Dictionary<uint, IGAFObject> objects);

        // The sequence being played; before any setSequence, "Default" covering the whole timeline.
        public GAFSequenceData currentSequence
        {
            get { return _sequence ?? (_sequence = new GAFSequenceData("Default", 1, getFramesCount())); }
        }

        public uint getFramesCount()
        {
            return asset != null ? Math.Max(asset.frameCount, 1u) : 1u;
        }

        // Jumps to the first frame of the named sequence, playing or not; an unknown name changes nothing.
        public void setSequence(string name, bool playImmediately)
        {
            Load();
            GAFSequenceData sequence = asset != null ? asset.sequences.Find(s => s.name == name) : null;
            if (sequence == null) return;
            _sequence = sequence;
            Jump(sequence.startFrame, playImmediately);
        }

        public void gotoAndStop(uint frame)
        {
            Load();
            Jump(frame, false);
        }

        public void play()
        {
            Load();
            if (!_playing) Jump(_frame, true);
        }

        public void stop()
        {
            if (_playing) Jump(_frame, false);
        }

        void Jump(uint frame, bool playing)
        {
            _frame = Math.Clamp(frame, 1u, getFramesCount());
            _playing = playing;
            _elapsed = 0;
            _changes++;
        }

        public void addTrigger(Action<GAFBaseClip> callback, uint frame)
        {
            if (!_triggers.TryGetValue(frame, out List<Action<GAFBaseClip>> callbacks)) _triggers[frame] = callbacks = new List<Action<GAFBaseClip>>();
            callbacks.Add(callback);
        }

        public void removeAllTriggers()
        {
            _triggers.Clear();
        }

        // Hands every state to setState again; sequence, frame and playing are kept.
        public void reload()
        {
            _loaded = false;
            Load();
        }

        void Load()
        {
            if (_loaded) return;
            _loaded = true;
            if (asset == null) return;
            for (int i = 0; i < asset.states.Count; i++)
            {
                GAFObjectStateData state = asset.states[i];
                setState(ref state, asset.objects);
                asset.states[i] = state;
            }
        }

        // Advances a frame each 1/30 s, looping inside the sequence; a trigger that changes the
        // sequence, the frame or the playing state ends the step.
        void Update()
        {
            Load();
            if (!_playing) return;
            _elapsed += Time.deltaTime;
            while (_playing && _elapsed + 1e-6 >= FrameDuration)
            {
                _elapsed -= FrameDuration;
                GAFSequenceData sequence = currentSequence;
                _frame = _frame >= Math.Min(sequence.endFrame, getFramesCount()) ? sequence.startFrame : _frame + 1;
                int changes = _changes;
                if (_triggers.TryGetValue(_frame, out List<Action<GAFBaseClip>> callbacks))
                {
                    foreach (Action<GAFBaseClip> callback in callbacks.ToArray())
                    {
                        callback(this);
                        if (_changes != changes) break;
                    }
                }
                if (_changes != changes) break;
            }
        }
    }
}
