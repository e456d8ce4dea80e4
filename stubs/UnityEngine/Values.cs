// Stand-in for the Unity engine, not Unity's own code: vectors, math, time, keys, screen,
// application paths, logging and JSON.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2( float x , float y )
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3( Vector2 v ) => new Vector3( v.x , v.y , 0 );
        public static implicit operator Vector2( Vector3 v ) => new Vector2( v.x , v.y );
    }

    /// <summary>Compared by value, so it serves as a Dictionary key.</summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3( float x , float y , float z = 0 )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +( Vector3 a , Vector3 b ) => new Vector3( a.x + b.x , a.y + b.y , a.z + b.z );
        public bool Equals( Vector3 other ) => this.x == other.x && this.y == other.y && this.z == other.z;
        public override bool Equals( object other ) => other is Vector3 v && this.Equals( v );
        public override int GetHashCode() => HashCode.Combine( this.x , this.y , this.z );
        public override string ToString()
            => string.Format( CultureInfo.InvariantCulture , "({0:F2}, {1:F2}, {2:F2})" , this.x , this.y , this.z );
    }

    public static class Mathf
    {
        public static float Ceil( float f ) => MathF.Ceiling( f );
        public static float Floor( float f ) => MathF.Floor( f );
        public static float Abs( float f ) => MathF.Abs( f );
        public static int RoundToInt( float f ) => (int)MathF.Round( f );
    }

    public static class Random
    {
        public static int Range( int minInclusive , int maxExclusive ) => Engine.random.Next( minInclusive , maxExclusive );
    }

    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow, Return, Escape }

    /// <summary>A pressed key is down, and held, for the one frame after Engine.Press.</summary>
    public static class Input
    {
        public static bool GetKeyDown( KeyCode key ) => Engine.keys_down.Contains( key );
        public static bool anyKey => Engine.keys_down.Count > 0;
        public static bool anyKeyDown => Engine.keys_down.Count > 0;

        /// <summary>
        /// Reads only keys pressed this frame, and any name other than "Horizontal" reads the up
        /// and down arrows. Unity reads the axes set in its input settings and throws for a name
        /// that is not set up.
        /// </summary>
        public static float GetAxisRaw( string axisName ) => axisName == "Horizontal"
            ? Axis( KeyCode.RightArrow , KeyCode.LeftArrow )
            : Axis( KeyCode.UpArrow , KeyCode.DownArrow );

        static float Axis( KeyCode plus , KeyCode minus ) => ( GetKeyDown( plus ) ? 1 : 0 ) - ( GetKeyDown( minus ) ? 1 : 0 );
    }

    public static class Time
    {
        public static float deltaTime => Engine.Frame_Time;
        /// <summary>
        /// Returns the frame time, unlike Unity, where the fixed step is a separate value.
        /// </summary>
        public static float fixedDeltaTime => Engine.Frame_Time;
        public static float realtimeSinceStartup => Engine.Now;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 640;
        public static int height { get; internal set; } = 480;

        public static void SetResolution( int width , int height , bool fullscreen )
        {
            Screen.width = width;
            Screen.height = height;
            Engine.Print( "resolution " + width + "x" + height );
        }
    }

    public static class Application
    {
        internal static readonly string Default_Path = Path.Combine( AppContext.BaseDirectory , "StreamingAssets" );

        /// <summary>A folder beside the program; tests point it elsewhere.</summary>
        public static string streamingAssetsPath { get; set; } = Default_Path;

        public static void Quit()
        {
            Engine.Quitting = true;
            Engine.Print( "quit" );
        }
    }

    public static class Debug
    {
        public static void Log( object message ) => Engine.Print( "log " + message );
    }

    /// <summary>Public fields to and from JSON, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also writes public properties, unlike Unity's JsonUtility, which writes
        /// only serializable fields.
        /// </summary>
        public static string ToJson( object obj ) => JsonSerializer.Serialize( obj , obj.GetType() , options );
        public static T FromJson<T>( string json ) => JsonSerializer.Deserialize<T>( json , options );
    }
}
