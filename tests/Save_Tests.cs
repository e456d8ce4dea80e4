/*
 * Saves scores through Save_Score and reads them back with a fresh Save_Manager. The tests check
 * the rank that Save_Score returns, that the file on disk is not readable JSON, and how a full
 * three-row ranking handles ties and lower scores.
 */
using System.IO;
using Xunit;

public class Save_Tests : Game_Test
{
    [Fact]
    public void Ranking_is_saved_encrypted_and_read_back_by_a_new_manager()
    {
        Assert.Equal( 1 , Save_Score( 12 , "2026/12/13 10:00" ) );

        string file = File.ReadAllText( Path.Combine( this.save_folder , ".savedata.json" ) );
        // Neither a field name nor a brace may appear in the raw file, so writing plain JSON would
        // fail this test.
        Assert.DoesNotContain( "floorscores" , file );
        Assert.DoesNotContain( "{" , file );

        SaveData loaded = new Save_Manager().savedata;
        Assert.Equal( new[] { 12 , 0 , 0 } , loaded.floorscores );
        Assert.Equal( "2026/12/13 10:00" , loaded.dates[0] );
    }

    [Fact]
    public void Ties_place_above_the_last_row_falls_off_and_a_score_that_does_not_place_returns_0()
    {
        Save_Score( 10 );
        Save_Score( 7 );
        Save_Score( 3 );

        // The new 7 ties the existing 7 and goes in above it at rank 2, which pushes the 3 out of
        // the last row.
        Assert.Equal( 2 , Save_Score( 7 , "tie" ) );
        SaveData saved = new Save_Manager().savedata;
        Assert.Equal( new[] { 10 , 7 , 7 } , saved.floorscores );
        Assert.Equal( "tie" , saved.dates[1] );

        Assert.Equal( 0 , Save_Score( 6 ) );
        Assert.Equal( new[] { 10 , 7 , 7 } , new Save_Manager().savedata.floorscores );
    }
}
