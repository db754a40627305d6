/*
 * Supplies the builders for the three scenes that EngineHost can load. Register stores one builder
 * per name, and EngineHost runs a builder only when a load of that name happens. Each builder
 * creates objects with Make and sets the scripts' fields straight after AddComponent. This works
 * because the host collects scripts added during a build and runs their Awake and OnEnable only
 * after the builder returns, so every field is already in place.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the three scenes that the scripts load by name, with the real scripts wired as a scene
/// file would. Placeholder art and sound are blank objects with a name.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Registration must come before any load, since RequestLoad logs an error and returns null
        // for an unknown name.
        EngineHost.RegisterScene("Corridor", Corridor);
        EngineHost.RegisterScene("Street", Street);
        EngineHost.RegisterScene("Ending", Ending);
    }

    private static void Corridor()
    {
        GameObject fade = Make("SceneTransition");
        fade.AddComponent<Image>().color = Color.black;
        fade.AddComponent<CanvasGroup>();
        fade.AddComponent<SceneTransition>();

        Make("GameManager").AddComponent<GameManager>();
        // One player instance is shared by the menu, the settings and the phone, so they all act
        // on the same controller.
        FirstPersonController player = Player();
        Image overlay = Make("BrightnessOverlay").AddComponent<Image>();

        MainMenuController menu = Make("Menu").AddComponent<MainMenuController>();
        menu.playerController = player;
        menu.firstSceneName = "Corridor";
        menu.menuPanel = Make("MenuPanel", menu.transform);

        GameObject settingsPanel = Make("SettingsPanel", menu.transform);
        SettingsController settings = settingsPanel.AddComponent<SettingsController>();
        settings.volumeSlider = Make("Volume", settingsPanel.transform).AddComponent<Slider>();
        settings.brightnessSlider = Make("Brightness", settingsPanel.transform).AddComponent<Slider>();
        settings.sensitivitySlider = Make("Sensitivity", settingsPanel.transform).AddComponent<Slider>();
        settings.vsyncToggle = Make("Vsync", settingsPanel.transform).AddComponent<Toggle>();
        settings.playerController = player;
        settings.brightnessOverlay = overlay;
        menu.settingsPanel = settingsPanel;
        menu.donatePanel = Make("DonatePanel", menu.transform);
        menu.endingsPanel = EndingsPanel(menu.transform);

        GameObject phoneObject = Make("Phone");
        phoneObject.AddComponent<AudioSource>();
        PhoneFrameAnimationController phone = phoneObject.AddComponent<PhoneFrameAnimationController>();
        phone.waitForMenu = true;
        phone.playerController = player;
        phone.phonePanel = Make("PhonePanel", phone.transform);
        phone.frameImage = Make("Frame", phone.phonePanel.transform).AddComponent<Image>();
        phone.hintText = Make("Hint", phone.phonePanel.transform).AddComponent<Text>();
        phone.thoughtPanel = Make("ThoughtPanel", phone.transform);
        phone.thoughtText = Make("Thought", phone.thoughtPanel.transform).AddComponent<Text>();
        // Sequence("intro", 3) yields sprites intro_1 to intro_3 and the sounds intro_sound_1 and
        // intro_sound_2.
        phone.introAnimation = Sequence("intro", 3);
        phone.choice1Animation = Sequence("reply1", 2);
        phone.choice2Animation = Sequence("reply2", 3);
        phone.choice3Animation = Sequence("reply3", 2);
        menu.phoneSystem = phoneObject;

        // The trigger's half-size is 1 on each axis, so Contains counts the player inside when
        // within x -1..1, y -1..1 and z 3..5. The player spawns at the origin, so it starts
        // outside.
        GameObject door = Make("Door", null, new Vector3(0f, 0f, 4f));
        BoxCollider trigger = door.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(2f, 2f, 2f);
        DoorExit exit = door.AddComponent<DoorExit>();
        exit.phoneController = phone;
        exit.exitPrompt = Make("ExitPrompt", door.transform);
        exit.promptText = Make("PromptText", exit.exitPrompt.transform).AddComponent<Text>();
    }

    private static void Street()
    {
        Player();
        // Neither the girl nor FinalPoint gets a BoxCollider, so the host's trigger pass sends
        // them no OnTriggerStay or OnTriggerExit.
        GameObject girl = Make("Girl", null, new Vector3(0f, 0f, 8f));
        girl.AddComponent<GirlReturnTrigger>();
        girl.AddComponent<BillboardToCamera>();
        Make("FinalPoint", null, new Vector3(0f, 0f, -8f)).AddComponent<FinalEndingTrigger>();
    }

    private static void Ending()
    {
        GameObject content = Make("EndingContent");
        EndingController ending = Make("Ending").AddComponent<EndingController>();
        ending.endingContent = content;
        ending.endingCanvasGroup = content.AddComponent<CanvasGroup>();
        ending.endingText = Make("EndingText", content.transform).AddComponent<Text>();
        ending.promptText = Make("Prompt", content.transform).AddComponent<Text>();
        ending.ending1Lines = new[] { "Я так и не вышел к ней.", "Телефон больше не звонил." };
        ending.ending2Lines = new[] { "Мы встретились на улице.", "Разговор вышел неловким, но честным." };
        ending.ending3Lines = new[] { "Она ждала меня у фонаря.", "В этот раз я сказал то, что думал." };

        // The ending scene builds its own menu, because LoadNow destroys the corridor's roots
        // unless DontDestroyOnLoad kept them.
        MainMenuController menu = Make("Menu").AddComponent<MainMenuController>();
        menu.showMenuOnStart = false;
        menu.firstSceneName = "Corridor";
        menu.menuPanel = Make("MenuPanel", menu.transform);
        menu.endingsPanel = EndingsPanel(menu.transform);
        ending.endingMenu = menu;
    }

    /// <summary>
    /// The player at the origin facing +z, with a child camera.
    /// </summary>
    private static FirstPersonController Player()
    {
        GameObject player = Make("Player");
        player.tag = "Player";
        // TouchTriggers tests each active CharacterController's position against trigger boxes, so
        // this component is what the door detects. Its Move also clamps the player to the floor at
        // y = 0.
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        FirstPersonController controller = player.AddComponent<FirstPersonController>();
        // These are placeholder clips; AudioSource.PlayOneShot just prints the clip's name.
        controller.walkFootstepClips = new[] { new AudioClip("walk_1"), new AudioClip("walk_2") };
        controller.runFootstepClips = new[] { new AudioClip("run_1"), new AudioClip("run_2") };

        GameObject camera = Make("Camera", player.transform);
        // Camera.main returns the first active object tagged MainCamera, so this tag is what lets
        // scripts find the camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return controller;
    }

    /// <summary>
    /// The gallery's Texts are left unset, so that its own search finds them by name.
    /// </summary>
    private static GameObject EndingsPanel(Transform parent)
    {
        GameObject panel = Make("EndingsPanel", parent);
        panel.AddComponent<EndingsMenuController>();

        // Creates Ending1Text, Ending2Text and Ending3Text, the names the gallery's search
        // expects.
        for (int i = 1; i <= 3; i++)
        {
            Make("Ending" + i + "Text", panel.transform).AddComponent<Text>();
        }

        return panel;
    }

    private static PhoneFrameSequence Sequence(string name, int frames)
    {
        // A sequence of n frames gets n - 1 sounds, one per change between consecutive frames.
        // With 2 frames there is a single sound, reply1_sound_1, and with 1 frame the sound list
        // is empty.
        return new PhoneFrameSequence
        {
            frames = Enumerable.Range(1, frames).Select(i => new Sprite(name + "_" + i)).ToArray(),
            transitionSounds = Enumerable.Range(1, frames - 1).Select(i => new AudioClip(name + "_sound_" + i)).ToArray()
        };
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent makes a root object, and LoadNow destroys roots together with their
        // children.
        gameObject.transform.SetParent(parent, false);
        // The position is set after parenting, so it is relative to the parent and defaults to
        // zero.
        gameObject.transform.localPosition = position;
        return gameObject;
    }
}
