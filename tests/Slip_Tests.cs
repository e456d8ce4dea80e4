/*
 * Checks two behaviours of the GamePlay scene. The block field's mix must follow the pop rates,
 * counted from Block_Director's children grouped by name. The background music must stay in step
 * with elapsed time while a 2-second clip loops.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Slip_Tests : Game_Test
{
    [Fact]
    public void The_field_draws_the_block_with_the_highest_pop_rate_most_often()
    {
        Enter_GamePlay();
        // A lookup returns an empty sequence for a name it lacks, so a block type that was never
        // drawn counts as 0 instead of throwing.
        ILookup<string, Transform> drawn = GameObject.Find( "Block_Director" ).transform.Cast<Transform>().ToLookup( block => block.gameObject.name );
        Assert.True( drawn["Soil(Clone)"].Count() > drawn["Stone(Clone)"].Count() );
        Assert.True( drawn["Soil(Clone)"].Count() > drawn["Hard_Rock(Clone)"].Count() );
    }

    [Fact]
    public void The_music_stays_with_the_beat_across_a_loop_of_a_short_clip()
    {
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.Return );
        Run_Until( () => Printed( "scene GamePlay" ) );
        AudioSource bgm = Find<AudioSource>( "Sound_Director" );
        bgm.clip = new AudioClip( "short_bgm" , 2 );
        Game_Director director = Find<Game_Director>( "Game_Director" );
        Run_Until( () => ! director.Pause );

        float start = Engine.Now;
        int mark = Engine.Printed.Count;
        while( Count( "sound Game_Director: metronome" , mark ) < 10 )
        {
            Engine.Run_Frame();
            // The expected position is elapsed time modulo the clip length. A drift near 2 is also
            // accepted because, just after a wrap, one side can read 1.98 while the other reads
            // 0.01.
            float drift = Mathf.Abs( bgm.time - ( Engine.Now - start ) % 2 );
            Assert.True( drift < 0.05f || drift > 2 - 0.05f , "drift " + drift + " at " + Engine.Now );
        }
    }
}
