using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GamePlay_Tests : Game_Test
{
    static Transform Player => GameObject.Find( "Player_Director" ).transform;
    static Block_Director Blocks => Find<Block_Director>( "Block_Director" );
    /// <summary>
    /// Turns the player's world position into grid coordinates through the Simple_Coordinate on
    /// Game_Director, so the assertions compare columns and not world units.
    /// </summary>
    static float Player_X => Find<Simple_Coordinate>( "Game_Director" ).Pos_To_SimplePos( Player.position ).x;
    static string Text_Of( string name ) => Find<Text>( name ).text;

    [Fact]
    public void Beats_count_down_then_each_brings_a_circle_an_enlarged_shovel_and_a_tick()
    {
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.Return );
        Run_Until( () => Printed( "text Countdown: GO!" ) );
        // Keeps only countdown texts and metronome sounds, and cuts each line after its first
        // space, so the rest reads like "text Countdown: 3" or "sound Game_Director: metronome".
        string[] countdown = Engine.Printed.Where( line => line.Contains( "Countdown:" ) || line.EndsWith( "metronome" ) )
            .Select( line => line.Substring( line.IndexOf( ' ' ) + 1 ) ).ToArray();
        // A metronome tick comes before each of 3, 2 and 1, but none comes before GO!.
        Assert.Equal( new[] { "sound Game_Director: metronome" , "text Countdown: 3" , "sound Game_Director: metronome" , "text Countdown: 2" ,
            "sound Game_Director: metronome" , "text Countdown: 1" , "text Countdown: GO!" } , countdown );
        Assert.True( Printed( "sound Sound_Director: bgm" ) );

        // Counts after this mark start at GO!, so the pre-game metronome ticks are left out.
        int mark = Engine.Printed.Count;
        Transform circles = GameObject.Find( "Shovel_Back_Circle" ).transform;
        HashSet<Transform> seen = new HashSet<Transform>();
        Run_Until( () =>
        {
            // Gathers every circle that was a child at any frame, because circles come and go
            // while the beats run.
            foreach( Transform circle in circles ) seen.Add( circle );
            return Count( "sound Game_Director: metronome" , mark ) == 3;
        } );
        // One shovel enlargement for each of the three metronome ticks counted.
        Assert.Equal( 3 , Count( "trigger Shovel_UI: Enlarge_Shovel" , mark ) );
        Assert.Equal( 4 , seen.Count ); // the fourth beat has just begun
    }

    [Fact]
    public void Arrows_in_the_window_step_aside_hit_the_fence_and_dig_down_a_floor()
    {
        Game_Director director = Enter_GamePlay();
        // Four steps right from column 0 put the player at column 4, with one footstep sound per
        // step.
        for( int i = 0 ; i < 4 ; i++ ) Press_In_Window( director , KeyCode.RightArrow );
        Assert.Equal( 4 , Player_X );
        Assert.Equal( 4 , Count( "sound Player_Director: footsteps" ) );

        GameObject fence = Blocks.Search_Block( new Vector3( 5 , 0 , 1 ) );
        // Column 5 holds the fence. The step is refused: a hit sound and an attack animation play,
        // the player stays at 4 and the same fence object is still there.
        Press_In_Window( director , KeyCode.RightArrow );
        Assert.True( Printed( "sound Player_Director: hit_unbreakable_block" ) );
        Assert.True( Printed( "trigger Player_Director: AttackRightTrigger" ) );
        Assert.Equal( 4 , Player_X );
        Assert.Same( fence , Blocks.Search_Block( new Vector3( 5 , 0 , 1 ) ) );

        GameObject below = Blocks.Search_Block( new Vector3( 4 , -1 , 1 ) );
        GameObject next_row = Blocks.Search_Block( new Vector3( 4 , -2 , 1 ) );
        Transform onground = GameObject.Find( "Onground" ).transform;
        Transform underground = GameObject.Find( "Underground1" ).transform;
        // Digging does not move the player down. The whole world moves up one row: the fence goes
        // from y 0 to y 1, the block that was at -2 is now at -1, and a new full row from x -5 to
        // 5 fills y -10.
        Press_In_Window( director , KeyCode.DownArrow );
        Assert.True( Printed( "sound Player_Director: break_block" ) );
        Assert.Equal( "フロア\n1" , Text_Of( "Floor" ) );
        Assert.Null( Blocks.Search_Block( new Vector3( 4 , 0 , 1 ) ) );
        Assert.Same( next_row , Blocks.Search_Block( new Vector3( 4 , -1 , 1 ) ) );
        Assert.Same( fence , Blocks.Search_Block( new Vector3( 5 , 1 , 1 ) ) );
        for( int x = -5 ; x <= 5 ; x++ ) Assert.True( Blocks.Search_Block( new Vector3( x , -10 , 1 ) ) );
        // Onground and Underground1 move with the rows, so their heights follow the one-row shift.
        Assert.Equal( 1 , onground.position.y , 3 );
        Assert.Equal( -9 , underground.position.y , 3 );
        // A destroyed object tests false, so the dug block is gone and not merely moved.
        Assert.False( below );
    }

    [Fact]
    public void Press_timing_is_judged_in_middle_late_or_wrong_and_a_missed_beat_breaks_the_combo()
    {
        Game_Director director = Enter_GamePlay();
        // A press as soon as the window opens is judged in the middle of the beat.
        Press_In_Window( director , KeyCode.RightArrow );
        Assert.True( Printed( "trigger Beat_Circle(Clone): In_Middle_Timing" ) );
        Assert.True( Printed( "trigger Arrow_Key: Right_Input" ) );

        // The test waits for a window to open and then for its middle to pass, so the next press
        // is late. A late hit still counts toward the combo, which makes 2. Right then left brings
        // the player back to column 0.
        Run_Until( () => director.Move_Permission );
        Run_Until( () => director.Pass_Middle_Timing );
        Press( KeyCode.LeftArrow );
        Assert.True( Printed( "trigger Beat_Circle(Clone): Pass_Middle_Timing" ) );
        Assert.True( Printed( "trigger Arrow_Key: Left_Late_Input" ) );
        Assert.Equal( "コンボ\n2" , Text_Of( "Combo" ) );
        Assert.Equal( 0 , Player_X );

        // A press once wrong input is allowed is judged as mistimed and resets the combo to 0.
        Run_Until( () => director.Wrong_Input_Permission );
        Press( KeyCode.RightArrow );
        Assert.True( Printed( "trigger Beat_Circle(Clone): Wrong_Timing" ) );
        Assert.True( Printed( "sound Arrow_Key: wrong_input" ) );
        Assert.Equal( "コンボ\n0" , Text_Of( "Combo" ) );
        Run_Until( () => director.Pass_Middle_Timing );
        Press( KeyCode.RightArrow );
        // The press after this middle point leaves the player at column 0.
        Assert.Equal( 0 , Player_X );
        Assert.Equal( "残ビート\n57" , Text_Of( "Remain_Beat" ) );

        Press_In_Window( director , KeyCode.RightArrow );
        Assert.Equal( "コンボ\n1" , Text_Of( "Combo" ) );
        // The test waits through a full window with no press. The combo drops from 1 to 0 and the
        // unanswered beat is spent, taking the remaining beats from 57 to 55 across the two beats.
        Run_Until( () => director.Move_Permission );
        Run_Until( () => ! director.Move_Permission );
        Assert.Equal( "コンボ\n0" , Text_Of( "Combo" ) );
        Assert.Equal( "残ビート\n55" , Text_Of( "Remain_Beat" ) );
    }

    [Fact]
    public void Every_fourth_hit_in_time_highlights_the_combo_and_charges_the_next_strike_to_3()
    {
        Game_Director director = Enter_GamePlay();
        foreach( KeyCode key in new[] { KeyCode.RightArrow , KeyCode.LeftArrow , KeyCode.RightArrow , KeyCode.LeftArrow } )
        {
            Press_In_Window( director , key );
        }
        // The fourth hit in a row shows the combo in a larger, coloured size, highlights it once
        // and plays the charge sound and particles.
        Assert.Equal( "コンボ\n<size=60><color=#FFE65B>4</color></size>" , Text_Of( "Combo" ) );
        Assert.Equal( 1 , Count( "trigger Combo: Highlight" ) );
        Assert.True( Printed( "sound Player_Director: power_charge" ) );
        Assert.True( Printed( "particles Player: played" ) );
        Assert.Equal( "残ビート\n56" , Text_Of( "Remain_Beat" ) );

        Block below = Blocks.Search_Block( new Vector3( 0 , -1 , 1 ) ).GetComponent<Block>();
        // Sets durability to 5 so the two strikes can be told apart. The charged strike takes 3 (5
        // to 2). The next, normal strike takes 1 (2 to 1), so the charge is spent by one strike.
        below.Durability = 5;
        Press_In_Window( director , KeyCode.DownArrow );
        Assert.Equal( 2 , below.Durability );
        Press_In_Window( director , KeyCode.DownArrow );
        Assert.Equal( 1 , below.Durability );
    }

    [Fact]
    public void Escape_pauses_everything_and_play_resumes_after_a_countdown_from_the_middle_of_the_beat()
    {
        Game_Director director = Enter_GamePlay();
        AudioSource bgm = Find<AudioSource>( "Sound_Director" );
        Animator player_anim = Find<Animator>( "Player_Director" );
        int mark = Engine.Printed.Count;
        Run_Until( () => Printed( "sound Game_Director: metronome" , mark ) );
        // Pausing 0.2 s after a tick puts the pause partway through a beat.
        Run( 0.2f );
        Press( KeyCode.Escape );
        Assert.True( GameObject.Find( "Pause_UI" ) );
        Assert.Equal( "Resume" , Selected.name );
        Assert.False( bgm.isPlaying );
        Assert.Equal( 0 , player_anim.speed );
        Assert.True( Printed( "particles Player: paused" ) );
        float music_time = bgm.time;
        mark = Engine.Printed.Count;
        // Two seconds of paused frames bring no tick and leave the music time unchanged, so the
        // beat clock and the music are both frozen.
        Run( 2 );
        Assert.Equal( 0 , Count( "sound Game_Director: metronome" , mark ) );
        Assert.Equal( music_time , bgm.time );

        Press( KeyCode.Escape );
        Assert.False( GameObject.Find( "Pause_UI" ) );
        Run_Until( () => ! director.Pause );
        float go = Engine.Now;
        mark = Engine.Printed.Count;
        Run_Until( () => Printed( "sound Game_Director: metronome" , mark ) );
        // The first tick after the countdown comes 0.22 to 0.3 s after the pause ends. Play
        // resumes partway through the beat where it stopped, and a full beat is not restarted.
        Assert.InRange( Engine.Now - go , 0.22f , 0.3f );
        Assert.True( bgm.isPlaying );
        Assert.NotEqual( 0 , player_anim.speed );

        // Paused inside a beat's input window, the window still closes after the resume and the
        // unanswered beat is spent.
        Run_Until( () => director.Move_Permission );
        string remain = Text_Of( "Remain_Beat" );
        // Pauses and unpauses at once, inside the open window.
        Press( KeyCode.Escape );
        Press( KeyCode.Escape );
        Run_Until( () => ! director.Pause );
        Run( 0.25f );
        Assert.False( director.Move_Permission );
        Assert.NotEqual( remain , Text_Of( "Remain_Beat" ) );

        // Escape does not resume while the Title popup is shown; No closes it, Resume carries on.
        Press( KeyCode.Escape );
        // Down moves from Resume to the next active sibling button, and Return opens the Title
        // popup with No selected.
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        Assert.Equal( "No" , Selected.name );
        mark = Engine.Printed.Count;
        Press( KeyCode.Escape );
        Run( 0.1f );
        Assert.True( GameObject.Find( "Popup_UI" ) );
        Assert.False( Printed( "shown Countdown" , mark ) );
        // Return on No closes the popup and puts the selection back on the Title button. Up then
        // returns to Resume.
        Press( KeyCode.Return );
        Assert.False( GameObject.Find( "Popup_UI" ) );
        Assert.Equal( "Title" , Selected.name );
        Press( KeyCode.UpArrow );
        Press( KeyCode.Return );
        Run_Until( () => ! director.Pause );

        // Yes goes back to the Title scene.
        Press( KeyCode.Escape );
        // Moves to Title, opens the popup, moves Up from No to Yes and confirms.
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        Press( KeyCode.UpArrow );
        Press( KeyCode.Return );
        Run_Until( () => Printed( "scene Title" ) );
    }

    [Fact]
    public void When_the_beats_run_out_the_floor_is_ranked_and_saved_then_Retry_and_Title_work()
    {
        // Fills the save with 5, 4 and 3 under a fixed date. The first game then ends at floor 0,
        // below all three, so no ranking popup appears.
        Save_Score( 5 );
        Save_Score( 4 );
        Save_Score( 3 );
        Game_Director director = Enter_GamePlay();
        Run_Until( () => GameObject.Find( "Game_End_UI" ) );
        Assert.True( director.Pause );
        Assert.False( Find<AudioSource>( "Sound_Director" ).isPlaying );
        Assert.Equal( "0<size=30><color=#323232>階！</color></size>" , Text_Of( "Result_Score" ) );
        Run( 1.1f );
        Assert.True( Printed( "sound Game_Director: show_score" ) );
        Assert.False( GameObject.Find( "Ranked_Popup" ) );

        int mark = Engine.Printed.Count;
        // Return on the result screen retries, and the new scene needs its own Game_Director.
        Press( KeyCode.Return );
        Run_Until( () => Printed( "scene GamePlay" , mark ) );
        director = Find<Game_Director>( "Game_Director" );
        Run_Until( () => ! director.Pause );
        while( Text_Of( "Floor" ) != "フロア\n3" ) Press_In_Window( director , KeyCode.DownArrow );
        Run_Until( () => GameObject.Find( "Game_End_UI" ) );
        Assert.Equal( "3<size=30><color=#323232>階！</color></size>" , Text_Of( "Result_Score" ) );
        SaveData saved = new Save_Manager().savedata;
        // The scores still read 5, 4, 3, but the third date has changed. The new 3 replaced the
        // old entry that tied it, and the result shows rank 3.
        Assert.Equal( new[] { 5 , 4 , 3 } , saved.floorscores );
        Assert.NotEqual( "2026/12/01 12:00" , saved.dates[2] );
        Run( 1.1f );
        Assert.True( Printed( "sound Game_Director: ranked" ) );
        Assert.Equal( "3位にランクイン！" , Text_Of( "Text" ) );

        // Down moves from the first button to the second, and Return loads Title.
        Press( KeyCode.DownArrow );
        Press( KeyCode.Return );
        Run_Until( () => Printed( "scene Title" ) );
    }

    [Fact]
    public void The_debug_overlay_shows_the_axes_the_key_the_timing_the_pause_and_the_fps()
    {
        Game_Director director = Enter_GamePlay();
        Run_Until( () => director.Move_Permission );
        // One more frame lets the overlay show the open window and a frame rate of 50.0.
        Engine.Run_Frame();
        Assert.Equal( "横：0\n縦：0\nキー：False\nタイミング：True\n一時停止：False\nfps：50.0" , Text_Of( "UI_Text" ) );
        Press( KeyCode.LeftArrow );
        // The axes and key state show in the same frame as the press.
        Assert.StartsWith( "横：-1\n縦：0\nキー：True\n" , Text_Of( "UI_Text" ) );
        Press( KeyCode.Escape );
        // The overlay shows the pause only one frame after Escape.
        Engine.Run_Frame();
        Assert.Contains( "一時停止：True" , Text_Of( "UI_Text" ) );
    }

    [Fact]
    public void A_circle_leaves_the_queue_when_its_clip_ends_so_the_current_beats_circle_is_judged()
    {
        Game_Director director = Enter_GamePlay();
        Transform circles = GameObject.Find( "Shovel_Back_Circle" ).transform;
        Run_Until( () => director.Move_Permission );
        // The last child is the newest circle. It has gone by the next window, so a missed beat's
        // circle does not stay queued ahead of the current one.
        Animator missed = circles.Cast<Transform>().Last().GetComponent<Animator>();
        Run_Until( () => ! director.Move_Permission );
        Run_Until( () => director.Move_Permission );
        Assert.False( missed );

        Animator current = circles.Cast<Transform>().Last().GetComponent<Animator>();
        int mark = Engine.Printed.Count;
        Press( KeyCode.RightArrow );
        Assert.True( Printed( "trigger Beat_Circle(Clone): In_Middle_Timing" , mark ) );
        // The circle judged is the current beat's, near the start of its animation.
        Assert.InRange( current.GetCurrentAnimatorStateInfo( 0 ).normalizedTime , 0 , 0.05f );
    }

    [Fact]
    public void Blocks_below_the_unbreakable_threshold_crack_and_break_while_fences_and_unbreakable_blocks_never_do()
    {
        Enter_GamePlay();
        Block fence = Blocks.Search_Block( new Vector3( 5 , 0 , 1 ) ).GetComponent<Block>();
        Block wall = Blocks.Search_Block( new Vector3( -5 , -3 , 1 ) ).GetComponent<Block>();
        // Even a very large hit breaks neither a fence nor an edge wall, and the wall keeps
        // durability 100.
        Assert.False( fence.Damaged( 1000 ) );
        Assert.False( wall.Damaged( 1000 ) );
        Assert.Equal( 100 , wall.Durability );
        Assert.True( Blocks.Search_Block( new Vector3( -5 , -3 , 1 ) ) );

        // Searches rows -2 to -10 and columns -4 to 4, which leaves out the edge columns at ±5,
        // for the first block with a maximum durability of 3.
        Vector3 cell = Enumerable.Range( 2 , 9 ).SelectMany( y => Enumerable.Range( -4 , 9 ).Select( x => new Vector3( x , -y , 1 ) ) )
            .First( c => Blocks.Search_Block( c ).GetComponent<Block>().Max_Durability == 3 );
        Block stone = Blocks.Search_Block( cell ).GetComponent<Block>();
        // 1 of 3 damage shakes and cracks the block without breaking it. The further 2 breaks it
        // and clears its cell.
        Assert.False( stone.Damaged( 1 ) );
        Assert.True( Printed( "trigger Stone(Clone): Block_Shake" ) );
        Assert.Equal( 0.5f , stone.transform.Find( "crack_mask" ).localScale.x );
        Assert.True( stone.Damaged( 2 ) );
        Assert.Null( Blocks.Search_Block( cell ) );

        Block surface = Blocks.Search_Block( new Vector3( 0 , -1 , 1 ) ).GetComponent<Block>();
        // The block just under the surface breaks on a single point of damage.
        Assert.True( surface.Damaged( 1 ) );
    }

    [Fact]
    public void Only_every_fourth_combo_is_highlighted_and_charges_and_the_remaining_beats_are_highlighted_from_5()
    {
        Enter_GamePlay();
        Status_Director status = Find<Status_Director>( "Game_Director" );
        int mark = Engine.Printed.Count;
        // Eight increments highlight and charge at 4 and at 8. After a reset, three more never
        // reach 4, so the count stays at 2.
        for( int i = 0 ; i < 8 ; i++ ) status.Increase_Combo_Count();
        Assert.Equal( 2 , Count( "trigger Combo: Highlight" , mark ) );
        Assert.Equal( 2 , Count( "sound Player_Director: power_charge" , mark ) );
        status.Reset_Combo_Count();
        for( int i = 0 ; i < 3 ; i++ ) status.Increase_Combo_Count();
        Assert.Equal( 2 , Count( "trigger Combo: Highlight" , mark ) );

        // 54 decrements leave 6 with no highlight. The next one, reaching 5, is the first to
        // highlight and colour the count.
        for( int i = 0 ; i < 54 ; i++ ) status.Decrease_Remain_Beat();
        Assert.Equal( 0 , Count( "trigger Remain_Beat: Highlight" , mark ) );
        Assert.Equal( "残ビート\n6" , Text_Of( "Remain_Beat" ) );
        status.Decrease_Remain_Beat();
        Assert.Equal( 1 , Count( "trigger Remain_Beat: Highlight" , mark ) );
        Assert.Equal( "残ビート\n<size=75><color=#FF3500>5</color></size>" , Text_Of( "Remain_Beat" ) );
    }
}
