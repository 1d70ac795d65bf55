/*
 * Puts text on a tk2dTextMesh, taken either from a literal staticText or from a localization id
 * with optional format args, and redraws it whenever staticText, stringId or args change or the
 * language changes. UpdateText prefers staticText, otherwise looks up stringId, formats the result
 * with args (each first localized when localizeArgs is set), optionally upper-cases it and commits
 * the mesh. It also runs in edit mode.
 */
using JBoy.Unity;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LocalizedText : MonoBehaviour
{
    public tk2dTextMesh textMesh;
    public string language = string.Empty;

   

    [SerializeField]
    private string _staticText = string.Empty;
    public string staticText
    {
        get { return _staticText; }
        set
        {
            // An unchanged value returns early, so the mesh is not rebuilt.
            if (_staticText == value)
            {
                return;
            }

            _staticText = value;
            UpdateText();
        }
    }


    [SerializeField]
    private string _stringId;
    public string stringId
    {
        get { return _stringId; }
        set
        {
            if (_stringId == value)
            {
                return;
            }

            _stringId = value;
            UpdateText();
        }
    }

    public bool localizeArgs = false;

    private string[] _args;

    public bool convertToUppercase = false;

    /// <summary>
    /// Reading returns the first arg; assigning replaces every arg with that single value and
    /// redraws.
    /// </summary>
    public string arg0
    {
        get
        {
            if (args == null)
            {
                return null;
            }
            return args[0];
        }
        set
        {
            args = new string[] { value };
        }
    }

    public string[] args
    {
        get { return _args; }
        set
        {
            _args = value;
            UpdateText();
        }
    }

    void Awake()
    {
        this.textMesh = this.GetComponent<tk2dTextMesh>();
        // Removed again in OnDestroy, so destroyed labels no longer receive language changes.
        Localization.OnLanguageChange += OnLanguageChange;
    }

    void Start()
    {
        UpdateText();
    }

    void OnDestroy()
    {
        Localization.OnLanguageChange -= OnLanguageChange;
    }

    void OnEnable()
    {
        // Redraws on enable only when a Display instance exists.
        if (Display.instance)
        {
            UpdateText();
        }
    }

    private void OnLanguageChange()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        if (this.textMesh == null)
        {
            this.textMesh = this.GetComponent<tk2dTextMesh>();
        }

        string value = null;

        // A non-empty staticText wins over stringId: with staticText "abc", the id is ignored.
        if (!string.IsNullOrEmpty(staticText) && !string.Equals(staticText, string.Empty))
        {
            value = staticText;
        }
        else if (string.IsNullOrEmpty(stringId))
        {
            // Without an id, play mode shows empty text, while in the editor null leaves the mesh
            // unchanged.
            value = Application.isPlaying ? string.Empty : null;
        }
        else
        {
            // A non-empty language field looks the id up in that language instead of the current
            // one.
            if (language != null && language.Length > 0)
                value = Localization.Get(language, stringId);
            else
                value = Localization.Get(stringId);
        }

        // For example, "{0} laps" with args ["3"] gives "3 laps"; with localizeArgs each arg is
        // looked up as an id first.
        if (value != null && args != null && args.Length > 0)
        {
            if (localizeArgs)
            {
                string[] localizedArgs = new string[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    localizedArgs[i] = Localization.Get(args[i]);
                }
                value = string.Format(value, localizedArgs);
            }
            else
            {
                value = string.Format(value, args);
            }
        }

        if (value != null)
        {
            if (convertToUppercase)
            {
                value = value.ToUpper();
            }
            this.textMesh.text = value;
            // maxChars is set to the text length, so the mesh capacity matches the text.
            this.textMesh.maxChars = this.textMesh.text.Length;
            this.textMesh.Commit();
        }
    }
}
