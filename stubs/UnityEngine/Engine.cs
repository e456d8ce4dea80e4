// Stand-in for the Unity engine, not Unity's own code: the frame loop on simulated time, the life
// cycle calls on the scripts, coroutines, key presses, and a printed line for each thing a person
// would see or hear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Simulated time moves exactly 0.02 seconds a frame, so 50 frames make one second; in
        /// Unity the frame time varies with the machine.
        /// </summary>
        public const float Frame_Time = 0.02f;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> to_destroy = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Routine> running = new List<Routine>();
        internal static HashSet<KeyCode> keys_down = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> next_keys = new HashSet<KeyCode>();
        internal static System.Random random = new System.Random();
        internal static bool loading;
        static bool in_end_phase;
        static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every line printed since the last Reset, for the tests to read.</summary>
        public static List<string> Printed { get; } = new List<string>();
        public static float Now => frame * Frame_Time;
        public static bool Quitting { get; internal set; }

        /// <summary>A fresh engine: every object of the last run counts as destroyed.</summary>
        public static void Reset()
        {
            foreach( GameObject go in objects ) go.destroyed = true;
            objects.Clear();
            to_destroy.Clear();
            routines.Clear();
            keys_down.Clear();
            next_keys.Clear();
            Printed.Clear();
            random = new System.Random();
            frame = 0;
            loading = false;
            Quitting = false;
            Screen.width = 640;
            Screen.height = 480;
            EventSystems.EventSystem.current = null;
            Application.streamingAssetsPath = Application.Default_Path;
        }

        /// <summary>The key goes down in the next frame.</summary>
        public static void Press( KeyCode key ) => next_keys.Add( key );

        /// <summary>A prefab: kept out of the scene until Instantiate copies it in.</summary>
        public static GameObject Prefab( string name ) => new GameObject( name ) { is_prefab = true };

        public static void Run_Frame()
        {
            frame++;
            keys_down = next_keys;
            next_keys = new HashSet<KeyCode>();

            for( bool any = true ; any ; )
            {
                any = false;
                foreach( Behaviour b in Live_Behaviours().Where( b => b.awoken && ! b.started ).ToList() )
                {
                    if( ! b.Is_Live || b.started ) continue;
                    b.started = true;
                    Call( b , "Start" );
                    any = true;
                }
            }

            Resume( r => r.wait == Wait.Fixed && r.frame < frame );

            // Run_Frame calls only Start and Update on scripts; unlike Unity, it calls no
            // FixedUpdate or LateUpdate.
            foreach( Behaviour b in Live_Behaviours().Where( b => b.started ).ToList() )
            {
                if( b.Is_Live ) Call( b , "Update" );
            }

            foreach( Behaviour b in Live_Behaviours().ToList() )
            {
                if( b is Animator animator ) animator.Advance();
                if( b is AudioSource source ) source.Advance();
            }

            Resume( r => ( r.wait == Wait.Frame && r.frame < frame ) || ( r.wait == Wait.Seconds && r.due <= frame ) );

            in_end_phase = true;
            Resume( r => r.wait == Wait.End && ( r.frame < frame || ! r.at_end ) );
            in_end_phase = false;

            foreach( GameObject go in objects.Where( go => go.in_scene ).ToList() )
            {
                foreach( Text text in go.components.OfType<Text>() ) text.Flush();
            }

            foreach( GameObject go in to_destroy.ToList() ) Remove( go );
            to_destroy.Clear();
        }

        internal static void Print( string line )
        {
            line = Now.ToString( "0.00" , CultureInfo.InvariantCulture ) + " " + line;
            Printed.Add( line );
            Console.WriteLine( line );
        }

        static IEnumerable<Behaviour> Live_Behaviours()
            => objects.ToList().SelectMany( go => go.components.ToList() ).OfType<Behaviour>().Where( b => b.Is_Live );

        /// <summary>Calls a script's message method (Awake, Start, Update...) if it has one.</summary>
        internal static void Call( Component target , string method )
        {
            Type type = target.GetType();
            if( ! methods.TryGetValue( ( type , method ) , out MethodInfo info ) )
            {
                for( Type t = type ; info == null && t != null ; t = t.BaseType )
                {
                    info = t.GetMethod( method , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly , Type.EmptyTypes );
                }
                methods[( type , method )] = info;
            }
            if( info == null ) return;
            try
            {
                // A message method that returns IEnumerator, such as a coroutine Start, is called,
                // but the iterator it returns is dropped unstepped, so its body does not run;
                // Unity runs such a message as a coroutine.
                info.Invoke( target , null );
            }
            catch( TargetInvocationException e )
            {
                // The script's exception is rethrown as it was thrown and stops the frame; Unity
                // logs an exception from a message and goes on with the next script.
                ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
            }
        }

        /// <summary>Awake on first activation, then OnEnable.</summary>
        internal static void Wake( Behaviour b )
        {
            if( ! b.awoken )
            {
                b.awoken = true;
                Call( b , "Awake" );
            }
            if( b.Is_Live ) Call( b , "OnEnable" );
        }

        internal static void Activate( GameObject go )
        {
            foreach( GameObject each in go.Subtree().Where( g => g.activeInHierarchy ).ToList() )
            {
                foreach( Behaviour b in each.components.OfType<Behaviour>().ToList() )
                {
                    if( b.enabled && each.activeInHierarchy ) Wake( b );
                }
            }
        }

        internal static void Remove( GameObject go )
        {
            foreach( GameObject each in go.Subtree().ToList() )
            {
                each.destroyed = true;
                objects.Remove( each );
            }
            go.transform.parent_tf?.children.Remove( go.transform );
        }

        internal static void Start_Routine( MonoBehaviour owner , IEnumerator body , Routine parent )
            => Step( new Routine { owner = owner , body = body , parent = parent } );

        internal static void Stop_Routines( MonoBehaviour owner )
        {
            foreach( Routine r in routines.Concat( running ).Where( r => ReferenceEquals( r.owner , owner ) ).ToList() )
            {
                r.stopped = true;
                routines.Remove( r );
            }
        }

        static void Resume( Func<Routine, bool> due )
        {
            foreach( Routine r in routines.Where( due ).ToList() )
            {
                if( ! r.stopped && routines.Contains( r ) ) Step( r );
            }
        }

        /// <summary>Runs a coroutine on to its next yield and files it under what it waits for.</summary>
        static void Step( Routine r )
        {
            routines.Remove( r );
            if( r.stopped ) return;
            GameObject go = r.owner.gameObject;
            if( go.destroyed || ! go.activeInHierarchy ) return;

            running.Add( r );
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            finally
            {
                running.Remove( r );
            }
            if( r.stopped ) return;
            if( ! more )
            {
                if( r.parent != null ) Step( r.parent );
                return;
            }

            object current = r.body.Current;
            r.frame = frame;
            r.at_end = in_end_phase;
            routines.Add( r );
            switch( current )
            {
                case WaitForSeconds seconds:
                    r.wait = Wait.Seconds;
                    r.due = frame + Math.Max( 1 , (int)Math.Ceiling( seconds.seconds / Frame_Time - 0.001 ) );
                    break;
                case WaitForFixedUpdate _:
                    r.wait = Wait.Fixed;
                    break;
                case WaitForEndOfFrame _:
                    r.wait = Wait.End;
                    break;
                case IEnumerator inner:
                    r.wait = Wait.Child;
                    Start_Routine( r.owner , inner , r );
                    break;
                default:
                    r.wait = Wait.Frame;
                    break;
            }
        }
    }

    internal enum Wait { Frame, Seconds, Fixed, End, Child }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public Routine parent;
        public Wait wait;
        public int frame;
        public int due;
        public bool at_end;
        public bool stopped;
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds( float seconds ) => this.seconds = seconds;
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
