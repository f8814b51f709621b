// Plain stand-in for Unity's legacy Animation and AudioSource: named states that run on game time,
// nothing posed and nothing heard; each clip played is reported to the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// Every clip lasts half a second unless the host sets another length, whereas in Unity the
		/// length comes from the clip's own keys.
		/// </summary>
		public float length = 0.5f;
	}

	public class AnimationState
	{
		internal Animation mOwner;
		internal bool mPlaying;
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1;
		public int layer;
		public WrapMode wrapMode = WrapMode.Default;

		public float length
		{
			get { return clip.length; }
		}

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 1; }
			set { time = value * length; }
		}

		internal AnimationState MemberwiseCopy()
		{
			return (AnimationState)MemberwiseClone();
		}

		internal WrapMode EffectiveWrapMode
		{
			get { return wrapMode == WrapMode.Default ? mOwner.wrapMode : wrapMode; }
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		public bool playAutomatically = true;
		private List<AnimationState> mStates = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in mStates)
				{
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = new AnimationState();
			state.mOwner = this;
			state.clip = clip;
			state.name = newName;
			mStates.Add(state);
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AnimationClip part = new AnimationClip();
			part.name = newName;
			// The part's length counts 30 frames a second and nothing is taken from the given
			// clip, not even its keys, whereas Unity cuts the part out of that clip at the clip's
			// own frame rate.
			part.length = (lastFrame - firstFrame) / 30f;
			AddClip(part, newName);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in mStates)
				{
					if (state.mPlaying)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.mPlaying;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Plays the named state from its start (going on where it is if it already plays), stopping the others.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in mStates)
			{
				if (other != state)
					other.mPlaying = false;
			}
			if (!state.mPlaying)
				state.time = 0;
			state.mPlaying = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in mStates)
			{
				state.mPlaying = false;
				state.time = 0;
			}
		}

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState state in mStates)
			{
				if (!state.mPlaying)
					continue;
				state.time += deltaTime * state.speed;
				WrapMode mode = state.EffectiveWrapMode;
				if ((mode == WrapMode.Default || mode == WrapMode.Once) && state.time >= state.length)
				{
					state.mPlaying = false;
					state.time = 0;
				}
			}
		}

		internal override void OnAwake()
		{
			if (playAutomatically && clip != null)
				Play();
		}

		internal override void OnCloned(Dictionary<Object, Object> map)
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState state in mStates)
			{
				AnimationState copy = (AnimationState)state.MemberwiseCopy();
				copy.mOwner = this;
				states.Add(copy);
			}
			mStates = states;
		}

		public IEnumerable<AnimationState> States
		{
			get { return mStates; }
		}
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every sound lasts two seconds unless set, so isPlaying turns false two seconds of game
		/// time after Play, whereas in Unity the length comes from the audio data.
		/// </summary>
		public float length = 2;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		internal bool mPlaying;
		private float mEndTime;

		public bool isPlaying
		{
			get { return mPlaying; }
		}

		public void Play()
		{
			if (clip == null)
				return;
			mPlaying = true;
			mEndTime = Time.time + clip.length;
			Engine.Say("sound: " + clip.name + (loop ? " (loop)" : ""));
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot != null)
				Engine.Say("sound: " + oneShot.name);
		}

		public void Stop()
		{
			if (mPlaying && clip != null)
				Engine.Say("sound stopped: " + clip.name);
			mPlaying = false;
		}

		internal void Advance()
		{
			if (mPlaying && !loop && Time.time >= mEndTime)
				mPlaying = false;
		}

		internal override void OnAwake()
		{
			if (playOnAwake)
				Play();
		}
	}
}
