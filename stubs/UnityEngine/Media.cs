// Stand-in for the Unity engine, not Unity's own code: sound, animation, particles, sprites,
// materials and the camera. Nothing is drawn or heard; what a person would notice is printed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }

        public AudioClip( string name , float length )
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>time runs while playing and loops at the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            this.isPlaying = true;
            Engine.Print( "sound " + this.name + ": " + this.clip.name );
        }

        public void Pause()
        {
            this.isPlaying = false;
            Engine.Print( "paused " + this.name + ": " + this.clip.name );
        }

        public void UnPause()
        {
            this.isPlaying = true;
            Engine.Print( "resumed " + this.name + ": " + this.clip.name );
        }

        public void PlayOneShot( AudioClip clip ) => Engine.Print( "sound " + this.name + ": " + clip.name );

        internal void Advance()
        {
            if( ! this.isPlaying ) return;
            this.time += Time.deltaTime;
            // The clip's time wraps at its end and the source keeps playing; Unity's AudioSource
            // stops at the end unless loop is set, and this stub has no loop flag.
            if( this.time >= this.clip.length ) this.time -= this.clip.length;
        }
    }

    /// <summary>
    /// One state whose clip restarts at each trigger. clip_end_event, when set, is called on the
    /// object as Unity's animation event when the clip ends.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public float clip_length = 1;
        public string clip_end_event;
        float normalized_time;
        bool event_sent;

        public void SetTrigger( string name )
        {
            Engine.Print( "trigger " + this.name + ": " + name );
            // The trigger restarts the one clip at once; in Unity a trigger only sets a parameter
            // that a transition in the controller may use.
            this.normalized_time = 0;
            this.event_sent = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo( int layerIndex ) => new AnimatorStateInfo( this.normalized_time );

        internal void Advance()
        {
            this.normalized_time += Time.deltaTime * this.speed / this.clip_length;
            if( this.normalized_time < 1 || this.event_sent || this.clip_end_event == null ) return;
            this.event_sent = true;
            foreach( Component component in this.gameObject.components.ToArray() ) Engine.Call( component , this.clip_end_event );
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; }

        public AnimatorStateInfo( float normalizedTime ) => this.normalizedTime = normalizedTime;
    }

    public class ParticleSystem : Component
    {
        float simulation_speed = 1;
        bool emission_enabled = true;

        public MainModule main => new MainModule( this );
        public EmissionModule emission => new EmissionModule( this );

        public void Play() => Engine.Print( "particles " + this.name + ": played" + ( this.emission_enabled ? "" : " without emission" ) );
        public void Pause() => Engine.Print( "particles " + this.name + ": paused" );
        public void Stop() => Engine.Print( "particles " + this.name + ": stopped" );

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule( ParticleSystem system ) => this.system = system;
            public float simulationSpeed { get => this.system.simulation_speed; set => this.system.simulation_speed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule( ParticleSystem system ) => this.system = system;
            public bool enabled { get => this.system.emission_enabled; set => this.system.emission_enabled = value; }
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    /// <summary>The sprite is a placeholder: only its size.</summary>
    public class SpriteRenderer : Renderer
    {
        public Vector2 sprite_size;

        public Bounds bounds => new Bounds { size = new Vector3( this.sprite_size.x * this.transform.localScale.x , this.sprite_size.y * this.transform.localScale.y ) };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material( string name ) => this.name = name;

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat( string name , float value ) => this.floats[name] = value;
        public float GetFloat( string name ) => this.floats.GetValueOrDefault( name );

        public void SetTextureOffset( string name , Vector2 value )
        {
            // Any name other than _MainTex is ignored here; Unity keeps an offset for each texture
            // property.
            if( name == "_MainTex" ) this.mainTextureOffset = value;
        }
    }

    /// <summary>Orthographic only.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint( Vector3 position )
        {
            float unit = this.orthographicSize / ( Screen.height / 2f );
            Vector3 centre = this.transform.position;
            return new Vector3( centre.x + ( position.x - Screen.width / 2f ) * unit , centre.y + ( position.y - Screen.height / 2f ) * unit , centre.z + position.z );
        }
    }
}
