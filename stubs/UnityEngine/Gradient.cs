// Stand-in for the Unity engine: Gradient with its colour and alpha keys. Evaluate blends
// linearly between keys (Unity's default Blend mode), colour and alpha each on their own keys,
// holding the end key's value outside them.
namespace UnityEngine
{
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color color = colorKeys[colorKeys.Length - 1].color;
            for (int i = 0; i < colorKeys.Length; i++)
            {
                if (time <= colorKeys[i].time)
                {
                    color = i == 0
                        ? colorKeys[0].color
                        : Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color,
                            Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, time));
                    break;
                }
            }

            float alpha = alphaKeys[alphaKeys.Length - 1].alpha;
            for (int i = 0; i < alphaKeys.Length; i++)
            {
                if (time <= alphaKeys[i].time)
                {
                    alpha = i == 0
                        ? alphaKeys[0].alpha
                        : Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha,
                            Mathf.InverseLerp(alphaKeys[i - 1].time, alphaKeys[i].time, time));
                    break;
                }
            }

            color.a = alpha;
            return color;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
