/*
 * Fades a full-screen CanvasGroup to black, loads a scene asynchronously and fades back in, all
 * from one persistent instance reached through the static Instance property. The static
 * LoadSceneWithFade checks the scene name first and falls back to a plain load when no instance
 * exists. BeginTransition ignores requests while a fade is running. On first start the overlay
 * begins opaque and fades in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Simple singleton-driven scene fade.
///
/// Create one GameObject named "SceneTransition" in the first initialized scene,
/// add a full-screen black Image plus this script, then assign the CanvasGroup.
/// The object is marked with DontDestroyOnLoad, so it survives later scene loads.
/// SceneTransition.LoadSceneWithFade(name) loads an explicitly named scene.
/// </summary>
public class SceneTransition : MonoBehaviour
{
    [Header("Fade")]
    public CanvasGroup canvasGroup;
    public float fadeDuration = 1f;

    public static SceneTransition Instance { get; private set; }

    private bool isTransitioning;

    private void Awake()
    {
        // A second copy destroys itself, so the first instance and its fade state keep running.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        if (canvasGroup != null)
        {
            // Starting fully opaque lets Start fade the first scene in from black, and
            // blocksRaycasts stops clicks during that fade.
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = true;
        }
    }

    private void Start()
    {
        StartCoroutine(FadeIn());
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void LoadSceneWithFade(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("SceneTransition: имя сцены пустое.");
            return;
        }

        // CanStreamedLevelBeLoaded rejects names missing from the build list, so a bad name logs
        // an error here instead of failing inside the async load.
        if (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            Debug.LogError("SceneTransition: сцена не найдена в Build Settings / Build Profiles: " + sceneName);
            return;
        }

        if (Instance == null)
        {
            Debug.LogWarning("SceneTransition не найден. Сцена будет загружена без затухания: " + sceneName);
            SceneManager.LoadScene(sceneName);
            return;
        }

        Instance.BeginTransition(sceneName);
    }

    private void BeginTransition(string sceneName)
    {
        // A request made during a fade is dropped, not queued.
        if (isTransitioning)
        {
            return;
        }

        StartCoroutine(FadeOutAndLoad(sceneName));
    }

    private IEnumerator FadeOutAndLoad(string sceneName)
    {
        isTransitioning = true;
        // Unpauses before loading so the new scene does not start frozen; the fade itself runs on
        // unscaled time either way.
        Time.timeScale = 1f;

        yield return Fade(0f, 1f);

        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(sceneName);

        // The flag is cleared so that a later request can still run.
        if (loadOperation == null)
        {
            isTransitioning = false;
            yield break;
        }

        while (!loadOperation.isDone)
        {
            yield return null;
        }

        yield return Fade(1f, 0f);

        isTransitioning = false;
    }

    private IEnumerator FadeIn()
    {
        yield return Fade(1f, 0f);
        isTransitioning = false;
    }

    private IEnumerator Fade(float from, float to)
    {
        if (canvasGroup == null)
        {
            yield break;
        }

        canvasGroup.alpha = from;
        canvasGroup.blocksRaycasts = true;

        if (fadeDuration <= 0f)
        {
            canvasGroup.alpha = to;
            canvasGroup.blocksRaycasts = to > 0.01f;
            yield break;
        }

        float time = 0f;

        while (time < fadeDuration)
        {
            // Unscaled time keeps the fade moving at timeScale 0. Example: with fadeDuration 1 and
            // 0.25 s frames, a fade from 1 to 0 gives alpha 0.75, 0.5, 0.25 and then 0.
            time += Time.unscaledDeltaTime;
            float t = Mathf.Clamp01(time / fadeDuration);
            canvasGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
        }

        canvasGroup.alpha = to;
        // Raycasts stay blocked only when the overlay ends visible, so a finished fade-in lets
        // clicks through again.
        canvasGroup.blocksRaycasts = to > 0.01f;
    }
}
