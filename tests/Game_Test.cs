using System;
using System.IO;
using UnityEngine;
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
    }

    public void Dispose()
    {
        if( Directory.Exists( this.save_folder ) ) Directory.Delete( this.save_folder , true );
    }

    protected static int Save_Score( int floorscore , string date = "2026/12/01 12:00" )
        => new Save_Manager().Check_PlayScore_Overwrite( new SaveData.PlayScore { floorscore = floorscore , date = date } );
}
