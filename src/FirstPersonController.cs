/*
 * Drives a first-person player: WASD movement with Shift to sprint, mouse look, a bobbing camera
 * tilt, and footstep sounds while grounded. Each frame, Update runs cursor handling, then movement
 * (which also times footsteps), then mouse look, then camera sway, in that order. Mouse look turns
 * the body for yaw but only stores the pitch; HandleCameraSway is what applies that pitch to the
 * camera, combined with the bob. Start fills missing references from this object or its children
 * and locks the cursor.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FirstPersonController : MonoBehaviour
{
    [Header("References")]
    public CharacterController controller;
    public Camera playerCamera;

    [Header("Movement")]
    public float walkSpeed = 2.2f;
    public float sprintSpeed = 4.5f;
    public float gravity = -20f;

    [Header("Mouse Look")]
    public float mouseSensitivity = 0.08f;
    public float minLookAngle = -85f;
    public float maxLookAngle = 85f;

    [Header("Camera")]
    public float cameraHeight = 1.65f;
    public float cameraFOV = 75f;

    [Header("Camera Sway")]
    public bool enableSway = true;
    public float bobSpeed = 8f;
    public float sprintBobSpeed = 11f;
    public float bobAmount = 1.3f;
    public float sideSwayAmount = 1f;

    [Header("Footsteps")]
    public AudioSource footstepSource;
    public AudioClip[] walkFootstepClips;
    public AudioClip[] runFootstepClips;
    public float walkStepInterval = 0.5f;
    public float runStepInterval = 0.32f;
    [Range(0f, 1f)] public float footstepVolume = 0.8f;
    public float walkFootstepPitch = 1f;
    public float runFootstepPitch = 1.25f;
    public bool footstepsEnabled = true;

    /// <summary>
    /// Vertical speed carried between frames; held at a small negative value while grounded.
    /// </summary>
    private float verticalVelocity;
    /// <summary>
    /// Camera pitch in degrees, clamped to the look limits and applied to the camera only in
    /// HandleCameraSway.
    /// </summary>
    private float cameraPitch;
    /// <summary>
    /// Phase of the two bob sine waves.
    /// </summary>
    private float bobTimer;

    /// <summary>
    /// Seconds until the next step sound. At zero, the next moving frame plays one at once.
    /// </summary>
    private float footstepTimer;
    /// <summary>
    /// Index of the clip played last, used to avoid the same clip twice in a row; -1 before any
    /// step.
    /// </summary>
    private int lastFootstepIndex = -1;

    void Start()
    {
        if (controller == null)
        {
            controller = GetComponent<CharacterController>();
        }

        if (playerCamera == null)
        {
            playerCamera = GetComponentInChildren<Camera>();
        }

        if (footstepSource == null)
        {
            footstepSource = GetComponent<AudioSource>();
        }

        // GetComponentInChildren also checks this object itself before its children.
        if (footstepSource == null)
        {
            footstepSource = GetComponentInChildren<AudioSource>();
        }

        if (footstepSource == null)
        {
            Debug.LogError("FirstPersonController: не найден AudioSource для шагов на объекте " + gameObject.name);
        }

        if ((walkFootstepClips == null || walkFootstepClips.Length == 0) &&
            (runFootstepClips == null || runFootstepClips.Length == 0))
        {
            Debug.LogError("FirstPersonController: не назначены звуки шагов на объекте " + gameObject.name);
        }

        if (playerCamera != null)
        {
            playerCamera.fieldOfView = cameraFOV;
        }

        if (footstepSource != null)
        {
            footstepSource.playOnAwake = false;
            footstepSource.loop = false;
            // A spatial blend of 0 plays steps as 2D sound, so their volume does not change with
            // listener position.
            footstepSource.spatialBlend = 0f;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        HandleCursor();
        HandleMovement();
        HandleMouseLook();
        HandleCameraSway();
    }

    void HandleCursor()
    {
        if (Keyboard.current == null || Mouse.current == null)
            return;

        // Escape frees the cursor and a left click locks it again. Mouse look is paused while the
        // cursor is free.
        if (Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        if (Mouse.current.leftButton.wasPressedThisFrame &&
            Cursor.lockState == CursorLockMode.None)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    void HandleMovement()
    {
        if (Keyboard.current == null || controller == null)
            return;

        Vector2 input = Vector2.zero;

        if (Keyboard.current.wKey.isPressed) input.y += 1;
        if (Keyboard.current.sKey.isPressed) input.y -= 1;
        if (Keyboard.current.aKey.isPressed) input.x -= 1;
        if (Keyboard.current.dKey.isPressed) input.x += 1;

        // Clamping keeps diagonal input at length 1. For example, W plus D gives about 0.707 on
        // each axis instead of a length of 1.414.
        input = Vector2.ClampMagnitude(input, 1f);

        Vector3 move =
            transform.right * input.x +
            transform.forward * input.y;

        bool sprinting = Keyboard.current.leftShiftKey.isPressed ||
                         Keyboard.current.rightShiftKey.isPressed;

        float currentSpeed = sprinting ? sprintSpeed : walkSpeed;

        // isGrounded below reports contact from the most recent Move call, which is this
        // horizontal one.
        controller.Move(move * currentSpeed * Time.deltaTime);

        if (controller.isGrounded)
        {
            // A small constant downward speed keeps the controller pressed to the ground, so
            // isGrounded stays true and gravity does not build up while standing.
            verticalVelocity = -2f;
        }
        else
        {
            // With gravity at -20, half a second of falling reaches -10 units per second.
            verticalVelocity += gravity * Time.deltaTime;
        }

        controller.Move(Vector3.up * verticalVelocity * Time.deltaTime);

        HandleFootsteps(input, sprinting);
    }

    void HandleFootsteps(Vector2 input, bool sprinting)
    {
        if (!footstepsEnabled || footstepSource == null)
        {
            footstepTimer = 0f;
            return;
        }

        // Based on held keys rather than actual displacement.
        bool isMoving = input.sqrMagnitude > 0.01f;

        if (!isMoving || controller == null || !controller.isGrounded)
        {
            // Resetting to zero makes the first step sound play as soon as movement starts again.
            footstepTimer = 0f;
            return;
        }

        footstepTimer -= Time.deltaTime;

        if (footstepTimer > 0f)
        {
            return;
        }

        AudioClip clip = GetFootstepClip(sprinting);

        if (clip != null)
        {
            footstepSource.pitch = sprinting ? runFootstepPitch : walkFootstepPitch;
            footstepSource.PlayOneShot(clip, footstepVolume);
        }

        // With the defaults, a step sounds every 0.32 s when sprinting and every 0.5 s when
        // walking, about 3 versus 2 steps per second.
        footstepTimer = sprinting ? runStepInterval : walkStepInterval;
    }

    AudioClip GetFootstepClip(bool sprinting)
    {
        AudioClip[] clips = sprinting ? runFootstepClips : walkFootstepClips;

        // If the wanted set is empty, the other set is used, so a single assigned set serves both
        // walking and running.
        if (clips == null || clips.Length == 0)
        {
            if (!sprinting && runFootstepClips != null && runFootstepClips.Length > 0)
            {
                clips = runFootstepClips;
            }
            else if (sprinting && walkFootstepClips != null && walkFootstepClips.Length > 0)
            {
                clips = walkFootstepClips;
            }
        }

        if (clips == null || clips.Length == 0)
        {
            return null;
        }

        int index = Random.Range(0, clips.Length);

        // A repeated index moves to the next one, wrapping at the end. For example, with 3 clips a
        // repeated 2 becomes 0.
        if (clips.Length > 1 && index == lastFootstepIndex)
        {
            index = (index + 1) % clips.Length;
        }

        lastFootstepIndex = index;
        return clips[index];
    }

    void HandleMouseLook()
    {
        if (Mouse.current == null)
            return;

        if (Cursor.lockState != CursorLockMode.Locked)
            return;

        Vector2 delta = Mouse.current.delta.ReadValue();

        // The per-frame mouse delta times sensitivity gives degrees. For example, a 100-unit move
        // at 0.08 turns 8 degrees.
        float mouseX = delta.x * mouseSensitivity;
        float mouseY = delta.y * mouseSensitivity;

        transform.Rotate(Vector3.up * mouseX);

        // Subtracted so that moving the mouse up pitches the camera up, which is a negative
        // rotation about X.
        cameraPitch -= mouseY;
        cameraPitch = Mathf.Clamp(cameraPitch, minLookAngle, maxLookAngle);
    }

    void HandleCameraSway()
    {
        if (playerCamera == null)
            return;

        // Height is reset every frame; the sway only rotates the camera and never moves it.
        playerCamera.transform.localPosition = new Vector3(0f, cameraHeight, 0f);

        float strafeInput = 0f;
        float moveInput = 0f;

        if (Keyboard.current != null)
        {
            if (Keyboard.current.aKey.isPressed) strafeInput -= 1f;
            if (Keyboard.current.dKey.isPressed) strafeInput += 1f;
            if (Keyboard.current.wKey.isPressed) moveInput += 1f;
            if (Keyboard.current.sKey.isPressed) moveInput -= 1f;
        }

        bool isMoving = Mathf.Abs(strafeInput) > 0.01f || Mathf.Abs(moveInput) > 0.01f;

        bool sprinting = false;
        if (Keyboard.current != null)
        {
            sprinting = Keyboard.current.leftShiftKey.isPressed ||
                        Keyboard.current.rightShiftKey.isPressed;
        }

        if (enableSway && isMoving && controller != null && controller.isGrounded)
        {
            float currentBobSpeed = sprinting ? sprintBobSpeed : bobSpeed;

            bobTimer += Time.deltaTime * currentBobSpeed;

            // Bob and sway are angles in degrees. Pitch oscillates at twice the rate of the roll,
            // so the camera nods twice for each full side-to-side cycle.
            float verticalBob = Mathf.Sin(bobTimer * 2f) * bobAmount;
            float sideSway = Mathf.Sin(bobTimer) * sideSwayAmount;

            playerCamera.transform.localRotation =
                Quaternion.Euler(cameraPitch + verticalBob, 0f, sideSway);
        }
        else
        {
            // When the player is idle or airborne, the phase and the rotation ease back instead of
            // snapping. Because the pitch is applied only through this Lerp here, pitch changes
            // made while standing still reach the camera smoothed over several frames.
            bobTimer = Mathf.Lerp(bobTimer, 0f, Time.deltaTime * 5f);

            playerCamera.transform.localRotation =
                Quaternion.Lerp(
                    playerCamera.transform.localRotation,
                    Quaternion.Euler(cameraPitch, 0f, 0f),
                    Time.deltaTime * 8f
                );
        }
    }
}
