// Stand-in for Unity's Animator and legacy Animation: they keep the parameters and clip states the scripts set; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed = 1f;

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        /// <summary>Nothing is animated, and no caller reads the state back.</summary>
        public void Play(string stateName, int layer) { }
    }

    public class AnimationState
    {
        /// <summary>A placeholder: clips hold no keys here.</summary>
        public float length = 1f;
        public float speed = 1f;
        public float time;
        /// <summary>True while this clip is the one playing.</summary>
        public bool enabled;

        public float normalizedTime { set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>Clips are known once named, as if the object held a clip of every name.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
                return s;
            }
        }

        /// <summary>The clip becomes the one playing and the others stop.</summary>
        public bool Play(string animation)
        {
            foreach (AnimationState s in states.Values) s.enabled = false;
            this[animation].enabled = true;
            return true;
        }

        /// <summary>Nothing is blended, so a cross-fade plays the clip at once.</summary>
        public void CrossFade(string animation) { Play(animation); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }
    }
}
