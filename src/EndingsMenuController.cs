/*
 * Shows which of the three endings are unlocked, using PlayerPrefs integer flags named
 * Ending1Unlocked to Ending3Unlocked. Each time the object is enabled, it fills any unassigned
 * Text fields by looking up child objects by name. It then writes each ending's name or the locked
 * text, with the matching colour. The static methods read, set and clear the same flags and need
 * no instance, so EndingController and GameManager call them directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingsMenuController : MonoBehaviour
{
    [Header("Ending names shown in the menu")]
    public string ending1Name = "Концовка 1";
    public string ending2Name = "Концовка 2";
    public string ending3Name = "Концовка 3";

    [Header("Text shown for locked endings")]
    public string lockedText = "Не открыто";

    [Header("Legacy Text lines (можно оставить пустыми)")]
    public Text ending1Text;
    public Text ending2Text;
    public Text ending3Text;

    [Header("Names of child Text objects for auto search")]
    public string ending1ObjectName = "Ending1Text";
    public string ending2ObjectName = "Ending2Text";
    public string ending3ObjectName = "Ending3Text";

    [Header("Colors")]
    public Color lockedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
    public Color unlockedColor = Color.white;

    void OnEnable()
    {
        // Пытаемся найти тексты автоматически, если ссылки не заполнены в Inspector.
        AutoAssignMissingTexts();
        // Runs on every enable, so reopening the menu reflects endings unlocked since it was last
        // shown.
        Refresh();
    }

    void AutoAssignMissingTexts()
    {
        if (ending1Text == null)
            ending1Text = FindChildText(ending1ObjectName);

        if (ending2Text == null)
            ending2Text = FindChildText(ending2ObjectName);

        if (ending3Text == null)
            ending3Text = FindChildText(ending3ObjectName);
    }

    Text FindChildText(string childName)
    {
        if (string.IsNullOrEmpty(childName))
            return null;

        // A plain name given to Transform.Find searches only direct children, not deeper
        // descendants.
        Transform child = transform.Find(childName);
        if (child == null)
            return null;

        return child.GetComponent<Text>();
    }

    public void Refresh()
    {
        ApplyLine(ref ending1Text, 1, ending1Name);
        ApplyLine(ref ending2Text, 2, ending2Name);
        ApplyLine(ref ending3Text, 3, ending3Name);
    }

    /// <summary>
    /// A missing Text logs an error naming the child object it expected. Only this line is skipped,
    /// and the other two are still updated.
    /// </summary>
    void ApplyLine(ref Text line, int number, string endingName)
    {
        if (line == null)
        {
            Debug.LogError("EndingsMenuController: Text для концовки " + number +
                           " не найден. Проверь имя объекта: " + GetExpectedName(number));
            return;
        }

        bool unlocked = IsEndingUnlocked(number);

        line.text = unlocked ? endingName : lockedText;
        line.color = unlocked ? unlockedColor : lockedColor;

        Debug.Log("Концовка " + number + ": " + (unlocked ? "открыта — " + endingName : "закрыта"));
    }

    string GetExpectedName(int number)
    {
        if (number == 1) return ending1ObjectName;
        if (number == 2) return ending2ObjectName;
        return ending3ObjectName;
    }

    public static void UnlockEnding(int number)
    {
        // Numbers outside 1 to 3 are ignored, matching the three fixed menu lines.
        if (number < 1 || number > 3)
            return;

        // For example, ending 2 stores 1 under Ending2Unlocked. Save writes the preferences out
        // right away instead of waiting for the application to quit.
        PlayerPrefs.SetInt("Ending" + number + "Unlocked", 1);
        PlayerPrefs.Save();

        Debug.Log("Концовка " + number + " открыта и сохранена");
    }

    public static bool IsEndingUnlocked(int number)
    {
        if (number < 1 || number > 3)
            return false;

        // A key that was never set reads as 0, so every ending starts locked.
        return PlayerPrefs.GetInt("Ending" + number + "Unlocked", 0) == 1;
    }

    public static void ResetAllEndings()
    {
        PlayerPrefs.DeleteKey("Ending1Unlocked");
        PlayerPrefs.DeleteKey("Ending2Unlocked");
        PlayerPrefs.DeleteKey("Ending3Unlocked");
        PlayerPrefs.Save();
    }
}
