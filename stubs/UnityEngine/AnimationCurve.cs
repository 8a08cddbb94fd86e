// Stand-in for the Unity engine: AnimationCurve and Keyframe. The scripts build only straight
// curves (AnimationCurve.Linear), so Evaluate interpolates linearly between keys; outside the keys
// it holds the end value, as Unity's default clamp does.
namespace UnityEngine
{
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return Mathf.Lerp(a.value, b.value, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
