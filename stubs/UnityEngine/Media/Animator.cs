// Stand-in for Unity's engine (Animator): holds the state last played per layer and its parameters.
// There are no clips: each state lasts one second (as an empty Unity state does), and
// normalizedTime runs with the game clock times speed while the Animator is active and enabled.
// States exist only in a RuntimeAnimatorController; without one, HasState is false and Play does
// nothing (Unity warns and ignores it), and the Animator sits in its empty default state.
// A state's clip may hold animation events: as the playing state passes an event's normalized time,
// during the frame's animation update, the method is sent to the scripts on the Animator's object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly HashSet<int> m_States = new HashSet<int>();
        internal readonly Dictionary<int, List<(float time, string function)>> m_Events = new Dictionary<int, List<(float, string)>>();

        public RuntimeAnimatorController()
        {
        }

        /// Stand-in only: a controller whose layer 0 has these states (a test's own controller).
        public RuntimeAnimatorController(params string[] stateNames)
        {
            foreach (string s in stateNames) m_States.Add(Animator.StringToHash(s));
        }

        /// Stand-in only: an animation event of a state's clip, the method called at this normalized time.
        public RuntimeAnimatorController AddEvent(string stateName, float normalizedTime, string functionName)
        {
            int hash = Animator.StringToHash(stateName);
            if (!m_Events.TryGetValue(hash, out var events)) m_Events[hash] = events = new List<(float, string)>();
            events.Add((normalizedTime, functionName));
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash;
        internal int m_FullPathHash;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int shortNameHash => m_ShortNameHash;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_ShortNameHash || hash == m_FullPathHash;
        }
    }

    public class Animator : Behaviour
    {
        const float k_StateLength = 1f;

        int m_StateHash;
        string m_StateName = "";
        float m_Normalized;
        float m_SampledAt = Time.time;
        bool m_Stopped;
        float m_Speed = 1f;
        float m_EventsFrom;
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        static readonly List<Animator> s_WithEvents = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                if (value != null && value.m_Events.Count > 0 && !s_WithEvents.Contains(this)) s_WithEvents.Add(this);
            }
        }

        public float speed
        {
            get => m_Speed;
            set
            {
                Sample();
                m_Speed = value;
            }
        }

        /// CRC-32 of the name, as Unity hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && m_Controller != null && m_Controller.m_States.Contains(stateID);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int hash = StringToHash(stateName);
            if (GoTo(hash, normalizedTime)) m_StateName = stateName ?? "";
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) => GoTo(stateNameHash, normalizedTime);

        /// Switches to a known state; playing the current state again keeps its time unless a
        /// normalized time is given (Unity's NegativeInfinity default).
        bool GoTo(int hash, float normalizedTime)
        {
            if (!HasState(0, hash)) return false;
            Sample();
            bool same = hash == m_StateHash;
            if (!same) m_StateName = "";
            m_StateHash = hash;
            m_Stopped = false;
            if (!float.IsNegativeInfinity(normalizedTime)) m_Normalized = normalizedTime;
            else if (!same) m_Normalized = 0f;
            m_EventsFrom = m_Normalized;
            return true;
        }

        /// The frame's animation update: each playing state's events passed since the last frame, in order.
        internal static void FireEvents()
        {
            s_WithEvents.RemoveAll(a => a.m_Destroyed);
            foreach (Animator a in s_WithEvents.ToArray())
            {
                if (!a.isActiveAndEnabled || !a.m_Controller.m_Events.TryGetValue(a.m_StateHash, out var events)) continue;
                a.Sample();
                int state = a.m_StateHash;
                float from = a.m_EventsFrom, to = a.m_Normalized;
                a.m_EventsFrom = to;
                foreach (var e in events.OrderBy(e => e.time))
                    if (from < e.time && e.time <= to && a.m_StateHash == state && a.isActiveAndEnabled)
                        Messages.SendToObject(a.gameObject, e.function, null);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sample();
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (layerIndex != 0) return info;
            info.m_ShortNameHash = m_StateHash;
            info.m_FullPathHash = m_StateName.Length > 0 ? StringToHash("Base Layer." + m_StateName) : m_StateHash;
            info.m_NormalizedTime = m_Normalized;
            info.m_Length = k_StateLength;
            return info;
        }

        /// Sets the current state's time, in seconds.
        public void SetTime(double time)
        {
            Sample();
            m_Normalized = (float)time / k_StateLength;
        }

        public void StopPlayback()
        {
        }

        /// Evaluates the Animator now, moving the playing state on by deltaTime seconds.
        public void Update(float deltaTime)
        {
            Sample();
            if (isActiveAndEnabled && !m_Stopped) m_Normalized += deltaTime * m_Speed / k_StateLength;
        }

        /// Freezes the current state until the next Play.
        public void Stop()
        {
            Sample();
            m_Stopped = true;
        }

        public void SetTrigger(string name) => m_Parameters[name] = true;
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;

        void Sample()
        {
            float now = Time.time;
            if (isActiveAndEnabled && !m_Stopped && now > m_SampledAt) m_Normalized += (now - m_SampledAt) * m_Speed / k_StateLength;
            m_SampledAt = now;
        }
    }
}
