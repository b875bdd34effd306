// Stand-in for Unity's Animation, AnimationState, AnimationClip, Animator and ParticleSystem: timing only, nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal Animation m_owner;
		internal bool m_playing;

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public WrapMode wrapMode { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }

		public float length
		{
			get { return clip.length; }
		}


		public bool enabled
		{
			get { return m_playing; }
			set { m_playing = value; }
		}

		internal WrapMode Mode
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_owner.wrapMode;
				return w != WrapMode.Default ? w : clip.wrapMode;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		readonly List<AnimationState> m_queue = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get { return m_states.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			m_states.RemoveAll(s => s.name == newName);
			m_states.Add(new AnimationState { m_owner = this, name = newName, clip = newClip });
			if (clip == null)
			{
				clip = newClip;
			}
		}


		public bool isPlaying
		{
			get { return m_states.Any(s => s.m_playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.m_playing;
		}

		public bool Play()
		{
			AnimationState s = m_states.Find(x => x.clip == clip);
			return s != null && Play(s.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			// Stops every other state, since this stub has no layers; Unity stops only the states
			// in the same layer as the one played.
			m_queue.Clear();
			foreach (AnimationState s in m_states)
			{
				if (s != state)
				{
					s.m_playing = false;
					s.time = 0f;
				}
			}
			state.m_playing = true;
			return true;
		}

		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return null;
			}
			if (isPlaying)
			{
				m_queue.Add(state);
			}
			else
			{
				Play(animation);
			}
			// Gives back the named state itself; Unity's PlayQueued plays and returns a new copy
			// of the state instead.
			return state;
		}


		public void Rewind()
		{
			foreach (AnimationState s in m_states)
			{
				s.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.time = 0f;
			}
		}

		public void Stop()
		{
			m_queue.Clear();
			foreach (AnimationState s in m_states)
			{
				s.m_playing = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.m_playing = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_states.ToList().GetEnumerator();
		}

		internal override void OnEngineEnable()
		{
			if (playAutomatically && clip != null && !isPlaying)
			{
				Play();
			}
		}

		internal override void Tick()
		{
			if (!m_enabled)
			{
				return;
			}
			bool ended = false;
			foreach (AnimationState s in m_states)
			{
				if (!s.m_playing)
				{
					continue;
				}
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.Mode;
				if (s.time >= s.length && mode != WrapMode.Loop && mode != WrapMode.PingPong)
				{
					if (mode == WrapMode.ClampForever)
					{
						s.time = s.length;
					}
					else
					{
						s.m_playing = false;
						s.time = 0f;
						ended = true;
					}
				}
			}
			if (ended && m_queue.Count > 0 && !isPlaying)
			{
				AnimationState next = m_queue[0];
				m_queue.RemoveAt(0);
				next.time = 0f;
				next.m_playing = true;
			}
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			Animation a = (Animation)src;
			foreach (AnimationState s in a.m_states)
			{
				AddClip(s.clip, s.name);
				AnimationState mine = this[s.name];
				mine.wrapMode = s.wrapMode;
				mine.speed = s.speed;
			}
			clip = a.clip;
			playAutomatically = a.playAutomatically;
			wrapMode = a.wrapMode;
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>The state last asked for by Play (for the host).</summary>
		public string PlayedState { get; private set; }

		public void Play(string stateName)
		{
			// Only records the name; unlike Unity's Animator, no controller runs, so no state
			// actually changes.
			PlayedState = stateName;
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			PlayedState = ((Animator)src).PlayedState;
		}
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		float m_time;

		public float duration { get; set; } = 1f;

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_playing = true;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_playing = false;
				p.m_time = 0f;
			}
		}

		/// <summary>Fast-forwards by t seconds and pauses there.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_time = (restart ? 0f : p.m_time) + t;
				p.m_playing = false;
			}
		}

		/// <summary>Removes the particles (there are none to draw).</summary>
		public void Clear(bool withChildren = true)
		{
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		internal override void Tick()
		{
			if (m_playing)
			{
				m_time += Time.deltaTime;
				// Stops once duration has passed as if looping were off; a Unity system set to
				// loop, the default, keeps playing.
				if (m_time >= duration)
				{
					m_playing = false;
					m_time = 0f;
				}
			}
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			duration = ((ParticleSystem)src).duration;
		}
	}
}
