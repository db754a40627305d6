/*
 * Drives the whole game through xUnit, one fresh run per test. The constructor sends console
 * output to a StringWriter, forces invariant culture, resets EngineHost and starts the program.
 * Each test then feeds text commands through Program.Execute and checks the result in several
 * places: objects found by name, PlayerPrefs, Time, Cursor, the active scene and the captured log.
 * Parallel runs are turned off because Console, Time, Cursor, PlayerPrefs and EngineHost are
 * static state that every test shares.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start does, from a fresh engine and fresh PlayerPrefs, and
/// drives it with the start's own commands. The console is kept, to read what was logged and played.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects every Debug line, printed address and sound line the game writes; tests search it,
    /// and one test clears it first so that only its own output counts.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Redirected before Program.Start, so output written during startup is captured too.
        Console.SetOut(log);
        // Interpolated strings such as Vector3 and Color ToString format with the current culture;
        // invariant culture keeps their decimal points as dots, so log checks like "высота 1.00"
        // can match.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clears what the previous test left in the shared static host before this test's start
        // builds its scene.
        EngineHost.Reset();
        Program.Start();
    }

    /// <summary>
    /// Commands run strictly in order, and time passes only through the commands themselves, such
    /// as wait and hold with their seconds.
    /// </summary>
    private static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or hidden object, so this call then throws
    /// NullReferenceException rather than returning null. A found object without a T gives default.
    /// </summary>
    private static T Get<T>(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<T>();
    }

    /// <summary>
    /// Find skips objects that are not activeInHierarchy, so this is false both when no object has
    /// the name and when it or an ancestor is switched off.
    /// </summary>
    private static bool Shown(string objectName)
    {
        return GameObject.Find(objectName) is not null;
    }

    /// <summary>
    /// Builds a new Scene from EngineHost.activeSceneName on every read, so it always reflects the
    /// latest finished load.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Plays a day a choice, walking back to the corridor after each but the last, then to the
    /// final point.
    /// </summary>
    private static void PlayDays(params int[] choices)
    {
        // With PlayDays(3, 3, 1), days 0 and 1 end with "hold w 3" and day 2 ends with "hold s
        // 3.5", heading for the final point instead.
        for (int day = 0; day < choices.Length; day++)
        {
            // The timings mirror the phone test: the intro's frames appear just after five
            // seconds, so "wait 6" covers it and "wait 2" covers the one-second reply.
            Do("call Menu StartGame", "wait 6", "press digit" + choices[day], "wait 2", "hold w 1.5", "press e");
            Do(day < choices.Length - 1 ? "hold w 3" : "hold s 3.5");
        }
    }

    private static void LoadScene(string sceneName)
    {
        // The load is only requested here and takes effect at the end of a frame; the short wait
        // runs a frame so the new scene is active before the test looks at it.
        SceneManager.LoadScene(sceneName);
        Do("wait 0.02");
    }

    [Fact]
    public void MainMenuStartsTheGameAndEscapePausesAndResumes()
    {
        FirstPersonController player = Get<FirstPersonController>("Player");
        Do("call Menu StartGame");
        Assert.False(Shown("MenuPanel"));
        Assert.True(player.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Do("press escape");
        // A pause is seen as timeScale 0, the settings panel shown and the player's controller
        // disabled; the second escape reverses all three.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("SettingsPanel"));
        Assert.False(player.enabled);

        Do("press escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("SettingsPanel"));
        Assert.True(player.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void SettingsAreSavedAppliedRestoredAndReset()
    {
        // Brightness 0.7 is expected to give overlay alpha 0.3, that is 1 − 0.7; sensitivity is
        // applied unchanged, and vsync off gives vSyncCount 0.
        Do("call Menu OpenSettings", "set Volume 0.5", "set Brightness 0.7", "set Sensitivity 0.2", "set Vsync off");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SettingsVolume"));
        Assert.Equal(0, PlayerPrefs.GetInt("SettingsVsync", 1));
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(0.3f, Get<Image>("BrightnessOverlay").color.a, 3);
        Assert.Equal(0.2f, Get<FirstPersonController>("Player").mouseSensitivity);
        Assert.Equal(0, QualitySettings.vSyncCount);

        // The round trip through the menu reloads the scene; the assertions show that the rebuilt
        // sliders, toggle and player read the values saved above.
        Do("call Menu BackToMenu", "call Menu PlayAgain", "wait 0.1", "call Menu OpenSettings");
        Assert.Equal(0.7f, Get<Slider>("Brightness").value);
        Assert.False(Get<Toggle>("Vsync").isOn);
        Assert.Equal(0.2f, Get<FirstPersonController>("Player").mouseSensitivity);

        // The defaults expected after the reset are volume 1, overlay alpha 0, sensitivity 0.08
        // and vSyncCount 1.
        Do("call SettingsPanel ResetToDefaults");
        Assert.Equal(1f, PlayerPrefs.GetFloat("SettingsVolume"));
        Assert.Equal(0f, Get<Image>("BrightnessOverlay").color.a);
        Assert.Equal(0.08f, Get<FirstPersonController>("Player").mouseSensitivity);
        Assert.Equal(1, QualitySettings.vSyncCount);
    }

    [Fact]
    public void EndingsGalleryShowsUnlockedNamesAndLocksAgainOnReset()
    {
        // Numbers 0 and 4 are passed alongside 2; the two -1 checks below expect no key for them,
        // while ending 2 shows its name.
        EndingsMenuController.UnlockEnding(2);
        EndingsMenuController.UnlockEnding(0);
        EndingsMenuController.UnlockEnding(4);
        Do("call Menu OpenEndings");
        EndingsMenuController gallery = Get<EndingsMenuController>("EndingsPanel");
        Assert.Equal("Концовка 2", Get<Text>("Ending2Text").text);
        Assert.Equal(gallery.unlockedColor, Get<Text>("Ending2Text").color);
        Assert.Equal("Не открыто", Get<Text>("Ending1Text").text);
        Assert.Equal(gallery.lockedColor, Get<Text>("Ending3Text").color);
        Assert.Equal(-1, PlayerPrefs.GetInt("Ending0Unlocked", -1));
        Assert.Equal(-1, PlayerPrefs.GetInt("Ending4Unlocked", -1));

        Do("call Menu ResetEndingsProgress");
        Assert.Equal("Не открыто", Get<Text>("Ending2Text").text);
        Assert.Equal(gallery.lockedColor, Get<Text>("Ending2Text").color);
    }

    [Fact]
    public void PhonePlaysTheIntroSavesTheReplyAndShowsTheThought()
    {
        PhoneFrameAnimationController phone = Get<PhoneFrameAnimationController>("Phone");
        // At 4.9 s the panel is still hidden. By 5.05 s the first frame is up, and 0.5 s later the
        // third frame and the hint show, after the two intro sounds were logged in order.
        Do("call Menu StartGame", "wait 4.9");
        Assert.False(Shown("PhonePanel"));

        Do("wait 0.15");
        Assert.Equal("intro_1", Get<Image>("Frame").sprite.name);
        Assert.False(Shown("Hint"));

        Do("wait 0.5");
        Assert.Equal("intro_3", Get<Image>("Frame").sprite.name);
        Assert.Equal(phone.choiceHint, Get<Text>("Hint").text);
        Assert.True(log.ToString().IndexOf("intro_sound_1") < log.ToString().IndexOf("intro_sound_2"));

        // Digit 2 stores choice 2 in day slot 0 and starts the reply frames. A second later the
        // panel is closed, the day is 2 and the matching thought is shown for under five seconds.
        Do("press digit2");
        Assert.Equal(2, GameManager.Instance.dailyChoices[0]);
        Assert.StartsWith("reply2", Get<Image>("Frame").sprite.name);

        Do("wait 1");
        Assert.False(Shown("PhonePanel"));
        Assert.Contains("reply2_sound_2", log.ToString());
        Assert.Equal(2, GameManager.Instance.currentDay);
        Assert.True(phone.ConversationFinished);
        Assert.Equal(phone.thoughtAfterChoice2, Get<Text>("Thought").text);

        Do("wait 5");
        Assert.False(Shown("ThoughtPanel"));
    }

    [Fact]
    public void DaysKeepTheirChoicesAcrossLoadsAndSumToAnEnding()
    {
        GameManager manager = GameManager.Instance;
        // The same manager instance survives all three scene loads, and its code joins the day
        // choices in order, so 3, 3, 1 gives "331".
        PlayDays(3, 3, 1);
        Assert.Equal("Ending", Scene);
        Assert.Same(manager, GameManager.Instance);
        Assert.Equal("331", manager.GetChoiceCode());
        Assert.Equal(3, manager.GetEndingNumber());
    }

    [Fact]
    public void EndingNumberFollowsTheThresholdsAndTheDayStaysAtThree()
    {
        GameManager manager = GameManager.Instance;
        // These pairs expect choice sums 4, 5, 6 and 7 to give endings 1, 2, 2 and 3.
        int[][] choices = { new[] { 1, 1, 2 }, new[] { 1, 2, 2 }, new[] { 2, 2, 2 }, new[] { 3, 2, 2 } };
        int[] endings = { 1, 2, 2, 3 };

        for (int i = 0; i < choices.Length; i++)
        {
            manager.dailyChoices = choices[i];
            Assert.Equal(endings[i], manager.GetEndingNumber());
        }

        // Three advances from day 1 are expected to stop at day 3. SaveChoice(1) then overwrites
        // the third slot of {3, 2, 2}, giving "321".
        manager.GoToNextDay();
        manager.GoToNextDay();
        manager.GoToNextDay();
        manager.SaveChoice(1);
        Assert.Equal(3, manager.currentDay);
        Assert.Equal("321", manager.GetChoiceCode());
    }

    [Fact]
    public void DoorOpensWithEOnlyAfterTheConversation()
    {
        // Pressing e at the door before the phone conversation must neither show the prompt nor
        // leave the corridor.
        Do("call Menu StartGame", "hold w 1.5", "press e");
        Assert.False(Shown("ExitPrompt"));
        Assert.Equal("Corridor", Scene);

        Do("wait 4", "press digit1", "wait 2");
        Assert.True(Shown("ExitPrompt"));
        Assert.Equal("E — выйти", Get<Text>("PromptText").text);

        Do("press e");
        Assert.Equal("Street", Scene);
    }

    [Fact]
    public void GirlTurnsAwayAboutTheVerticalAxisAndSendsThePlayerBack()
    {
        LoadScene("Street");
        Do("hold d 0.5", "mouse 0 300", "wait 0.5");
        Transform girl = GameObject.Find("Girl").transform;
        Vector3 camera = Camera.main.transform.position;
        Vector3 angles = girl.rotation.eulerAngles;
        // Yaw of the horizontal direction from camera to girl, so she faces away. Adding 360
        // matches the 0..360 range of eulerAngles for the negative atan2 result this setup
        // expects. Despite "mouse 0 300" tilting the view, she must stay upright, with x and z at
        // 0.
        float expectedYaw = MathF.Atan2(girl.position.x - camera.x, girl.position.z - camera.z) * 180f / MathF.PI + 360f;
        Assert.Equal(0f, angles.x, 3);
        Assert.Equal(0f, angles.z, 3);
        Assert.Equal(expectedYaw, angles.y, 2);

        // Walking on toward the girl is expected to send the player back to the corridor.
        Do("hold w 3");
        Assert.Equal("Corridor", Scene);
    }

    [Fact]
    public void FinalPointLoadsTheEnding()
    {
        LoadScene("Street");
        Do("hold s 3.5");
        Assert.Equal("Ending", Scene);
    }

    [Fact]
    public void EndingUnlocksShowsItsLinesFadesToTheMenuAndRestarts()
    {
        PlayDays(1, 2, 2);
        Do("wait 0.1");
        EndingController ending = Get<EndingController>("Ending");
        Assert.True(EndingsMenuController.IsEndingUnlocked(2));

        Do("press e");
        Assert.Equal(ending.ending2Lines[0], Get<Text>("EndingText").text);
        Do("press e");
        Assert.Equal(ending.ending2Lines[0] + "\n" + ending.ending2Lines[1], Get<Text>("EndingText").text);

        Do("press e", "wait 0.5");
        // Half a second into the fade, alpha must be partway between the ends; 1.2 s later the
        // content is gone and the menu is up.
        Assert.InRange(Get<CanvasGroup>("EndingContent").alpha, 0.01f, 0.99f);
        Do("wait 1.2");
        Assert.False(Shown("EndingContent"));
        Assert.True(Shown("MenuPanel"));

        // PlayAgain clears the choices and day but keeps unlocked endings; RestartGame below also
        // locks them again.
        Do("call Menu PlayAgain", "wait 0.1");
        Assert.Equal("Corridor", Scene);
        Assert.Equal("000", GameManager.Instance.GetChoiceCode());
        Assert.Equal(1, GameManager.Instance.currentDay);
        Assert.True(EndingsMenuController.IsEndingUnlocked(2));

        Do("call Menu RestartGame", "wait 0.1");
        Assert.Equal("Corridor", Scene);
        Assert.Equal("000", GameManager.Instance.GetChoiceCode());
        Assert.Equal(1, GameManager.Instance.currentDay);
        Assert.False(EndingsMenuController.IsEndingUnlocked(2));
    }

    [Fact]
    public void EndingWithNoLinesGoesToTheMenuOnTheNextPress()
    {
        LoadScene("Ending");
        // With an empty line list, the first press has nothing to show, and the second one starts
        // the way to the menu.
        Get<EndingController>("Ending").ending1Lines = new string[0];
        Do("press e", "press e", "wait 2");
        Assert.True(Shown("MenuPanel"));
        Assert.False(Shown("EndingContent"));
    }

    [Fact]
    public void SceneFadesInAtStartAndAroundALoad()
    {
        CanvasGroup fade = Get<CanvasGroup>("SceneTransition");
        // The scene starts nearly opaque and must be fully clear after 1.1 s, no longer blocking
        // raycasts.
        Assert.True(fade.alpha > 0.9f);
        Do("wait 1.1");
        Assert.Equal(0f, fade.alpha);
        Assert.False(fade.blocksRaycasts);

        SceneTransition.LoadSceneWithFade("Street");
        Do("wait 0.5");
        // Midway through the fade out the old scene is still active. The load happens near full
        // opacity, and then the new scene fades in to 0.
        Assert.InRange(fade.alpha, 0.3f, 0.7f);
        Assert.Equal("Corridor", Scene);
        Do("wait 0.6");
        Assert.Equal("Street", Scene);
        Assert.True(fade.alpha > 0.8f);
        Do("wait 1.1");
        Assert.Equal(0f, fade.alpha);
    }

    [Fact]
    public void FadeWithAnEmptyOrUnknownNameLoadsNothing()
    {
        Do("wait 1.1");
        // Both names must be rejected with a logged message and start no fade, so alpha stays at
        // 0.
        SceneTransition.LoadSceneWithFade("");
        SceneTransition.LoadSceneWithFade("Nowhere");
        Do("wait 1.5");
        Assert.Equal("Corridor", Scene);
        Assert.Equal(0f, Get<CanvasGroup>("SceneTransition").alpha);
        Assert.Contains("имя сцены пустое", log.ToString());
        Assert.Contains("сцена не найдена", log.ToString());
    }

    [Fact]
    public void FirstPersonControllerWalksSprintsStepsLooksAndFreesTheCursor()
    {
        LoadScene("Street");
        Transform player = GameObject.Find("Player").transform;
        log.GetStringBuilder().Clear();
        // Expected speeds are 2.2 walking and 4.5 sprinting: 0.9 s of each gives x = 1.98, then
        // 1.98 + 4.05 = 6.03, with y staying 0.
        Do("hold d 0.9");
        Assert.Equal(2.2f * 0.9f, player.position.x, 2);
        Do("hold d+leftShift 0.9");
        Assert.Equal(2.2f * 0.9f + 4.5f * 0.9f, player.position.x, 2);
        Assert.Equal(0f, player.position.y);

        // Two walk steps at pitch 1.00 and three run steps at pitch 1.25 are expected. Zipping
        // each line with the one before requires that no two consecutive step lines are identical.
        string[] steps = log.ToString().Split('\n').Where(l => l.StartsWith("Звук")).ToArray();
        Assert.Equal(2, steps.Count(s => s.Contains("walk") && s.Contains("высота 1.00")));
        Assert.Equal(3, steps.Count(s => s.Contains("run") && s.Contains("высота 1.25")));
        Assert.All(steps.Skip(1).Zip(steps), pair => Assert.NotEqual(pair.First, pair.Second));

        // Horizontal 100 is expected to turn the body 8°, which matches sensitivity 0.08 × 100; a
        // vertical −5000 must stop the camera's pitch at 85°.
        Do("mouse 100 0", "mouse 0 -5000", "wait 2");
        Assert.Equal(8f, player.rotation.eulerAngles.y, 3);
        Assert.Equal(85f, Camera.main.transform.localRotation.eulerAngles.x, 1);

        // While paused, the cursor is free and mouse movement leaves the yaw at 8°; a click locks
        // the cursor again.
        Do("press escape", "mouse 100 0");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Assert.Equal(8f, player.rotation.eulerAngles.y, 3);
        Do("click");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void ReplyWithoutFramesIsNotSavedAndKeysWaitWhilePaused()
    {
        PhoneFrameAnimationController phone = Get<PhoneFrameAnimationController>("Phone");
        // An empty sequence for reply 3 must show the missing-animation hint and store nothing.
        // Numpad 1 is ignored while paused and accepted after resuming.
        phone.choice3Animation = new PhoneFrameSequence();
        Do("call Menu StartGame", "wait 6", "press digit3");
        Assert.Equal(phone.missingAnimationHint, Get<Text>("Hint").text);
        Assert.Equal(0, GameManager.Instance.dailyChoices[0]);

        Do("press escape", "press numpad1");
        Assert.Equal(0, GameManager.Instance.dailyChoices[0]);
        Do("press escape", "press numpad1");
        Assert.Equal(1, GameManager.Instance.dailyChoices[0]);
    }

    [Fact]
    public void MenuBackResumesAPauseAndResumeWithoutPauseDoesNothing()
    {
        FirstPersonController player = Get<FirstPersonController>("Player");
        // Before the game starts, ResumeFromPause must not enable the player or lock the cursor.
        Do("call Menu ResumeFromPause");
        Assert.False(player.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Do("call Menu StartGame", "press escape", "call Menu BackToMenu");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(player.enabled);
        Assert.False(Shown("SettingsPanel"));
        Assert.False(Shown("MenuPanel"));
    }

    [Fact]
    public void DonateOpensTheAddressOrElseThePanel()
    {
        Do("call Menu OpenDonate");
        Assert.True(Shown("DonatePanel"));
        Assert.False(Shown("MenuPanel"));

        Do("call Menu BackToMenu");
        // Once donateURL is set, OpenDonate prints the address through Application.OpenURL and
        // keeps the menu; before that it opened the panel instead.
        Get<MainMenuController>("Menu").donateURL = "https://example.org/donate";
        Do("call Menu OpenDonate");
        Assert.Contains("Открыть в браузере: https://example.org/donate", log.ToString());
        Assert.True(Shown("MenuPanel"));
        Assert.False(Shown("DonatePanel"));
    }

    [Fact]
    public void SecondGameManagerAndSceneTransitionDestroyThemselves()
    {
        GameManager manager = GameManager.Instance;
        SceneTransition fade = SceneTransition.Instance;
        Do("call Menu PlayAgain", "wait 0.1");
        Assert.Same(manager, GameManager.Instance);
        Assert.Same(fade, SceneTransition.Instance);
        // Dump lists components with two leading spaces; exactly one line for each type means the
        // copies from the reloaded scene removed themselves.
        string[] lines = EngineHost.Dump().Split('\n');
        Assert.Single(lines, l => l.StartsWith("  GameManager"));
        Assert.Single(lines, l => l.StartsWith("  SceneTransition"));
    }
}
