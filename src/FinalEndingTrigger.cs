/*
 * Loads the ending scene the first time the player comes within triggerDistance of this object,
 * measuring only horizontal distance. If no player is assigned, Start looks one up by the Player
 * tag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FinalEndingTrigger : MonoBehaviour
{
    public Transform player;
    public string endingSceneName = "Ending";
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
        if (alreadyTriggered || player == null)
        {
            return;
        }

        Vector3 playerPosition = player.position;
        Vector3 triggerPosition = transform.position;

        // Heights are zeroed, so with the default distance of 2, a player 1 unit away horizontally
        // and 5 units above still triggers.
        playerPosition.y = 0f;
        triggerPosition.y = 0f;

        float distance = Vector3.Distance(playerPosition, triggerPosition);

        if (distance <= triggerDistance)
        {
            // Set before loading so later frames do not request the scene again.
            alreadyTriggered = true;
            SceneManager.LoadScene(endingSceneName);
        }
    }
}
