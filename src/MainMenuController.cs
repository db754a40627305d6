/*
 * Drives the title menu and the in-game pause screen by switching panel GameObjects,
 * Time.timeScale, the cursor and the enabled flag of a player controller. Two private flags hold
 * the state. gameplayStarted lets Escape work only after play has begun. pauseMenuOpen marks that
 * the settings panel was opened as a pause, so Escape and BackToMenu resume play instead of
 * returning to the title. UI buttons call the public methods. StartGame also tells the phone
 * object to begin via SendMessage, and PlayAgain and RestartGame reload the first scene with
 * different amounts of progress reset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class MainMenuController : MonoBehaviour
{
    [Header("Menu panels")]
    public GameObject menuPanel;
    public GameObject settingsPanel;
    public GameObject donatePanel;
    public GameObject endingsPanel;

    [Header("Settings")]
    public bool showMenuOnStart = true;
    public string firstSceneName = "Corridor";

    [Header("Scene objects")]
    public MonoBehaviour playerController;
    public GameObject phoneSystem;
    public string donateURL = "";

    [Header("Pause")]
    public bool allowEscapePause = true;

    /// <summary>
    /// Set to true by StartGame, or by Start when the menu is skipped; Update ignores Escape while
    /// it is false.
    /// </summary>
    private bool gameplayStarted;
    /// <summary>
    /// Set to true only by OpenPauseSettings; ResumeFromPause, ShowMenu, StartGame and the other
    /// panel openers clear it.
    /// </summary>
    private bool pauseMenuOpen;

    private void Start()
    {
        // Reset here in case the previous scene was left paused at timeScale 0.
        Time.timeScale = 1f;

        gameplayStarted = false;
        pauseMenuOpen = false;

        CloseExtraPanels();

        if (showMenuOnStart)
        {
            ShowMenu();
        }
        else if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        // With the menu skipped, gameplay counts as started only if a player controller is
        // assigned; without one, Escape pause stays off for this scene.
        if (!showMenuOnStart && playerController != null)
        {
            gameplayStarted = true;
        }
    }

    private void Update()
    {
        if (!allowEscapePause)
            return;

        if (!gameplayStarted)
            return;

        if (Keyboard.current == null)
            return;

        // Escape toggles: the first press pauses into settings, and the next press resumes.
        if (Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            if (pauseMenuOpen)
            {
                ResumeFromPause();
            }
            else
            {
                OpenPauseSettings();
            }
        }
    }

    public void ShowMenu()
    {
        Time.timeScale = 1f;

        gameplayStarted = false;
        pauseMenuOpen = false;

        if (menuPanel != null)
        {
            menuPanel.SetActive(true);
        }

        CloseExtraPanels();

        if (playerController != null)
        {
            // Disabling the controller stops player input while the menu is shown, and the cursor
            // is unlocked so buttons can be clicked.
            playerController.enabled = false;
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void StartGame()
    {
        Time.timeScale = 1f;

        gameplayStarted = true;
        pauseMenuOpen = false;

        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        CloseExtraPanels();

        if (playerController != null)
        {
            playerController.enabled = true;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        if (phoneSystem != null)
        {
            // With DontRequireReceiver, nothing fails if the phone object has no BeginAfterMenu
            // method.
            phoneSystem.SendMessage("BeginAfterMenu", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Opens settings from the title menu rather than as a pause: it keeps timeScale at 1 and
    /// clears pauseMenuOpen, so BackToMenu then returns to the title.
    /// </summary>
    public void OpenSettings()
    {
        Time.timeScale = 1f;
        pauseMenuOpen = false;

        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(true);
        }
    }

    private void OpenPauseSettings()
    {
        pauseMenuOpen = true;

        // Freezing time also makes the phone controller ignore its keys, because its Update
        // returns while timeScale is 0.
        Time.timeScale = 0f;

        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        if (donatePanel != null)
        {
            donatePanel.SetActive(false);
        }

        if (endingsPanel != null)
        {
            endingsPanel.SetActive(false);
        }

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(true);
        }

        if (playerController != null)
        {
            playerController.enabled = false;
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ResumeFromPause()
    {
        // Returns early when not paused, so a call from the title menu cannot lock the cursor or
        // re-enable the player.
        if (!pauseMenuOpen)
            return;

        pauseMenuOpen = false;

        Time.timeScale = 1f;

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }

        if (playerController != null)
        {
            playerController.enabled = true;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    public void OpenDonate()
    {
        Time.timeScale = 1f;
        pauseMenuOpen = false;

        // A non-empty URL opens in the browser and leaves the menu as it is; the in-game donate
        // panel replaces the menu only when there is no URL.
        if (!string.IsNullOrEmpty(donateURL))
        {
            Application.OpenURL(donateURL);
            return;
        }

        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        if (donatePanel != null)
        {
            donatePanel.SetActive(true);
        }
    }

    public void OpenEndings()
    {
        Time.timeScale = 1f;
        pauseMenuOpen = false;

        if (menuPanel != null)
        {
            menuPanel.SetActive(false);
        }

        if (endingsPanel != null)
        {
            endingsPanel.SetActive(true);
            // Refresh is sent after activation, so any Refresh handler on the panel runs while the
            // panel is active.
            endingsPanel.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void BackToMenu()
    {
        // From the pause screen, Back resumes play; from any title-menu panel, it returns to the
        // main menu.
        if (pauseMenuOpen)
        {
            ResumeFromPause();
            return;
        }

        ShowMenu();
    }

    public void ExitGame()
    {
        Time.timeScale = 1f;
        // Application.Quit is ignored in the editor, where the timeScale reset above still takes
        // effect.
        Application.Quit();
    }

    public void ResetEndingsProgress()
    {
        EndingsMenuController.ResetAllEndings();

        if (endingsPanel != null)
        {
            // Sending Refresh right after the reset lets an open endings panel show the cleared
            // state at once.
            endingsPanel.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }

        Debug.Log("Прогресс концовок сброшен");
    }

    public void PlayAgain()
    {
        Time.timeScale = 1f;

        gameplayStarted = false;
        pauseMenuOpen = false;

        // A new run starts at day 1 with no choices; unlike RestartGame, unlocked endings stay.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.currentDay = 1;
            GameManager.Instance.dailyChoices = new int[3];
        }

        SceneManager.LoadScene(firstSceneName);
    }

    public void RestartGame()
    {
        Time.timeScale = 1f;

        gameplayStarted = false;
        pauseMenuOpen = false;

        // Found by name. RestartGame asks it to ResetProgress before reloading, which also clears
        // the unlocked endings that PlayAgain keeps.
        GameObject gameManagerObject = GameObject.Find("GameManager");

        if (gameManagerObject != null)
        {
            gameManagerObject.SendMessage(
                "ResetProgress",
                SendMessageOptions.DontRequireReceiver
            );
        }

        SceneManager.LoadScene(firstSceneName);
    }

    /// <summary>
    /// Hides the settings, donate and endings panels; each caller handles menuPanel itself.
    /// </summary>
    private void CloseExtraPanels()
    {
        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }

        if (donatePanel != null)
        {
            donatePanel.SetActive(false);
        }

        if (endingsPanel != null)
        {
            endingsPanel.SetActive(false);
        }
    }
}
