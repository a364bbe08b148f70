// Stand-in for FMOD's Unity integration (FMOD, FMOD.Studio, FMODUnity): a sound device that plays nothing
// and records which events started or stopped and which parameters were set, so that a test can read them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT
    }

    public struct EventInstance
    {
        internal string path;

        public RESULT start()
        {
            FMODUnity.RuntimeManager.started.Add(path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            FMODUnity.RuntimeManager.stopped.Add(path);
            return RESULT.OK;
        }

        public RESULT release() => RESULT.OK;
    }
}

namespace FMODUnity
{
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        /// <summary>The path of every event started, in order.</summary>
        public static readonly List<string> started = new List<string>();
        /// <summary>The path of every event instance stopped, in order.</summary>
        public static readonly List<string> stopped = new List<string>();

        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance { path = path };
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef]
        public string Event = "";
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        bool playing;

        public void Play()
        {
            playing = true;
            RuntimeManager.started.Add(Event);
        }

        public bool IsPlaying() => playing;
        public void SetParameter(string name, float value) => parameters[name] = value;
    }
}
