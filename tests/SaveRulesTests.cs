using UnityEngine;
using Xunit;

/// <summary>
/// The save state's rules: level indices, high scores, unlocking and new-level marks.
/// </summary>
public class SaveRulesTests : GameTest
{
    [Fact]
    public void LevelNamesMapToScoreSlots()
    {
        Assert.Equal(5, GameSaveState.indexFromLevel("EndlessMaster"));
        Assert.Equal(-1, GameSaveState.indexFromLevel("Tutorial"));
    }

    [Fact]
    public void SetScoreKeepsTheBestAndUnlocksOnlyFromTheHighestLevel()
    {
        Save.LoadDefault();
        Assert.True(Save.SetScore("Easy", 1600, true));
        Assert.Equal(1, Save.CurrentLevel);
        // A lower score is not kept, and replaying a lower level unlocks nothing.
        Assert.False(Save.SetScore("Easy", 900, true));
        Assert.Equal(1, Save.CurrentLevel);
        Assert.Equal(1600, Save.HighscoreFromLevel("Easy"));
        Assert.True(Save.SetScore("Medium", 400, false));
        Assert.Equal(1, Save.CurrentLevel);
        Assert.False(Save.SetScore("Casual", 5000, true));
        Assert.Equal(0, Save.HighscoreFromLevel("Casual"));
        // A save with fewer entries than the level's index keeps its scores and grows to hold it.
        Save.Load("{\"Scores\":[1600,400]}");
        Assert.True(Save.SetScore("Master", 700, false));
        Assert.Equal(1600, Save.HighscoreFromLevel("Easy"));
        Assert.Equal(700, Save.HighscoreFromLevel("Master"));
    }

    [Fact]
    public void NewLevelsUntilSeenAndEasyUntilSparked()
    {
        Save.LoadDefault();
        Assert.False(Save.NewLevels());
        Save.SetScore("Easy", 1600, true);
        Assert.True(Save.NewLevels());
        Save.ClearNewLevels();
        Assert.False(Save.NewLevels());
        Save.TutorialPlayed = true;
        Assert.True(Save.NewLevels()); // Easy has not sparked since the tutorial
        Save.ClearNewLevels();
        Assert.False(Save.NewLevels());
        Save.UnlockAllLevels();
        Assert.False(Save.NewLevels()); // nothing past level 5 counts as new
    }
}
