// Stand-in for the Unity engine: a UI slider whose value stays within [minValue, maxValue],
// whole when wholeNumbers is set.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // Changing the range or wholeNumbers re-applies them to the value, which raises
        // onValueChanged if that moves it, as in Unity.
        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value)
                {
                    return;
                }
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value)
                {
                    return;
                }
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers == value)
                {
                    return;
                }
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        /// <summary>Clamped and rounded on the way in; raises onValueChanged only when it changes.</summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
