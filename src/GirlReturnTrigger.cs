/*
 * Sends the player back to the corridor scene the first time they come within triggerDistance of
 * this silhouette, measuring only horizontal distance. If no player is assigned, Start looks one
 * up by the Player tag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GirlReturnTrigger : MonoBehaviour
{
    [Header("Player")]
    public Transform player;

    [Header("Scene")]
    public string corridorSceneName = "Corridor";

    [Header("Distance")]
    [Tooltip("На каком расстоянии от силуэта игрока переносит обратно")]
    public float triggerDistance = 2f;

    private bool alreadyTriggered = false;

    void Start()
    {
        if (player == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            if (playerObject != null)
            {
                player = playerObject.transform;
            }
        }
    }

    void Update()
    {
        // Stops Update from requesting the load again on frames that run before the new scene
        // replaces this one.
        if (alreadyTriggered || player == null)
        {
            return;
        }

        Vector3 playerPosition = player.position;
        Vector3 silhouettePosition = transform.position;

        // Heights are dropped so only horizontal distance counts. A player standing on a ledge
        // above the silhouette still triggers it.
        playerPosition.y = 0f;
        silhouettePosition.y = 0f;

        float distance = Vector3.Distance(playerPosition, silhouettePosition);

        if (distance <= triggerDistance)
        {
            alreadyTriggered = true;
            SceneManager.LoadScene(corridorSceneName);
        }
    }
}
