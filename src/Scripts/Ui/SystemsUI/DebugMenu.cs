/*
 * Debug menu buttons that act on enemies, skill points or saved progress, or raise an exception.
 * Most of them close the menu through Hide afterwards.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    private void Hide()
    {
        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    public void OnKillAllEnemiesClicked()
    {
        var enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < enemies.Count; i++)
        {
            // Only living enemies are killed.
            if (enemies[i].IsAlive())
            {
                enemies[i].Kill();
            }
        }
        Hide();
    }

    public void OnDisableAllEnemiesClicked()
    {
        var enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].IsAlive())
            {
                // Enemies without an AIController are skipped. Only the AI component is disabled;
                // the enemy stays alive.
                AIController ai = enemies[i].GetComponent<AIController>();
                if (ai != null)
                {
                    ai.enabled = false;
                }
            }
        }
        Hide();
    }

    public void OnIncreaseSkillPointsClicked()
    {
        // Does not call Hide, so the menu stays open.
        Singleton<UpgradeManager>.Instance.IncreaseSkillPoints();
    }

    public void OnResetDataClicked()
    {
        Singleton<GameFlowManager>.Instance.ResetMetagameProgress();
        Hide();
    }


    public void OnThrowErrorClicked()
    {
        gameObject.SetActive(false);

        string nullString = null;
        // Reading Length on a null string throws NullReferenceException, so the log line is never
        // reached. The menu was already hidden, without a cursor refresh.
        int r = nullString.Length;
        Debug.Log(r);
    }
}
