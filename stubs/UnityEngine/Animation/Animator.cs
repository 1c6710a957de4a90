// Stand-in for UnityEngine (the Unity engine, not rebuilt): Animator without controller assets: it keeps parameters, layer weights and the state named by Play/CrossFade; a controller the host describes adds states, transitions, events and root motion.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    // a controller asset: the scene builders (the host) give it the states and transitions the real asset holds
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
        internal readonly List<(int layer, string from, string to, Func<Animator, bool> when)> transitions = new List<(int, string, string, Func<Animator, bool>)>();
        internal string defaultState;
        internal readonly List<(string state, float time, string function, object arg)> events = new List<(string, float, string, object)>();
        // an animation event: FUNCTION (with ARG, if given) is sent to the object when STATE passes the normalized TIME
        public RuntimeAnimatorController Event(string state, float normalizedTime, string function, object arg = null) { events.Add((state, normalizedTime, function, arg)); return this; }
        internal Func<Animator, Vector3> rootVelocity;
        internal Func<Animator, float> rootTurn;
        // the clips' root motion: local velocity (m/s) and turn (degrees/s about up) from the parameters and states
        public RuntimeAnimatorController RootMotion(Func<Animator, Vector3> velocity, Func<Animator, float> turn = null) { rootVelocity = velocity; rootTurn = turn; return this; }
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public RuntimeAnimatorController State(string name, float length = 1f) { lengths[name] = length; defaultState ??= name; return this; }
        // from null: any state; when null: at the end of the from state (exit time)
        public RuntimeAnimatorController Transition(string from, string to, Func<Animator, bool> when, int layer = 0) { transitions.Add((layer, from, to, when)); return this; }
        internal float Length(string state)
        {
            foreach (var kv in lengths) if (AnimatorStateInfo.Match(kv.Key, state)) return kv.Value;
            return 1f;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal int hash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        /// <summary>
        /// loop is always false, tagHash 0 and IsTag false; Unity reads these from the state's clip
        /// and tag.
        /// </summary>
        public bool loop => false;
        public int fullPathHash => hash;
        public int shortNameHash => Animator.StringToHash(Short(name));
        public int nameHash => hash;
        public int tagHash => 0;
        public bool IsTag(string tag) => false;
        // a name matches the full path or the short name of the state
        public bool IsName(string n) => n != null && (name == null ? Animator.StringToHash(n) == hash : Match(n, name));
        internal static bool Match(string a, string b) => a != null && b != null && (a == b || a.EndsWith("." + b) || b.EndsWith("." + a));
        static string Short(string s) => s == null ? "" : s.Substring(s.LastIndexOf('.') + 1);
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, object> parms = new Dictionary<int, object>();
        readonly List<string> layers = new List<string> { "Base Layer" };
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        readonly Dictionary<int, (string name, int hash, float start, float startNorm, float len)> states = new Dictionary<int, (string, int, float, float, float)>();
        readonly Dictionary<AvatarIKGoal, (Vector3 p, Quaternion r, float pw, float rw)> ik = new Dictionary<AvatarIKGoal, (Vector3, Quaternion, float, float)>();
        readonly Dictionary<int, (int hash, float norm)> eventTimes = new Dictionary<int, (int, float)>();
        float spd = 1f;
        bool playback;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public int layerCount => layers.Count;
        Vector3 dPos;
        Quaternion dRot = Quaternion.identity;
        public Vector3 deltaPosition => dPos;
        public Quaternion deltaRotation => dRot;
        public Vector3 rootPosition { get => transform.position + dPos; set => transform.position = value; }
        public Quaternion rootRotation { get => dRot * transform.rotation; set => transform.rotation = value; }

        // state time runs with the animator's clock; a speed change keeps the current normalized time
        float Clock => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
        public float speed
        {
            get => spd;
            set { foreach (var k in new List<int>(states.Keys)) { var s = states[k]; states[k] = (s.name, s.hash, Clock, Norm(s), s.len); } spd = value; }
        }
        float Norm((string name, int hash, float start, float startNorm, float len) s) => playback ? s.startNorm : s.startNorm + (Clock - s.start) * spd / s.len;

        // CRC-32 of the UTF-8 name, as Unity hashes names
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int h = (int)~crc;
            lock (names) names[h] = name;
            return h;
        }

        /// <summary>
        /// A parameter that was never set reads as the type's default, and any name can be set;
        /// Unity warns when the parameter does not exist.
        /// </summary>
        T Get<T>(int id) => parms.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => parms[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parms[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => parms[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parms[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id), vel = 0f;
            parms[id] = dampTime > 0f ? Mathf.SmoothDamp(cur, value, ref vel, dampTime, Mathf.Infinity, deltaTime) : value;
        }
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => parms[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parms[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        /// <summary>
        /// A trigger stays set until ResetTrigger; Unity clears it when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parms[StringToHash(name)] = true;
        public void SetTrigger(int id) => parms[id] = true;
        public void ResetTrigger(string name) => parms[StringToHash(name)] = false;
        public void ResetTrigger(int id) => parms[id] = false;

        // layer names come from the controller asset; without it a name gets the next index on first request
        public int GetLayerIndex(string layerName)
        {
            int i = layers.IndexOf(layerName);
            if (i < 0) { layers.Add(layerName); i = layers.Count - 1; }
            return i;
        }
        public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => weights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateName, StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            names.TryGetValue(stateNameHash, out var n);
            Enter(n, stateNameHash, layer, normalizedTime);
        }
        /// <summary>
        /// transitionDuration is ignored and the state switches at once, so IsInTransition is
        /// always false; Unity blends the two states over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateHashName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, fixedTime / (runtimeAnimatorController != null ? runtimeAnimatorController.Length(stateName) : 1f));
        public void CrossFadeInFixedTime(int stateHashName, float transitionDuration, int layer = -1, float fixedTime = 0f) => Play(stateHashName, layer, fixedTime);
        void Enter(string name, int hash, int layer, float norm)
        {
            // A layer of -1 becomes layer 0; Unity plays the state on the first layer that holds
            // it.
            if (layer < 0) layer = 0;
            if (float.IsNegativeInfinity(norm)) norm = states.TryGetValue(layer, out var cur) && cur.hash == hash ? Norm(cur) : 0f;
            states[layer] = (name, hash, Clock, norm, runtimeAnimatorController != null ? runtimeAnimatorController.Length(name) : 1f);
        }

        // the controller's transitions, one step a frame; the default state is entered first
        void Update()
        {
            var c = runtimeAnimatorController;
            if (c == null) return;
            // Only layer 0 enters the default state; Unity starts every layer in its own default
            // state.
            if (!states.ContainsKey(0) && c.defaultState != null) Enter(c.defaultState, StringToHash(c.defaultState), 0, 0f);
            long fired = 0;
            foreach (var t in c.transitions)
            {
                if ((fired & (1L << t.layer)) != 0) continue;
                states.TryGetValue(t.layer, out var s);
                if (t.from == null ? AnimatorStateInfo.Match(t.to, s.name) : !AnimatorStateInfo.Match(t.from, s.name)) continue;
                if (t.when == null ? s.name == null || Norm(s) < 1f : !t.when(this)) continue;
                Enter(t.to, StringToHash(t.to), t.layer, 0f);
                fired |= 1L << t.layer;
            }
            if (c.rootVelocity != null || c.rootTurn != null) RootMotion(c);
            if (c.events.Count == 0) return;
            foreach (var k in new List<int>(states.Keys))
            {
                var s = states[k]; float n = Norm(s);
                float last = eventTimes.TryGetValue(k, out var l) && l.hash == s.hash && n >= l.norm ? l.norm : -1f;
                eventTimes[k] = (s.hash, n);
                // Each event fires once, when the normalized time first passes its time, and a
                // missing receiver stays silent; Unity repeats events on each loop and logs a
                // missing receiver.
                foreach (var e in c.events)
                    if (e.time > last && e.time <= n && AnimatorStateInfo.Match(e.state, s.name)) SendMessage(e.function, e.arg, SendMessageOptions.DontRequireReceiver);
            }
        }
        // a script's OnAnimatorMove takes the frame's root motion; without one it moves the object when applyRootMotion is set
        void RootMotion(RuntimeAnimatorController c)
        {
            float dt = Time.deltaTime * spd;
            dPos = c.rootVelocity == null ? Vector3.zero : transform.rotation * c.rootVelocity(this) * dt;
            dRot = Quaternion.Euler(0f, c.rootTurn == null ? 0f : c.rootTurn(this) * dt, 0f);
            bool handled = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled && Runtime.FindMethod(mb.GetType(), "OnAnimatorMove", 0) is System.Reflection.MethodInfo m) { Runtime.Call(mb, m, null); handled = true; }
            if (!handled && applyRootMotion) { transform.position += dPos; transform.rotation = dRot * transform.rotation; }
            dPos = Vector3.zero; dRot = Quaternion.identity;
        }
        public void ForceStateNormalizedTime(float normalizedTime)
        {
            var s = states.TryGetValue(0, out var cur) ? cur : (null, 0, 0f, 0f, 1f);
            states[0] = (s.Item1, s.Item2, Clock, normalizedTime, s.Item5);
        }
        public void StartPlayback()
        {
            // Playback only freezes each layer's normalized time; Unity replays frames recorded
            // with StartRecording.
            foreach (var k in new List<int>(states.Keys)) { var s = states[k]; states[k] = (s.name, s.hash, Clock, Norm(s), s.len); }
            playback = true;
        }
        public void StopPlayback()
        {
            playback = false;
            foreach (var k in new List<int>(states.Keys)) { var s = states[k]; states[k] = (s.name, s.hash, Clock, s.startNorm, s.len); }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out var s)) s = (null, 0, Clock, 0f, 1f);
            return new AnimatorStateInfo { name = s.name, hash = s.hash, normalizedTime = Norm(s), length = s.len, speed = spd };
        }
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Always gives one new clip named after the state with weight 1, even with no state; Unity
        /// gives the state's real clips, several in a blend tree.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out var s)) s = (null, 0, 0f, 0f, 1f);
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = s.name ?? "", length = s.len }, weight = 1f } };
        }

        /// <summary>
        /// IK goals and weights are only stored: OnAnimatorIK is never called and no bones move,
        /// unlike Unity.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { var v = IK(goal); ik[goal] = (goalPosition, v.r, v.pw, v.rw); }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { var v = IK(goal); ik[goal] = (v.p, goalRotation, v.pw, v.rw); }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { var v = IK(goal); ik[goal] = (v.p, v.r, value, v.rw); }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { var v = IK(goal); ik[goal] = (v.p, v.r, v.pw, value); }
        public Vector3 GetIKPosition(AvatarIKGoal goal) => IK(goal).p;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => IK(goal).r;
        public float GetIKPositionWeight(AvatarIKGoal goal) => IK(goal).pw;
        public float GetIKRotationWeight(AvatarIKGoal goal) => IK(goal).rw;
        (Vector3 p, Quaternion r, float pw, float rw) IK(AvatarIKGoal g) => ik.TryGetValue(g, out var v) ? v : (Vector3.zero, Quaternion.identity, 0f, 0f);
    }
}
