// Stand-in for the Spine animation runtime: there is no skeleton art, so every animation is a blank
// placeholder of one fixed length. The state keeps what plays on each track and what is queued.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal string m_Name;
        internal float m_Delay, m_Time;

        /// <summary>Every placeholder animation lasts one second.</summary>
        public float AnimationEnd { get { return 1f; } }
    }

    public class AnimationState
    {
        readonly SortedDictionary<int, List<TrackEntry>> m_Tracks = new SortedDictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { m_Name = animationName };
            m_Tracks[trackIndex] = new List<TrackEntry> { entry };
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (!m_Tracks.ContainsKey(trackIndex))
                return SetAnimation(trackIndex, animationName, loop);
            TrackEntry entry = new TrackEntry { m_Name = animationName, m_Delay = delay };
            m_Tracks[trackIndex].Add(entry);
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (List<TrackEntry> track in m_Tracks.Values)
            {
                track[0].m_Time += delta;
                if (track.Count > 1 && track[0].m_Time >= track[0].AnimationEnd + track[1].m_Delay)
                    track.RemoveAt(0);
            }
        }

        /// <summary>The animation playing on each track, e.g. "0:Idle".</summary>
        public override string ToString()
        {
            return string.Join(" ", m_Tracks.Select(t => t.Key + ":" + t.Value[0].m_Name));
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state = new AnimationState();
        public float timeScale = 1f;

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
