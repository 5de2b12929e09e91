// Stand-in for FMOD for Unity (FMODUnity, FMOD, FMOD.Studio): nothing is heard; the RuntimeManager
// remembers each one-shot, each event instance and each bus volume, for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public struct ATTRIBUTES_3D { public Vector3 position; }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct EventInstance
    {
        internal int handle;
        FMODUnity.RuntimeManager.Instance State => FMODUnity.RuntimeManager.instances.TryGetValue(handle, out var s) ? s : null;

        /// <summary>Valid from CreateInstance until released; a released instance lives on while it plays.</summary>
        public bool isValid() => State is FMODUnity.RuntimeManager.Instance s && (!s.released || (s.started && !s.stopped));
        public void start() { if (isValid()) State.started = true; }
        public void stop(STOP_MODE mode) { if (isValid()) State.stopped = true; }
        public void release() { if (isValid()) State.released = true; }
        public void set3DAttributes(FMOD.ATTRIBUTES_3D attributes) { if (isValid()) State.position = attributes.position; }
    }

    public struct Bus
    {
        internal string path;
        public bool isValid() => path != null;
        public void setVolume(float volume) => FMODUnity.RuntimeManager.busVolumes[path] = volume;
    }
}

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
        public EventReference(string path) { Path = path; }
        public bool IsNull => string.IsNullOrEmpty(Path);
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 position) => new FMOD.ATTRIBUTES_3D { position = position };
    }

    public static class RuntimeManager
    {
        public class OneShot { public string path; public Vector3 position; public GameObject attachedTo; }
        public class Instance { public string path; public Vector3 position; public bool started, stopped, released; }

        public static readonly List<OneShot> oneShots = new List<OneShot>();
        internal static readonly Dictionary<int, Instance> instances = new Dictionary<int, Instance>();
        public static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
        static int nextHandle = 1;

        public static IEnumerable<Instance> Instances => instances.Values;

        internal static void Reset()
        {
            oneShots.Clear();
            instances.Clear();
            busVolumes.Clear();
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default) =>
            oneShots.Add(new OneShot { path = eventReference.Path, position = position });

        public static void PlayOneShotAttached(EventReference eventReference, GameObject gameObject) =>
            oneShots.Add(new OneShot { path = eventReference.Path, position = gameObject.transform.position, attachedTo = gameObject });

        public static FMOD.Studio.EventInstance CreateInstance(EventReference eventReference)
        {
            instances[nextHandle] = new Instance { path = eventReference.Path };
            return new FMOD.Studio.EventInstance { handle = nextHandle++ };
        }

        /// <summary>The bus of a "bus:/…" path; any other path gives an invalid bus.</summary>
        public static FMOD.Studio.Bus GetBus(string path) =>
            new FMOD.Studio.Bus { path = path != null && path.StartsWith("bus:/") ? path : null };
    }
}
