/*
 * Drives the Title scene with simulated key presses and checks the menu through the printed log,
 * the selected object and the overlay material. Start fades out with input off and fades GamePlay
 * in. Rules and Ranking close without passing the closing key on. Reset restores defaults, Exit
 * quits, and the Transition singleton's fades ramp its alpha.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class Title_Tests : Game_Test
{
    [Fact]
    public void Start_moves_the_focus_then_fades_out_with_input_off_loads_GamePlay_and_fades_in()
    {
        SceneManager.LoadScene( "Title" );
        Assert.Equal( 1024 , Screen.width );
        Assert.Equal( 768 , Screen.height );
        Assert.Equal( "Start" , Selected.name );

        Press( KeyCode.DownArrow );
        Assert.Equal( "Rules" , Selected.name );
        Assert.True( Printed( "sound Title_Menu: focus_move" ) );
        Press( KeyCode.UpArrow );
        Assert.Equal( "Start" , Selected.name );

        EventSystem title_events = EventSystem.current;
        Image overlay = Transition.singleton.GetComponent<Image>();
        Press( KeyCode.Return );
        Assert.True( Printed( "sound Button_Director: click_scene_button" ) );
        // Half way through the fade-out the title's input is already off and the alpha sits near
        // 0.5.
        Run( 0.5f );
        Assert.False( title_events.enabled );
        Assert.Equal( "Fade_Out" , overlay.material.name );
        Assert.InRange( overlay.material.GetFloat( "_Alpha" ) , 0.4f , 0.6f );

        Run_Until( () => Printed( "scene GamePlay" ) );
        EventSystem play_events = UnityEngine.Object.FindObjectOfType<EventSystem>();
        // GamePlay brings its own EventSystem, so the one found after the load must be a different
        // object from the title's.
        Assert.NotSame( title_events , play_events );
        Run( 0.5f );
        Assert.False( play_events.enabled );
        // Input stays off into the fade-in and must come back on before Run_Until gives up.
        Run_Until( () => play_events.enabled , 0.6f );
        Assert.Equal( "Fade_In" , overlay.material.name );
        Assert.Equal( 1 , overlay.material.GetFloat( "_Alpha" ) );
    }

    [Fact]
    public void Rules_open_with_the_simple_sound_and_the_key_that_closes_them_presses_nothing_behind()
    {
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        GameObject rules = GameObject.Find( "Rule_Image" );
        Assert.True( rules );
        Assert.True( Printed( "sound Button_Director: click_simple_button" ) );
        Assert.Null( Selected );

        // Setting the mark first limits the later Printed check to output after it, so the Return
        // that closes the rules must not reopen them.
        int mark = Engine.Printed.Count;
        Press( KeyCode.Return );
        Assert.False( rules.activeSelf );
        Assert.Equal( "Rules" , Selected.name );
        Assert.False( Printed( "shown Rule_Image" , mark ) );
    }

    [Fact]
    public void Ranking_shows_the_saved_rows_and_Escape_or_Close_hides_it()
    {
        Save_Score( 15 , "2026/12/01 12:00" );
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.DownArrow );
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        GameObject panel = GameObject.Find( "Ranking_Panel" );
        Assert.Equal( " 1位 15階 <size=35>(2026/12/01 12:00)</size>" , Find<Text>( "Ranking_1" ).text );
        Assert.Equal( " 3位 0階 <size=35>(0000/00/00 00:00)</size>" , Find<Text>( "Ranking_3" ).text );
        Assert.Equal( "Close" , Selected.name );

        Press( KeyCode.Escape );
        Assert.False( panel.activeSelf );
        Assert.Equal( "Ranking" , Selected.name );

        // The first Return reopens the panel with focus on Close, and the second presses Close,
        // which hides the panel and returns focus to Ranking.
        Press( KeyCode.Return );
        Press( KeyCode.Return );
        Assert.False( panel.activeSelf );
        Assert.Equal( "Ranking" , Selected.name );
    }

    [Fact]
    public void Reset_sets_the_ranking_back_to_defaults_and_with_no_file_changes_nothing()
    {
        Save_Score( 15 );
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.DownArrow );
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        Press( KeyCode.UpArrow );
        Press( KeyCode.Return );
        Assert.True( Printed( "sound Button_Director: click_delete_button" ) );
        Assert.Equal( " 1位 0階 <size=35>(0000/00/00 00:00)</size>" , Find<Text>( "Ranking_1" ).text );
        Assert.Equal( new[] { 0 , 0 , 0 } , new Save_Manager().savedata.floorscores );

        // The panel is reopened to show 9, and then the file is deleted before Reset. The row
        // still reads 9 and no file reappears, so Reset with no file changes nothing.
        Save_Score( 9 , "2026/12/02 12:00" );
        Press( KeyCode.Escape );
        Press( KeyCode.Return );
        File.Delete( Path.Combine( this.save_folder , ".savedata.json" ) );
        Press( KeyCode.UpArrow );
        Press( KeyCode.Return );
        Assert.Equal( " 1位 9階 <size=35>(2026/12/02 12:00)</size>" , Find<Text>( "Ranking_1" ).text );
        Assert.False( File.Exists( Path.Combine( this.save_folder , ".savedata.json" ) ) );
    }

    [Fact]
    public void Exit_quits_and_the_player_program_ends_there()
    {
        // Each line is a time and a key. Three DownArrows reach Exit, and the Return at 2 seconds
        // presses it. The UpArrow at 9 is never reached, as the clock check of 2 to 2.1 confirms.
        Console.SetIn( new StringReader( "0.5 DownArrow\n1 DownArrow\n1.5 DownArrow\n2 Return\n9 UpArrow\n" ) );
        Program.Main();
        Assert.True( Engine.Quitting );
        Assert.True( Printed( "quit" ) );
        Assert.InRange( Engine.Now , 2 , 2.1f );
    }

    [Fact]
    public void FadeOut_and_FadeIn_on_the_singleton_run_the_alpha_to_1_over_fade_time()
    {
        SceneManager.LoadScene( "Title" );
        Image overlay = Transition.singleton.GetComponent<Image>();
        // Each fade starts at alpha 0, is near half at 0.5 seconds and is exactly 1 by 1.02, so it
        // lasts about one second and stops at 1.
        foreach( Action fade in new Action[] { Transition.singleton.FadeOut , Transition.singleton.FadeIn } )
        {
            fade();
            Assert.Equal( 0 , overlay.material.GetFloat( "_Alpha" ) );
            Run( 0.5f );
            Assert.InRange( overlay.material.GetFloat( "_Alpha" ) , 0.4f , 0.6f );
            Run( 0.52f );
            Assert.Equal( 1 , overlay.material.GetFloat( "_Alpha" ) );
        }
    }
}
