/*
 * Plays a dialog one sentence at a time: TryGoNextSentence fetches the next entry in the current
 * language, starts its clip and types the text out in a coroutine, while HandleInput either
 * completes the typing, advances, or ends the dialog. Running past the last entry, a skip or an
 * escape all end it, which resets the state and calls the overridable Close.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class UI_EventDisplayPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private AudioSource source;

    private DialogSO dialog;
    private IDialogHolder holder;
    private int cursor = -1;
    private string sentence;
    private bool typing;

    public void Setup(DialogSO dialog, IDialogHolder holder)
    {
        StopAllCoroutines();

        this.dialog = dialog;
        this.holder = holder;
        // Setup shows no sentence itself; the first TryGoNextSentence moves the cursor from -1 to
        // entry 0.
        cursor = -1;
        typing = false;

        text.SetText("");
    }

    public void TryGoNextSentence()
    {
        if (dialog == null)
            return;

        cursor++;
        if (!dialog.TryGetDialogInfoAt(cursor, out DialogInfo info, Engine.language))
        {
            EndDialog();
            return;
        }

        sentence = info.text ?? "";

        source.Stop();
        if (info.clip != null)
        {
            source.clip = info.clip;
            source.Play();
        }

        // Stops any unfinished typing so that only one coroutine writes the text.
        StopAllCoroutines();
        StartCoroutine(TypeSentence());
    }

    public void HandleInput(bool next, bool skip, bool escape = false)
    {
        if (dialog == null)
            return;

        if (skip || escape)
        {
            EndDialog();
            return;
        }

        if (!next)
            return;

        if (typing)
            ShowWholeSentence();
        else
            TryGoNextSentence();
    }

    private IEnumerator TypeSentence()
    {
        typing = true;
        text.SetText("");

        // An empty sentence ends typing at once; "Hi" shows "H" after one wait and "Hi" after a
        // second.
        for (int i = 1; i <= sentence.Length; i++)
        {
            yield return new WaitForSeconds(Values.charWaitTime);
            text.SetText(sentence.Substring(0, i));
        }

        typing = false;
    }

    private void ShowWholeSentence()
    {
        StopAllCoroutines();
        typing = false;
        text.SetText(sentence);
    }

    private void EndDialog()
    {
        StopAllCoroutines();
        typing = false;
        source.Stop();
        // With dialog null, later input and advance calls return at once.
        dialog = null;

        Close();
    }

    protected virtual void Close()
    {
        GameUI.Instance.SetActiveUIGroup(false, GameUI.Pages.EventDisplay);
        holder?.FinishDialog();
    }
}
