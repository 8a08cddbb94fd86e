// Stand-in for the Unity engine: a UI text input field. The stand-in has no typing; code and
// tests set text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;

        public string text
        {
            get { return m_Text; }
            // Not cut to characterLimit: OptionsMenu relies on a name set in code showing in full
            // until it is edited, and the limit holds typing only.
            set { m_Text = value ?? ""; }
        }

        /// <summary>The most characters the player may type; 0 = no limit.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Mathf.Max(0, value); }
        }
    }
}
