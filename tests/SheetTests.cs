/*
 * Checks the sheet parsers on JSON holding a values array of rows, the first row naming the
 * columns with a # prefix. ChanceSheet and OrderTargetsSheet read the column of the level they are
 * given, here #1_1.
 */
using System.Collections.Generic;
using Xunit;

public class SheetTests
{
    [Fact]
    public void LevelSheetReadsStarColumnsAndSkipsDebugRows()
    {
        // 1_2 has a value under #debug and is dropped; 1_1's empty type is read as TM, and its
        // actors are split by two spaces.
        string json = @"{""values"":[
            [""#level"",""#type"",""#locations"",""#chapter"",""#enviroBefore"",""#enviroAfter"",""#storyDocument"",""#gameplayDocument"",""#actors"",""#themes"",""#debug"",
             ""#S1E"",""#S2E"",""#S3E"",""#S1M"",""#S2M"",""#S3M"",""#S1H"",""#S2H"",""#S3H""],
            [""1_1"","""",""01_village"",""chapter_1"",""a"",""b"",""1_1_story"",""1_1_gameplay"",""chef  woman"","""","""",
             ""100"",""200"",""300"",""150"",""300"",""450"",""200"",""400"",""600""],
            [""1_2"",""TM"",""01_village"",""chapter_1"",""a"",""b"",""s"",""g"","""","""",""x"",
             ""1"",""2"",""3"",""4"",""5"",""6"",""7"",""8"",""9""]
        ]}";

        LevelSheet sheet = new LevelSheet(json, "Levels");

        Assert.Single(sheet.rows);
        LevelSheet.LevelSheetData level = sheet.rows["1_1"];
        Assert.Equal("TM", level.type);
        Assert.Equal(1, level.levelOrder);
        Assert.Equal(new[] { "chef", "woman" }, level.actors);
        // star[i, d]: i is the star, S1 to S3, and d the difficulty, E, M, H; so star[2, 1] is
        // S3M, 450.
        Assert.Equal("100", level.star[0, 0]);
        Assert.Equal("450", level.star[2, 1]);
        Assert.Equal("600", level.star[2, 2]);
    }

    [Fact]
    public void LevelSheetWithoutTypeColumnReadsItsLevelsAsTM()
    {
        LevelSheet sheet = new LevelSheet(@"{""values"":[
            [""#level"",""#locations"",""#chapter"",""#enviroBefore"",""#enviroAfter"",""#storyDocument"",""#gameplayDocument"",""#actors"",""#themes"",
             ""#S1E"",""#S2E"",""#S3E"",""#S1M"",""#S2M"",""#S3M"",""#S1H"",""#S2H"",""#S3H""],
            [""1_1"",""01_village"",""chapter_1"",""a"",""b"",""s"",""g"","""","""",""1"",""2"",""3"",""4"",""5"",""6"",""7"",""8"",""9""]
        ]}", "Levels");

        Assert.Equal("TM", sheet.rows["1_1"].type);
    }

    [Fact]
    public void SheetMapsIdsToValuesLaterRowsWinAndShortRowsGetNoValue()
    {
        // The second a row overwrites the first; b has no value cell and maps to an empty string.
        Sheet sheet = new Sheet(@"{""values"":[[""#id"",""#value""],[""a"",""first""],[""a"",""second""],[""b""]]}", "en");

        Assert.Equal(new Dictionary<string, string> { { "a", "second" }, { "b", "" } }, sheet.rows);
    }

    [Fact]
    public void ChanceSheetGroupsTheLevelsObjectsAndMarksUnusedAndNewOnes()
    {
        // In the #1_1 column a cell gives a weight and a group, 2*drinks or 50%sweets; an empty
        // cell, as for Cake, marks the object unused in this level. Pie, with an empty #name, is
        // listed as new.
        string json = @"{""values"":[
            [""#object"",""#arg"",""#name"",""#1_1""],
            [""Tea"","""",""Tea"",""2*drinks""],
            [""Cake"","""",""Cake"",""""],
            [""Pie"","""","""",""50%sweets""]
        ]}";

        ChanceSheet sheet = new ChanceSheet(json, "1_1", "Orders");

        Assert.Equal("Tea", sheet.GetRandom("drinks"));
        Assert.Equal("Pie", sheet.GetRandom("sweets"));
        // A name that is no group comes back unchanged.
        Assert.Equal("Coffee", sheet.GetRandom("Coffee"));
        Assert.Equal(new[] { "Cake" }, sheet.Disabled);
        Assert.Equal(new[] { "Pie" }, sheet.NewItems);
    }

    [Fact]
    public void OrderTargetsSheetSkipsABlankRow()
    {
        // The empty row is skipped; Table1's empty cell disables it.
        OrderTargetsSheet sheet = new OrderTargetsSheet(@"{""values"":[[""#object"",""#1_1""],[],[""Table1"",""""]]}", "1_1");

        Assert.Equal(new[] { "Table1" }, sheet.Disabled);
    }

    [Fact]
    public void ChanceSheetSkipsAWeightWithoutAGroupName()
    {
        // Tea still lands in drinks; the weight part, 50%, with no group name before the space, is
        // skipped.
        ChanceSheet sheet = new ChanceSheet(@"{""values"":[[""#object"",""#1_1""],[""Tea"",""50% drinks""]]}", "1_1", "Orders");

        Assert.Equal("Tea", sheet.GetRandom("drinks"));
    }
}
