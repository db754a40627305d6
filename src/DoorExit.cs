/*
 * Lets the player leave to the next scene by pressing E, but only while they stand inside this
 * trigger and the phone conversation has finished. The trigger callbacks set a flag, and Update
 * combines it each frame with the phone controller's flag to show the prompt and accept the key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class DoorExit : MonoBehaviour
{
    [Header("References")]
    public PhoneFrameAnimationController phoneController;
    public GameObject exitPrompt;
    public Text promptText;

    [Header("Scene")]
    public string nextSceneName = "Street";

    /// <summary>
    /// Set by OnTriggerStay and cleared by OnTriggerExit, only for colliders tagged Player.
    /// </summary>
    private bool playerInside = false;

    void Start()
    {
        if (exitPrompt != null)
        {
            exitPrompt.SetActive(false);
        }

        if (promptText != null)
        {
            promptText.text = "E — выйти";
        }
    }

    void Update()
    {
        // Without a phone controller the prompt is never shown and exiting is impossible.
        if (phoneController == null)
        {
            return;
        }

        bool canExit = playerInside && phoneController.ConversationFinished;

        if (exitPrompt != null)
        {
            exitPrompt.SetActive(canExit);
        }

        if (canExit)
        {
            if (Keyboard.current != null &&
                Keyboard.current.eKey.wasPressedThisFrame)
            {
                Debug.Log("Переход в сцену: " + nextSceneName);
                SceneManager.LoadScene(nextSceneName);
            }
        }
    }

    /// <summary>
    /// Stay rather than Enter sets the flag again on every physics step, so a player already
    /// overlapping when the scene starts is still detected.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInside = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInside = false;
        }
    }
}
