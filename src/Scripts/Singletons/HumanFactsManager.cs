/*
 * Builds the random identity given to the player character: a first name that matches the gender,
 * a last name, an occupation, an age and a favourite colour. Initialize reads a tab-separated
 * spreadsheet from Resources into word lists, and GetRandomFactSet draws one entry from each list.
 * The chosen set is stored through GameDataManager, so it is saved per game mode, and the getters
 * read it back from there. This means Initialize must run before GameDataManager creates fresh
 * data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved as part of each mode's game data and copied into high-score records. FavouriteColorIndex
/// indexes HumanFactsManager.FavouriteColors.
/// </summary>
public class HumanFactSet
{
    public string FirstName;
    public string LastName;
    public string Occupation;
    public bool GenderIsFemale;
    public int Age;
    public int FavouriteColorIndex;

    public string GetFullName()
    {
        return FirstName + " " + LastName;
    }

    /// <summary>
    /// A field-by-field copy; all the fields are strings or value types, so nothing is shared apart
    /// from string references.
    /// </summary>
    public HumanFactSet Copy()
    {
        var copy = new HumanFactSet();
        copy.FirstName = FirstName;
        copy.LastName = LastName;
        copy.Occupation = Occupation;
        copy.GenderIsFemale = GenderIsFemale;
        copy.Age = Age;
        copy.FavouriteColorIndex = FavouriteColorIndex;
        return copy;
    }
}

/// <summary>
/// Each list is filled from one spreadsheet column. Blank cells are skipped, so the lists can have
/// different lengths.
/// </summary>
public class HumanFactsCollection
{
    public List<string> FirstNamesM;
    public List<string> FirstNamesF;
    public List<string> LastNames;
    public List<string> Occupations;

    public HumanFactsCollection()
    {
    }
}

public class HumanFactsManager : Singleton<HumanFactsManager>
{
    /// <summary>
    /// Passed to Resources.Load, so it names an asset under a Resources folder.
    /// </summary>
    public string SpreadsheetPathUnderAssets;
    public MinMaxRange AgeRange;
    public HumanFavouriteColor[] FavouriteColors;

    /// <summary>
    /// Null until Initialize runs; GetRandomFactSet reads it.
    /// </summary>
    private HumanFactsCollection _humanFactsCollection;

    public void Initialize()
    {
        _humanFactsCollection = ParseSpreadSheet();
    }

    public HumanFactSet GetCurrentHumanFacts()
    {
        return GameDataManager.Instance.GetHumanFacts();
    }

    public void GenerateNewHumanFacts()
    {
        GameDataManager.Instance.SetHumanFacts(GetRandomFactSet());
    }

    /// <summary>
    /// Needs human facts in the current mode's save slot, so a game mode must be set.
    /// </summary>
    public Color GetCurrentColorValue()
    {
        return GetFavColor(GetCurrentHumanFacts().FavouriteColorIndex).ColorValue;
    }

    /// <summary>
    /// An out-of-range index logs an error and falls back to the first colour, so the array must
    /// not be empty.
    /// </summary>
    public HumanFavouriteColor GetFavColor(int favouriteColorIndex)
    {
        if (favouriteColorIndex >= 0 && favouriteColorIndex < FavouriteColors.Length) {
            return FavouriteColors[favouriteColorIndex];
        }
        Debug.LogError("Unsupported color: " + favouriteColorIndex);
        return FavouriteColors[0];
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound. Range(0, 2) gives 0 or 1 with
    /// equal chance, and Range(0, Count) gives a valid index. An empty list would make the indexing
    /// fail.
    /// </summary>
    public HumanFactSet GetRandomFactSet()
    {
        var humanFacts = new HumanFactSet();
        humanFacts.GenderIsFemale = Random.Range(0, 2) == 0;
        var firstNames = humanFacts.GenderIsFemale ? _humanFactsCollection.FirstNamesF : _humanFactsCollection.FirstNamesM;
        humanFacts.FirstName = firstNames[Random.Range(0, firstNames.Count)];
        humanFacts.LastName = _humanFactsCollection.LastNames[Random.Range(0, _humanFactsCollection.LastNames.Count)];
        // The cast to int drops any fraction.
        humanFacts.Age = (int)AgeRange.GetRandomValue();
        humanFacts.FavouriteColorIndex = Random.Range(0, FavouriteColors.Length);
        humanFacts.Occupation = _humanFactsCollection.Occupations[Random.Range(0, _humanFactsCollection.Occupations.Count)];

        return humanFacts;
    }

    public HumanFactsCollection ParseSpreadSheet()
    {
        var result = new HumanFactsCollection();
        result.FirstNamesM = new List<string>();
        result.FirstNamesF = new List<string>();
        result.LastNames = new List<string>();
        result.Occupations = new List<string>();

        // The first row holds headers and is skipped. Every later non-blank row needs at least
        // four tab-separated columns, in the order male first name, female first name, last name,
        // occupation.
        string data = (Resources.Load(SpreadsheetPathUnderAssets) as TextAsset).text;
        // Splitting on each newline character can leave empty entries, for example between "\r"
        // and "\n", and those are skipped as blank lines.
        string[] allLines = data.Split(System.Environment.NewLine.ToCharArray());

        // Ignore the first line which contains headers
        for (int i = 1; i < allLines.Length; i++)
        {
            if (allLines[i].Trim().Length == 0) {
                continue;
            }
            string[] individualEntries = allLines[i].Split("\t".ToCharArray());

            // First names
            var firstNameM = individualEntries[0].Trim();
            if (!string.IsNullOrEmpty(firstNameM))
            {
                // Each value is normalised to an upper-case first letter followed by lower case,
                // so "nURSE" becomes "Nurse".
                firstNameM = firstNameM.Substring(0, 1).ToUpper() + firstNameM.Substring(1).ToLower();
                result.FirstNamesM.Add(firstNameM);
            }

            var firstNameF = individualEntries[1].Trim();
            if (!string.IsNullOrEmpty(firstNameF))
            {
                firstNameF = firstNameF.Substring(0, 1).ToUpper() + firstNameF.Substring(1).ToLower();
                result.FirstNamesF.Add(firstNameF);
            }

            // Last names
            var lastName = individualEntries[2].Trim();
            if (!string.IsNullOrEmpty(lastName))
            {
                lastName = lastName.Substring(0, 1).ToUpper() + lastName.Substring(1).ToLower();
                result.LastNames.Add(lastName);
            }

            var occupation = individualEntries[3].Trim();
            if (!string.IsNullOrEmpty(occupation))
            {
                occupation = occupation.Substring(0, 1).ToUpper() + occupation.Substring(1).ToLower();
                result.Occupations.Add(occupation);
            }
        }

        return result;
    }
}
