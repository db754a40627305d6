// Stand-in for the Unity engine's built-in components (Camera, colliders, CharacterController,
// AudioSource, CanvasGroup) and assets (AudioClip, Sprite): a plain replacement, not the engine.
// Physics is a flat floor at y = 0 and trigger boxes; the speaker is a printed line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A camera; the renderer's stand-in prints its position and rotation.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineHost.objects.Find(o => o.activeInHierarchy && o.CompareTag("MainCamera"))?.GetComponent<Camera>();

        internal override string Describe()
        {
            return "камера " + transform.position + ", поворот " + transform.rotation.eulerAngles;
        }
    }

    /// <summary>
    /// Base of the colliders.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// A box around its transform; as a trigger it reports the controllers standing in it.
    /// </summary>
    public class BoxCollider : Collider
    {
        internal readonly HashSet<CharacterController> contacts = new HashSet<CharacterController>();

        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal bool Contains(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position) - center;
            return MathF.Abs(local.x) <= size.x / 2f && MathF.Abs(local.y) <= size.y / 2f && MathF.Abs(local.z) <= size.z / 2f;
        }
    }

    /// <summary>
    /// Moves its transform over a flat floor at y = 0.
    /// </summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// Whether the last move ended on the floor.
        /// </summary>
        public bool isGrounded { get; private set; }

        /// <summary>
        /// A move that would end below the floor stops on it.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 target = transform.position + motion;
            isGrounded = target.y <= 0f;
            target.y = MathF.Max(target.y, 0f);
            transform.position = target;
        }

        internal override string Describe()
        {
            return "игрок " + transform.position + ", поворот " + transform.rotation.eulerAngles;
        }
    }

    /// <summary>
    /// The speaker's stand-in: each sound played is one printed line.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public bool loop;
        public float spatialBlend;
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Console.WriteLine($"Звук «{clip?.name}»: громкость {volumeScale:0.00}, высота {pitch:0.00}");
        }
    }

    /// <summary>
    /// A placeholder sound with a name.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// A placeholder picture with a name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// The master volume.
    /// </summary>
    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>
    /// Alpha and input blocking for a whole UI group.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        internal override string Describe()
        {
            return $"CanvasGroup α {alpha:0.00}";
        }
    }
}
