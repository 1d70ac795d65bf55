/*
 * Gathers the characters typed each frame from Input.inputString into inputText, up to
 * maxInputCount, and shows the result on a LocalizedText field, or emptyFieldFeedback while the
 * text is empty. The text is cleared both on enable and on disable.
 */
using UnityEngine;

public class GUIInput : MonoBehaviour
{
    [SerializeField]
    LocalizedText inputField;
    /// <summary>
    /// Set by every character read, including ones that are ignored, so the label is refreshed only
    /// on frames with typing.
    /// </summary>
    bool updateText = false;

    [SerializeField]
    string emptyFieldFeedback = "Type level name";

    [SerializeField]
    bool onlyAllowLetterAndNumbers = true;

    [SerializeField]
    int maxInputCount = 15;

    string _inputText = string.Empty;
    public string inputText
    {
        get { return _inputText; }
        private set { _inputText = value; }
    }

    void OnEnable()
    {
        ResetValues();
    }

    void OnDisable()
    {
        ResetValues();
    }

    void ResetValues()
    {
        inputText = string.Empty;
        updateText = false;
    }

    void Update()
    {
        string s = Input.inputString;
        // inputString can hold several characters per frame; they are applied in order. At 15
        // characters, a typed "a" is skipped, while a following Backspace leaves 14.
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];

            // A full text takes no more characters, but Backspace still removes one.
            if (inputText.Length >= maxInputCount && c != 8)
            {
                continue;
            }

            string addString = c.ToString();

            // Other characters than letters and numbers are appended only when the filter flag is off.
            if (char.IsLetter(c) || char.IsNumber(c))
            {
                inputText += addString;
            }
            else if (c == 8) // Backspace
            {
                inputText = RemoveLastChar(inputText);
            }
            else if (!onlyAllowLetterAndNumbers && c != 10 && c != 13) // filters out "Enter" and "Line Feed" chars
            {
                inputText += addString;
            }

            updateText = true;
        }


        if (updateText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                // A non-empty staticText takes precedence over the field's stringId in
                // LocalizedText, so the hint or the typed text is what is displayed.
                inputField.staticText = emptyFieldFeedback;
            }
            else
            {
                inputField.staticText = inputText;
            }
            updateText = false;
        }


    }

    string RemoveLastChar(string s)
    {
        // An empty string is returned unchanged.
        if (s.Length > 0)
        {
            s = s.Substring(0, s.Length - 1);
        }
        return s;
    }


}
