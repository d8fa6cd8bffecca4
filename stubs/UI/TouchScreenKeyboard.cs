// Stand-in for Unity's TouchScreenKeyboard. This machine has no on-screen keyboard: Open gives a
// keyboard that keeps the text it was opened with and is never done.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
    }

    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public string text { get; set; }

        public bool done
        {
            get { return false; }
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            return new TouchScreenKeyboard(text);
        }
    }
}
