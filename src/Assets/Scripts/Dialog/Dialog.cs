/*
 * Stores a dialog as an ordered array of sentences, each carrying text in four languages and an
 * audio clip. Sentences are looked up by index, and a lookup can be returned as a DialogInfo
 * holding the clip plus the text for one language, with English as the default.
 */
using UnityEngine;

[CreateAssetMenuAttribute]
public class DialogSO : ScriptableObject {
    public DialogSentence[] sentences;

    /// <summary>
    /// Gives false and a null sentence for any cursor outside the array.
    /// </summary>
    public bool TryGetSingleSentence(int cursor, out DialogSentence sentence) {
        sentence = null;
        if (cursor < 0 || cursor >= sentences.Length)
        {
            return false;
        }

        sentence = sentences[cursor];
        return true;
    }

    /// <summary>
    /// Returns false only when cursor is past the last sentence.
    /// </summary>
    public bool TryGetDialogInfoAt(int cursor, out DialogInfo result, Language language = Language.English) {
        result = default;
        if (cursor >= sentences.Length)
        {
            return false;
        }

        DialogSentence sentence = sentences[cursor];
        result.clip = sentence.clip;
        // For a language other than these four, text keeps its default value while the method
        // still returns true.
        if (language == Language.English) {
            result.text = sentence.enSentence;
        }
        else if (language == Language.SimplifiedChinese) {
            result.text = sentence.scSentence;
        }
        else if (language == Language.Japanese) {
            result.text = sentence.jpSentence;
        }
        else if (language == Language.TraditionalChinese) {
            result.text = sentence.tcSentence;
        }

        return true;
    }
    
    /// <summary>
    /// Reuses TryGetSingleSentence for the bounds check; an out-of-range cursor yields a DialogInfo
    /// with default clip and text.
    /// </summary>
    public DialogInfo GetDialogInfo(int cursor, Language language = Language.English) {
        var dialogInfo = default(DialogInfo);
        if (TryGetSingleSentence(cursor, out DialogSentence sentence))
        {
            dialogInfo.clip = sentence.clip;
            if (language == Language.English)
            {
                dialogInfo.text = sentence.enSentence;
            }
            else if (language == Language.SimplifiedChinese)
            {
                dialogInfo.text = sentence.scSentence;
            }
            else if (language == Language.Japanese)
            {
                dialogInfo.text = sentence.jpSentence;
            }
            else if (language == Language.TraditionalChinese)
            {
                dialogInfo.text = sentence.tcSentence;
            }
        }

        return dialogInfo;
    }
}

/// <summary>
/// One dialog line, edited in the inspector as part of the sentences array.
/// </summary>
[System.Serializable]
public class DialogSentence {
    [TextArea]
    public string enSentence;
    [TextArea]
    public string scSentence;
    [TextArea]
    public string jpSentence;
    [TextArea]
    public string tcSentence;
    
    public AudioClip clip;

    /// <summary>
    /// Any language value other than the four listed falls back to the English text.
    /// </summary>
    public string GetSentence(Language language) {
        return language switch {
            Language.English => enSentence,
            Language.SimplifiedChinese => scSentence,
            Language.Japanese => jpSentence,
            Language.TraditionalChinese => tcSentence,
            _ => enSentence,
        };
    }
}
