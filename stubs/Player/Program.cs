// Stand-in for the Unity player, not Unity's own code: it loads the Title scene, then reads timed
// key presses from standard input, one "<seconds> <KeyCode>" a line (a time alone only runs the
// game on), runs frames up to each time and presses the key. It ends after the last line or when
// the game quits.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene( "Title" );

        bool pressed = false;
        for( string line ; ! Engine.Quitting && ( line = Console.ReadLine() ) != null ; )
        {
            string[] words = line.Split( ' ' , StringSplitOptions.RemoveEmptyEntries );
            if( words.Length == 0 ) continue;
            float seconds = float.Parse( words[0] , CultureInfo.InvariantCulture );
            while( ! Engine.Quitting && Engine.Now < seconds - 0.001f )
            {
                Engine.Run_Frame();
                pressed = false;
            }
            if( words.Length > 1 )
            {
                Engine.Press( Enum.Parse<KeyCode>( words[1] ) );
                pressed = true;
            }
        }
        // The last key still gets its frame.
        if( pressed && ! Engine.Quitting ) Engine.Run_Frame();
    }
}
