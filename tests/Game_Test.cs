using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps static state, so tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Each test starts from a fresh engine and its own save folder.</summary>
public abstract class Game_Test : IDisposable
{
    protected readonly string save_folder = Path.Combine( Path.GetTempPath() , "dig-test-" + Guid.NewGuid().ToString( "N" ) );

    protected Game_Test()
    {
        Engine.Reset();
        Application.streamingAssetsPath = this.save_folder;
        Scenes.Register();
    }

    public void Dispose()
    {
        if( Directory.Exists( this.save_folder ) ) Directory.Delete( this.save_folder , true );
    }

    protected static void Run( float seconds )
    {
        float end = Engine.Now + seconds;
        while( Engine.Now < end - 0.001f ) Engine.Run_Frame();
    }

    protected static void Run_Until( Func<bool> done , float limit = 40 )
    {
        float end = Engine.Now + limit;
        while( ! done() )
        {
            Assert.True( Engine.Now < end , "waited in vain" );
            Engine.Run_Frame();
        }
    }

    /// <summary>The key goes down in the frame that this runs.</summary>
    protected static void Press( KeyCode key )
    {
        Engine.Press( key );
        Engine.Run_Frame();
    }

    protected static bool Printed( string what , int from = 0 ) => Engine.Printed.Skip( from ).Any( line => line.EndsWith( " " + what ) );

    protected static int Count( string what , int from = 0 ) => Engine.Printed.Skip( from ).Count( line => line.EndsWith( " " + what ) );

    protected static T Find<T>( string name ) => GameObject.Find( name ).GetComponent<T>();

    protected static GameObject Selected => UnityEngine.Object.FindObjectOfType<EventSystem>().currentSelectedGameObject;

    /// <summary>Title, Start, then on until the countdown says GO!</summary>
    protected static Game_Director Enter_GamePlay()
    {
        SceneManager.LoadScene( "Title" );
        Press( KeyCode.Return );
        Run_Until( () => Printed( "scene GamePlay" ) );
        Game_Director director = Find<Game_Director>( "Game_Director" );
        Run_Until( () => ! director.Pause );
        return director;
    }

    /// <summary>Presses as soon as the next input window opens.</summary>
    protected static void Press_In_Window( Game_Director director , KeyCode key )
    {
        Run_Until( () => ! director.Move_Permission );
        Run_Until( () => director.Move_Permission );
        Press( key );
    }

    protected static int Save_Score( int floorscore , string date = "2026/12/01 12:00" )
        => new Save_Manager().Check_PlayScore_Overwrite( new SaveData.PlayScore { floorscore = floorscore , date = date } );
}
