using Xunit;

public class SheetTests
{
    [Fact]
    public void LevelSheetReadsStarColumnsAndSkipsDebugRows()
    {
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
        Assert.Equal("100", level.star[0, 0]);
        Assert.Equal("450", level.star[2, 1]);
        Assert.Equal("600", level.star[2, 2]);
    }
}
