// Stands in for the GAF plug-in's movie clip core: a component that plays the timeline of its
// animation asset at 30 frames a second of game time, inside named sequences, firing triggers
// on the frames it enters, and hands the asset's object states to setState when it loads them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
        public Vector2 pivotOffset = Vector2.zero;
    }

    public abstract class GAFMovieClipInternal<TManager> : GAFBaseClip where TManager : Component
    {
        private const string defaultSequenceName = "Default";

        private const double frameDuration = 1.0 / 30.0;
        private const double frameEpsilon = 1e-6;

        public GAFAnimationAssetInternal asset;

        public GAFAnimationPlayerSettings settings = new GAFAnimationPlayerSettings();

        // Play state is runtime-only: it is kept outside the component's fields so that a clone
        // made by Instantiate starts fresh (no shared triggers), as Unity does for unserialized state.
        private sealed class PlayState
        {
            public bool loaded;
            public GAFAnimationAssetInternal loadedAsset;
            public GAFSequenceData sequence;
            public GAFSequenceData defaultSequence;
            public uint frame = 1;
            public bool playing;
            public double elapsed;
            public int changes;
            public readonly Dictionary<uint, List<Action<GAFBaseClip>>> triggers =
                new Dictionary<uint, List<Action<GAFBaseClip>>>();
        }

        private static readonly ConditionalWeakTable<GAFMovieClipInternal<TManager>, PlayState> playStates =
            new ConditionalWeakTable<GAFMovieClipInternal<TManager>, PlayState>();

        private PlayState runtime
        {
            get { return playStates.GetValue(this, key => new PlayState()); }
        }

        protected abstract void setState(ref GAFObjectStateData state, Dictionary<uint, IGAFObject> objects);

        // The sequence being played; before any setSequence, "Default" covering the whole timeline.
        public GAFSequenceData currentSequence
        {
            get
            {
                PlayState s = runtime;
                return s.sequence ?? getDefaultSequence(s);
            }
        }

        public uint getFramesCount()
        {
            ensureLoaded();
            return framesCount();
        }

        public uint getCurrentFrameNumber()
        {
            return runtime.frame;
        }

        public bool isPlaying()
        {
            return runtime.playing;
        }

        // Jumps to the first frame of the named sequence; plays from there if playImmediately,
        // otherwise stays stopped. An unknown name changes nothing.
        public void setSequence(string name, bool playImmediately)
        {
            ensureLoaded();
            PlayState s = runtime;
            GAFSequenceData sequence = findSequence(name);
            if (sequence == null)
            {
                return;
            }
            s.sequence = sequence;
            s.frame = clampFrame(sequence.startFrame);
            s.playing = playImmediately;
            s.elapsed = 0;
            s.changes++;
        }

        // Shows the given frame (clamped to the timeline) and stops; the sequence is kept.
        public void gotoAndStop(uint frame)
        {
            ensureLoaded();
            PlayState s = runtime;
            s.frame = clampFrame(frame);
            s.playing = false;
            s.elapsed = 0;
            s.changes++;
        }

        public void play()
        {
            ensureLoaded();
            PlayState s = runtime;
            if (!s.playing)
            {
                s.playing = true;
                s.elapsed = 0;
                s.changes++;
            }
        }

        public void stop()
        {
            PlayState s = runtime;
            if (s.playing)
            {
                s.playing = false;
                s.elapsed = 0;
                s.changes++;
            }
        }

        // Calls callback each time playback enters the frame; several callbacks per frame run in the
        // order they were added.
        public void addTrigger(Action<GAFBaseClip> callback, uint frame)
        {
            Dictionary<uint, List<Action<GAFBaseClip>>> triggers = runtime.triggers;
            List<Action<GAFBaseClip>> list;
            if (!triggers.TryGetValue(frame, out list))
            {
                list = new List<Action<GAFBaseClip>>();
                triggers.Add(frame, list);
            }
            list.Add(callback);
        }

        public void removeAllTriggers()
        {
            runtime.triggers.Clear();
        }

        // Hands every state of the asset to setState again; sequence, frame and playing are kept.
        public void reload()
        {
            load();
        }

        private void Update()
        {
            ensureLoaded();
            PlayState s = runtime;
            if (!s.playing)
            {
                s.elapsed = 0;
                return;
            }

            s.elapsed += Time.deltaTime;
            while (s.playing && s.elapsed + frameEpsilon >= frameDuration)
            {
                s.elapsed -= frameDuration;
                if (s.elapsed < 0)
                {
                    s.elapsed = 0;
                }

                int changes = s.changes;
                s.frame = nextFrame(s);
                fireTriggers(s, s.frame, changes);
                if (s.changes != changes)
                {
                    // A trigger changed the sequence, the frame or the playing state: the step ends.
                    break;
                }
            }
        }

        private void fireTriggers(PlayState s, uint frame, int changes)
        {
            List<Action<GAFBaseClip>> list;
            if (!s.triggers.TryGetValue(frame, out list))
            {
                return;
            }
            int count = list.Count;
            for (int i = 0; i < count && i < list.Count; i++)
            {
                Action<GAFBaseClip> callback = list[i];
                if (callback != null)
                {
                    callback(this);
                }
                if (s.changes != changes)
                {
                    return;
                }
                List<Action<GAFBaseClip>> current;
                if (!s.triggers.TryGetValue(frame, out current) || !ReferenceEquals(current, list))
                {
                    return;
                }
            }
        }

        private uint nextFrame(PlayState s)
        {
            GAFSequenceData sequence = s.sequence ?? getDefaultSequence(s);
            uint last = Math.Min(Math.Max(sequence.endFrame, 1u), framesCount());
            uint first = Math.Min(Math.Max(sequence.startFrame, 1u), last);
            if (s.frame >= last)
            {
                return first;
            }
            return s.frame + 1;
        }

        private void ensureLoaded()
        {
            PlayState s = runtime;
            if (!s.loaded || !ReferenceEquals(s.loadedAsset, asset))
            {
                load();
            }
        }

        private void load()
        {
            PlayState s = runtime;
            bool assetChanged = s.loaded && !ReferenceEquals(s.loadedAsset, asset);
            s.loaded = true;
            s.loadedAsset = asset;

            if (assetChanged)
            {
                if (s.sequence != null)
                {
                    s.sequence = findSequence(s.sequence.name);
                }
                s.frame = clampFrame(s.frame);
            }

            if (ReferenceEquals(asset, null) || asset.states == null)
            {
                return;
            }

            Dictionary<uint, IGAFObject> objects = asset.objects ?? new Dictionary<uint, IGAFObject>();
            List<GAFObjectStateData> states = asset.states;
            for (int i = 0; i < states.Count; i++)
            {
                GAFObjectStateData data = states[i];
                if (data == null || !objects.ContainsKey(data.id))
                {
                    continue;
                }
                setState(ref data, objects);
                states[i] = data;
            }
        }

        private uint framesCount()
        {
            if (ReferenceEquals(asset, null))
            {
                return 1;
            }
            return Math.Max(asset.frameCount, 1u);
        }

        private uint clampFrame(uint frame)
        {
            return Math.Min(Math.Max(frame, 1u), framesCount());
        }

        private GAFSequenceData findSequence(string name)
        {
            if (!ReferenceEquals(asset, null) && asset.sequences != null)
            {
                foreach (GAFSequenceData sequence in asset.sequences)
                {
                    if (sequence != null && sequence.name == name)
                    {
                        return sequence;
                    }
                }
            }
            if (name == defaultSequenceName)
            {
                return getDefaultSequence(runtime);
            }
            return null;
        }

        private GAFSequenceData getDefaultSequence(PlayState s)
        {
            uint frames = framesCount();
            if (s.defaultSequence == null || s.defaultSequence.endFrame != frames)
            {
                s.defaultSequence = new GAFSequenceData(defaultSequenceName, 1, frames);
            }
            return s.defaultSequence;
        }
    }
}
