/*
 * Keeps the current day and the three daily choices on one object that survives scene loads, and
 * turns the sum of the choices into an ending number. Awake destroys any later instance, so the
 * first one keeps its state.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [Header("Progress")]
    public int currentDay = 1;

    [Header("Choices for days 1, 2 and 3")]
    public int[] dailyChoices = new int[3];

    void Awake()
    {
        // Если Instance уже есть — дубликат не создаём.
        // Если это новый объект при возврате в сцену — уничтожаем только его.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SaveChoice(int choice)
    {
        if (currentDay < 1 || currentDay > 3)
        {
            return;
        }

        // Day 1 writes index 0. Calling again on the same day overwrites that day's choice.
        dailyChoices[currentDay - 1] = choice;

        Debug.Log("День " + currentDay + ", выбор: " + choice + ", код: " + GetChoiceCode());
    }

    public string GetChoiceCode()
    {
        return dailyChoices[0].ToString() +
               dailyChoices[1].ToString() +
               dailyChoices[2].ToString();
    }

    public int GetEndingNumber()
    {
        // A sum of 4 or less gives ending 1, 5 to 6 gives ending 2, and above 6 gives ending 3.
        // For example, choices 2, 1 and 3 sum to 6, giving ending 2.
        int score = dailyChoices[0] + dailyChoices[1] + dailyChoices[2];

        if (score <= 4)
        {
            return 1;
        }

        if (score <= 6)
        {
            return 2;
        }

        return 3;
    }

    public void GoToNextDay()
    {
        // Day 3 is the cap; further calls leave the day unchanged.
        if (currentDay < 3)
        {
            currentDay++;
            Debug.Log("Переход к дню: " + currentDay);
        }
    }

    public void ResetProgress()
    {
        currentDay = 1;

        for (int i = 0; i < dailyChoices.Length; i++)
        {
            dailyChoices[i] = 0;
        }

        // Also clears the saved ending unlocks.
        EndingsMenuController.ResetAllEndings();
    }
}
