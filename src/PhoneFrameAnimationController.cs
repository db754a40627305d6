/*
 * Plays a phone conversation as sprite flipbooks. After a delay the phone panel opens and an intro
 * sequence plays. The player then picks a reply with keys 1 to 3, that reply's sequence plays, and
 * the phone closes and shows a short thought caption. A private state enum gates each step, so
 * choice keys are read only while waiting for a choice, and the opening can start only from the
 * initial state. The picked number is saved through GameManager as soon as it is chosen; closing
 * advances the day, gives control back to the player and sets ConversationFinished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Inspector data for one flipbook; frameDurations and transitionSounds are matched to frames by
/// index and may be shorter than frames.
/// </summary>
[System.Serializable]
public class PhoneFrameSequence
{
    [Tooltip("Кадры анимации по порядку")]
    public Sprite[] frames;

    /// <summary>
    /// Example with defaultFrameDuration 0.12 and durations [0, 0.5]: frame 0 lasts 0.12 s, frame 1
    /// lasts 0.5 s, and frame 2 and later fall back to 0.12 s.
    /// </summary>
    [Tooltip("Индивидуальная длительность кадров. 0 означает стандартную длительность")]
    public float[] frameDurations;

    /// <summary>
    /// The clip at index i plays after frame i finishes, so the entry matching the last frame never
    /// plays.
    /// </summary>
    [Tooltip("Звук перехода после кадра. Element 0 играет между кадром 0 и 1")]
    public AudioClip[] transitionSounds;

    [Tooltip("Стандартная длительность каждого кадра в секундах")]
    [Min(0.01f)]
    public float defaultFrameDuration = 0.12f;
}

public class PhoneFrameAnimationController : MonoBehaviour
{
    /// <summary>
    /// OpenPhone moves the state to PlayingIntro, the end of the intro moves it to
    /// WaitingForChoice, a valid key moves it to PlayingChoice, and ClosePhone moves it to Closed;
    /// after Start nothing sets WaitingToOpen again.
    /// </summary>
    private enum PhoneState
    {
        WaitingToOpen,
        PlayingIntro,
        WaitingForChoice,
        PlayingChoice,
        Closed
    }

    [Header("Phone UI")]
    public GameObject phonePanel;
    public Image frameImage;
    public Text hintText;


    [Header("Thought UI")]
    public GameObject thoughtPanel;
    public Text thoughtText;

    [Header("Your hints")]
    [TextArea(1, 3)]
    public string choiceHint = "Нажмите 1, 2 или 3";

    [TextArea(1, 3)]
    public string closeHint = "Нажмите E, чтобы убрать телефон";

    [TextArea(1, 3)]
    public string missingAnimationHint = "Для этого выбора пока нет анимации";


    /// <summary>
    /// Counted in scaled time, so the caption stays up longer while the game is paused.
    /// </summary>
    public float thoughtDuration = 5f;

    [TextArea(2, 5)]
    public string thoughtAfterChoice1 = "Надо было написать что-нибудь другое...";

    [TextArea(2, 5)]
    public string thoughtAfterChoice2 = "Почему я всегда отвечаю не то, что думаю?";

    [TextArea(2, 5)]
    public string thoughtAfterChoice3 = "Теперь она точно думает, что я не приду.";

    [Tooltip("Включи для первой сцены, если сначала должно открываться меню")]
    public bool waitForMenu = false;

    [Header("Timing")]
    [Tooltip("Через сколько секунд после начала сцены открыть телефон")]
    public float openDelay = 5f;

    [Tooltip("Пауза после последнего кадра выбранной ветки перед закрытием телефона")]
    public float closeDelay = 0.5f;

    [Header("Sound")]
    public AudioSource audioSource;

    [Header("Animations")]
    public PhoneFrameSequence introAnimation;
    public PhoneFrameSequence choice1Animation;
    public PhoneFrameSequence choice2Animation;
    public PhoneFrameSequence choice3Animation;

    [Header("Player controller")]
    public MonoBehaviour playerController;

    private PhoneState currentState = PhoneState.WaitingToOpen;
    private Coroutine animationCoroutine;
    private Coroutine thoughtCoroutine;
    /// <summary>
    /// Stays 0 until a reply is accepted; ShowThought shows nothing while it is 0.
    /// </summary>
    private int selectedChoice = 0;

    public bool ConversationFinished
    {
        get;
        private set;
    }

    private void Start()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        ConversationFinished = false;
        selectedChoice = 0;

        // phonePanel is used without a null check here and in OpenPhone and ClosePhone, so it must
        // be assigned.
        phonePanel.SetActive(false);

        if (thoughtPanel != null)
        {
            thoughtPanel.SetActive(false);
        }

        currentState = PhoneState.WaitingToOpen;

        if (!waitForMenu)
        {
            // Если сцена открывалась без главного меню, телефон можно включить сразу.
            // В сцене с меню для этого вызывается BeginAfterMenu().
            BeginAfterMenu();
        }
    }

    public void BeginAfterMenu()
    {
        // Does nothing once the phone has opened or closed. The state changes only when OpenPhone
        // runs at the end of the delay.
        if (currentState != PhoneState.WaitingToOpen)
            return;

        StartCoroutine(OpenPhoneAfterDelay());
    }

    private System.Collections.IEnumerator OpenPhoneAfterDelay()
    {
        yield return new WaitForSeconds(openDelay);
        OpenPhone();
    }

    private void Update()
    {
        // Choice keys are ignored while the game is paused at timeScale 0.
        if (Time.timeScale <= 0f)
            return;

        if (Keyboard.current == null)
            return;

        if (currentState == PhoneState.WaitingForChoice)
        {
            if (IsKeyPressed(1))
            {
                PlayChoiceAnimation(choice1Animation, 1);
            }
            else if (IsKeyPressed(2))
            {
                PlayChoiceAnimation(choice2Animation, 2);
            }
            else if (IsKeyPressed(3))
            {
                PlayChoiceAnimation(choice3Animation, 3);
            }

            return;
        }
    }

    /// <summary>
    /// Accepts both the top-row digit and the numpad key; any number other than 1 to 3 gives false.
    /// </summary>
    private bool IsKeyPressed(int number)
    {
        if (number == 1)
        {
            return Keyboard.current.digit1Key.wasPressedThisFrame ||
                   Keyboard.current.numpad1Key.wasPressedThisFrame;
        }

        if (number == 2)
        {
            return Keyboard.current.digit2Key.wasPressedThisFrame ||
                   Keyboard.current.numpad2Key.wasPressedThisFrame;
        }

        if (number == 3)
        {
            return Keyboard.current.digit3Key.wasPressedThisFrame ||
                   Keyboard.current.numpad3Key.wasPressedThisFrame;
        }

        return false;
    }

    /// <summary>
    /// Restarts the conversation from the intro: any running flipbook is stopped, the choice is
    /// cleared, player input is disabled and the cursor is freed.
    /// </summary>
    public void OpenPhone()
    {
        ConversationFinished = false;
        currentState = PhoneState.PlayingIntro;
        selectedChoice = 0;
        phonePanel.SetActive(true);

        if (thoughtPanel != null)
        {
            thoughtPanel.SetActive(false);
        }

        if (playerController != null)
        {
            playerController.enabled = false;
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // The hint stays hidden until the intro finishes, so the keys are suggested only once they
        // are accepted.
        hintText.gameObject.SetActive(false);

        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        animationCoroutine = StartCoroutine(PlayIntroAnimation());
    }

    private System.Collections.IEnumerator PlayIntroAnimation()
    {
        yield return PlaySequence(introAnimation);

        currentState = PhoneState.WaitingForChoice;
        hintText.text = choiceHint;
        hintText.gameObject.SetActive(true);
    }

    private void PlayChoiceAnimation(PhoneFrameSequence selectedAnimation, int choiceNumber)
    {
        // A reply with no frames is refused. The state stays WaitingForChoice and nothing is
        // saved, so the player can press another key.
        if (selectedAnimation == null ||
            selectedAnimation.frames == null ||
            selectedAnimation.frames.Length == 0)
        {
            hintText.text = missingAnimationHint;
            hintText.gameObject.SetActive(true);
            return;
        }

        selectedChoice = choiceNumber;

        // The choice is saved when it is picked, before its animation plays.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SaveChoice(choiceNumber);
        }

        currentState = PhoneState.PlayingChoice;
        hintText.gameObject.SetActive(false);

        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        animationCoroutine = StartCoroutine(PlayChoiceAndClose(selectedAnimation));
    }

    private System.Collections.IEnumerator PlayChoiceAndClose(PhoneFrameSequence sequence)
    {
        yield return PlaySequence(sequence);
        yield return new WaitForSeconds(closeDelay);
        ClosePhone();
    }

    /// <summary>
    /// Null frames are skipped entirely, with no wait and no sound for their index. The last sprite
    /// shown stays on the image after the loop.
    /// </summary>
    private System.Collections.IEnumerator PlaySequence(PhoneFrameSequence sequence)
    {
        if (sequence == null ||
            sequence.frames == null ||
            sequence.frames.Length == 0)
        {
            yield break;
        }

        for (int i = 0; i < sequence.frames.Length; i++)
        {
            if (sequence.frames[i] != null)
            {
                frameImage.sprite = sequence.frames[i];
                frameImage.enabled = true;

                float duration = sequence.defaultFrameDuration;

                if (sequence.frameDurations != null &&
                    i < sequence.frameDurations.Length &&
                    sequence.frameDurations[i] > 0f)
                {
                    duration = sequence.frameDurations[i];
                }

                yield return new WaitForSeconds(duration);

                // The sound plays after the frame's wait, between frame i and frame i+1. With 3
                // frames and 3 clips, clips 0 and 1 play and clip 2 never does.
                if (i < sequence.frames.Length - 1 &&
                    sequence.transitionSounds != null &&
                    i < sequence.transitionSounds.Length &&
                    sequence.transitionSounds[i] != null &&
                    audioSource != null)
                {
                    audioSource.PlayOneShot(sequence.transitionSounds[i]);
                }
            }
        }
    }

    /// <summary>
    /// Public, so other code can end the conversation early. Each call advances the day through
    /// GameManager and shows a thought if a reply was picked.
    /// </summary>
    public void ClosePhone()
    {
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        currentState = PhoneState.Closed;
        ConversationFinished = true;
        phonePanel.SetActive(false);

        if (GameManager.Instance != null)
        {
            GameManager.Instance.GoToNextDay();
        }

        if (playerController != null)
        {
            playerController.enabled = true;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        ShowThought();
    }

    /// <summary>
    /// Needs both thought references. A new thought restarts the hide timer instead of starting a
    /// second one.
    /// </summary>
    private void ShowThought()
    {
        if (thoughtPanel == null || thoughtText == null)
            return;

        if (selectedChoice == 1)
        {
            thoughtText.text = thoughtAfterChoice1;
        }
        else if (selectedChoice == 2)
        {
            thoughtText.text = thoughtAfterChoice2;
        }
        else if (selectedChoice == 3)
        {
            thoughtText.text = thoughtAfterChoice3;
        }
        else
        {
            return;
        }

        thoughtPanel.SetActive(true);

        if (thoughtCoroutine != null)
        {
            StopCoroutine(thoughtCoroutine);
        }

        thoughtCoroutine = StartCoroutine(HideThoughtAfterDelay());
    }

    private System.Collections.IEnumerator HideThoughtAfterDelay()
    {
        yield return new WaitForSeconds(thoughtDuration);

        if (thoughtPanel != null)
        {
            thoughtPanel.SetActive(false);
        }
    }
}
