/*
 * Keeps five UI text labels in step with the current human's facts. Start registers refreshDisplay
 * for three global events, and each of those events re-reads the level and human-facts singletons
 * and rewrites the labels. OnDestroy removes the same three listeners, so a destroyed panel is not
 * refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HumanFactsUI : MonoBehaviour
{
    public Text NextHumanLabel;

    public Text NameLabel;

    public Text OccupationLabel;

    public Text AgeLabel;

    public Text FavColorLabel;

    public void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshDisplay);
        Singleton<GlobalEventManager>.Instance.AddEventListener("HumanFactsGenerated", refreshDisplay);
        Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", refreshDisplay);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshDisplay);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("HumanFactsGenerated", refreshDisplay);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", refreshDisplay);
    }

    private void refreshDisplay()
    {
        // The header reads "Current Human:" once at least one level has been won, and "Next
        // Human:" before that.
        NextHumanLabel.text = Singleton<LevelManager>.Instance.HasPassedFirstLevel() ? "Current Human:" : "Next Human:";
        HumanFactSet currentHumanFacts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();
        // With no facts yet, only the header is updated and the other four labels keep whatever
        // text they already had.
        if (currentHumanFacts == null)
        {
            return;
        }
        NameLabel.text = currentHumanFacts.GetFullName();
        OccupationLabel.text = currentHumanFacts.Occupation;
        AgeLabel.text = currentHumanFacts.Age.ToString();
        // The stored index is resolved to a name and colour pair, and both are applied, so the
        // label is drawn in the colour it names.
        HumanFavouriteColor favColor = Singleton<HumanFactsManager>.Instance.GetFavColor(currentHumanFacts.FavouriteColorIndex);
        FavColorLabel.text = favColor.ColorName;
        FavColorLabel.color = favColor.ColorValue;
    }
}
