// Stand-in for the Unity engine, not Unity's own code: objects, components, behaviours and the
// transform tree, with the life cycle calls that Unity makes on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string object_name = "";
        internal bool destroyed;

        public virtual string name { get => this.object_name; set => this.object_name = value; }

        internal virtual bool Is_Gone => this.destroyed;

        static bool Is_Null( Object o ) => ReferenceEquals( o , null ) || o.Is_Gone;

        /// <summary>As in Unity, a destroyed object counts as null.</summary>
        public static implicit operator bool( Object o ) => ! Is_Null( o );
        public static bool operator ==( Object a , Object b ) => Is_Null( a ) || Is_Null( b ) ? Is_Null( a ) && Is_Null( b ) : ReferenceEquals( a , b );
        public static bool operator !=( Object a , Object b ) => ! ( a == b );
        public override bool Equals( object other ) => ReferenceEquals( this , other );
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>An active copy in the scene, with its children and its components' field values.</summary>
        public static GameObject Instantiate( GameObject original )
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy_Tree( original , copies );
            copy.name = original.name + "(Clone)";
            foreach( Component made in copies.Values.OfType<Component>() )
            {
                for( Type t = made.GetType() ; t != typeof( Object ) ; t = t.BaseType )
                {
                    foreach( FieldInfo field in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                    {
                        // Only fields that hold an Object directly are pointed at the copies.
                        // Arrays and lists stay shared with the original, since MemberwiseClone
                        // copies only their references. Unity's Instantiate gives the clone its
                        // own copies and remaps references inside them.
                        if( field.GetValue( made ) is Object value && copies.TryGetValue( value , out Object mapped ) ) field.SetValue( made , mapped );
                    }
                }
            }
            if( copy.in_scene && ! Engine.loading ) Engine.Activate( copy );
            return copy;
        }

        static GameObject Copy_Tree( GameObject original , Dictionary<Object, Object> copies )
        {
            GameObject copy = new GameObject( original.name ) { active_self = original.active_self };
            copies[original] = copy;
            copy.components.Clear();
            foreach( Component component in original.components )
            {
                Component made = (Component)component.MemberwiseClone();
                made.gameObject = copy;
                copy.components.Add( made );
                copies[component] = made;
                if( made is Transform tf )
                {
                    copy.transform = tf;
                    tf.parent_tf = null;
                    tf.children = new List<Transform>();
                }
                if( made is Behaviour b ) b.awoken = b.started = false;
            }
            foreach( Transform child in original.transform.children )
            {
                Copy_Tree( child.gameObject , copies ).transform.SetParent( copy.transform , false );
            }
            return copy;
        }

        /// <summary>The object and its children are gone at the end of the frame.</summary>
        public static void Destroy( Object obj )
        {
            // A component passed here is ignored; Unity's Destroy removes the component from its
            // object.
            if( obj is GameObject go ) Engine.to_destroy.Add( go );
        }

        public static void DontDestroyOnLoad( Object target )
            => ( target as GameObject ?? ( (Component)target ).gameObject ).keep_on_load = true;

        public static T FindObjectOfType<T>() where T : Object
            => Engine.objects.Where( go => go.in_scene && go.activeInHierarchy ).SelectMany( go => go.components ).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true;
        internal bool is_prefab;
        internal bool keep_on_load;

        public Transform transform { get; internal set; }

        public GameObject( string name )
        {
            this.name = name;
            this.transform = new Transform { gameObject = this };
            this.components.Add( this.transform );
            Engine.objects.Add( this );
        }

        public bool activeSelf => this.active_self;
        public bool activeInHierarchy => this.active_self && ( this.transform.parent_tf == null || this.transform.parent_tf.gameObject.activeInHierarchy );

        internal GameObject Root => this.transform.parent_tf == null ? this : this.transform.parent_tf.gameObject.Root;
        internal bool in_scene => ! this.destroyed && ! this.Root.is_prefab;

        internal IEnumerable<GameObject> Subtree()
            => new[] { this }.Concat( this.transform.children.ToList().SelectMany( c => c.gameObject.Subtree() ) );

        public T GetComponent<T>() => this.components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if( component is Transform tf )
            {
                // A RectTransform takes the place of the plain Transform.
                tf.position = this.transform.position;
                this.components[0] = tf;
                this.transform = tf;
                return component;
            }
            this.components.Add( component );
            if( component is Behaviour b && this.in_scene && this.activeInHierarchy && ! Engine.loading ) Engine.Wake( b );
            return component;
        }

        /// <summary>OnEnable (and Awake the first time) or OnDisable on the object and its children.</summary>
        public void SetActive( bool value )
        {
            if( this.active_self == value ) return;
            bool live = this.in_scene && ! Engine.loading;
            if( live ) Engine.Print( ( value ? "shown " : "hidden " ) + this.name );
            List<GameObject> was_active = live && ! value ? this.Subtree().Where( g => g.activeInHierarchy ).ToList() : new List<GameObject>();
            this.active_self = value;
            if( live && value && this.activeInHierarchy ) Engine.Activate( this );
            foreach( Behaviour b in was_active.SelectMany( g => g.components ).OfType<Behaviour>() )
            {
                if( b.awoken && b.enabled ) Engine.Call( b , "OnDisable" );
            }
        }

        /// <summary>An active object of the scene, by name.</summary>
        public static GameObject Find( string name )
            => Engine.objects.FirstOrDefault( go => go.in_scene && go.activeInHierarchy && go.name == name );
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject.transform;
        public override string name { get => this.gameObject.name; set => this.gameObject.name = value; }
        internal override bool Is_Gone => this.gameObject.destroyed;

        public T GetComponent<T>() => this.gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool is_enabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => this.is_enabled;
            set
            {
                if( this.is_enabled == value ) return;
                this.is_enabled = value;
                if( this.awoken && this.gameObject.in_scene && this.gameObject.activeInHierarchy ) Engine.Call( this , value ? "OnEnable" : "OnDisable" );
            }
        }

        internal bool Is_Live => this.is_enabled && this.gameObject.in_scene && this.gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield.</summary>
        public Coroutine StartCoroutine( IEnumerator routine )
        {
            Engine.Start_Routine( this , routine , null );
            return new Coroutine();
        }

        public Coroutine StartCoroutine( string methodName )
            => this.StartCoroutine( (IEnumerator)this.GetType().GetMethod( methodName , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).Invoke( this , null ) );

        /// <summary>Stops every coroutine of this behaviour, the one running included.</summary>
        public void StopAllCoroutines() => Engine.Stop_Routines( this );
    }

    /// <summary>World positions only: a parent does not move its children.</summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3( 1 , 1 , 1 );
        internal Transform parent_tf;
        internal List<Transform> children = new List<Transform>();

        public void SetParent( Transform parent , bool worldPositionStays )
        {
            // worldPositionStays is ignored and SetParent leaves position as it is; in Unity a
            // false value keeps the local position, so the object moves with its new parent.
            this.parent_tf?.children.Remove( this );
            this.parent_tf = parent;
            parent?.children.Add( this );
        }

        /// <summary>
        /// Only direct children are searched, by exact name; Unity's Transform.Find also takes a
        /// slash-separated path of names.
        /// </summary>
        public Transform Find( string name ) => this.children.FirstOrDefault( c => c.gameObject.name == name );

        public void Translate( float x , float y , float z ) => this.position += new Vector3( x , y , z );

        public IEnumerator GetEnumerator() => this.children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    [AttributeUsage( AttributeTargets.Field )]
    public sealed class SerializeField : Attribute
    {
    }
}
