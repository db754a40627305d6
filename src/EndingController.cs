/*
 * Shows the ending text one line per E press, then fades the ending UI out and hands over to the
 * ending menu. Start picks one of three line sets from the ending number that GameManager derives,
 * and records that ending as unlocked. Update sends E presses to ShowNextLine until the lines run
 * out, and after that to the FadeToMenu coroutine. The fadingToMenu flag makes later presses do
 * nothing, so the fade starts only once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class EndingController : MonoBehaviour
{
    [Header("Ending UI")]
    public GameObject endingContent;
    public Text endingText;
    public Text promptText;
    public CanvasGroup endingCanvasGroup;

    [Header("Menu after ending")]
    public MainMenuController endingMenu;

    public float fadeDuration = 1.5f;

    [Header("Ending 1 lines")]
    [TextArea(2, 5)]
    public string[] ending1Lines;

    [Header("Ending 2 lines")]
    [TextArea(2, 5)]
    public string[] ending2Lines;

    [Header("Ending 3 lines")]
    [TextArea(2, 5)]
    public string[] ending3Lines;

    /// <summary>
    /// Refers to one of the three inspector arrays, or to a single notice line when GameManager is
    /// missing.
    /// </summary>
    private string[] currentEndingLines;
    /// <summary>
    /// Index of the next line to append.
    /// </summary>
    private int currentLine = 0;
    private bool endingFinished = false;
    private bool fadingToMenu = false;

    void Start()
    {
        if (endingContent != null)
        {
            endingContent.SetActive(true);
        }

        if (endingCanvasGroup != null)
        {
            endingCanvasGroup.alpha = 1f;
        }

        if (endingText != null)
        {
            endingText.text = "";
            endingText.alignment = TextAnchor.UpperCenter;
            endingText.horizontalOverflow = HorizontalWrapMode.Wrap;
            endingText.verticalOverflow = VerticalWrapMode.Overflow;
            endingText.lineSpacing = 1.2f;
        }

        if (promptText != null)
        {
            promptText.text = "Нажмите E";
            promptText.gameObject.SetActive(true);
        }

        currentLine = 0;
        endingFinished = false;
        fadingToMenu = false;

        // Without GameManager no ending can be chosen or unlocked, so one notice line is shown
        // instead.
        if (GameManager.Instance == null)
        {
            currentEndingLines = new string[] { "GameManager не найден." };
            return;
        }

        int ending = GameManager.Instance.GetEndingNumber();
        EndingsMenuController.UnlockEnding(ending);

        // Any ending number other than 1 or 2 uses the third set.
        if (ending == 1)
            currentEndingLines = ending1Lines;
        else if (ending == 2)
            currentEndingLines = ending2Lines;
        else
            currentEndingLines = ending3Lines;
    }

    void Update()
    {
        if (Keyboard.current == null)
        {
            return;
        }

        if (!Keyboard.current.eKey.wasPressedThisFrame)
        {
            return;
        }

        if (fadingToMenu)
        {
            return;
        }

        // The last line sets endingFinished as soon as it is shown, so the next E press starts the
        // fade with no empty press in between.
        if (!endingFinished)
        {
            ShowNextLine();
        }
        else
        {
            StartCoroutine(FadeToMenu());
        }
    }

    void ShowNextLine()
    {
        // A missing or empty set finishes at once, so the following E press fades out.
        if (currentEndingLines == null || currentEndingLines.Length == 0)
        {
            FinishEnding();
            return;
        }

        if (currentLine < currentEndingLines.Length)
        {
            if (endingText.text != "")
            {
                endingText.text += "\n";
            }

            endingText.text += currentEndingLines[currentLine];
            currentLine++;

            if (currentLine >= currentEndingLines.Length)
            {
                FinishEnding();
            }
        }
    }

    void FinishEnding()
    {
        endingFinished = true;

        if (promptText != null)
        {
            promptText.text = "Нажмите E";
        }
    }

    IEnumerator FadeToMenu()
    {
        fadingToMenu = true;

        if (promptText != null)
        {
            promptText.gameObject.SetActive(false);
        }

        // With no canvas group there is nothing to fade, so the content is hidden and the menu
        // shown immediately.
        if (endingCanvasGroup == null)
        {
            if (endingContent != null)
            {
                endingContent.SetActive(false);
            }

            if (endingMenu != null)
            {
                endingMenu.ShowMenu();
            }

            yield break;
        }

        // Fades from the current alpha down to zero over fadeDuration seconds. At 1.5 s and 60
        // fps, t grows by about 0.011 per frame.
        float startAlpha = endingCanvasGroup.alpha;
        float time = 0f;

        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            float t = time / fadeDuration;
            endingCanvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, t);
            yield return null;
        }

        // Pins the alpha to zero. If fadeDuration is zero or less, the loop is skipped and the UI
        // jumps straight to transparent.
        endingCanvasGroup.alpha = 0f;

        if (endingContent != null)
        {
            endingContent.SetActive(false);
        }

        if (endingMenu != null)
        {
            endingMenu.ShowMenu();
        }
    }
}
