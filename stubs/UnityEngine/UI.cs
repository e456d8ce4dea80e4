// Stand-in for the Unity engine, not Unity's own code: UI text, images and buttons, the event
// system's keyboard selection, and scene loading from builders that the player program registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>A new text is printed at the end of the frame, line breaks shown as " / ".</summary>
    public class Text : MonoBehaviour
    {
        string shown = "";
        string printed = "";

        public string text { get => this.shown; set => this.shown = value ?? ""; }

        internal void Flush()
        {
            if( this.shown == this.printed ) return;
            this.printed = this.shown;
            Engine.Print( "text " + this.name + ": " + this.shown.Replace( "\n" , " / " ) );
        }
    }

    public class Image : MonoBehaviour
    {
        public Material material { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener( UnityAction call ) => this.calls.Add( call );

        public void Invoke()
        {
            foreach( UnityAction call in this.calls.ToList() ) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// While enabled, Up and Down move the selection to the previous or next active sibling Button
    /// and Return clicks the selected Button.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        GameObject selected;

        public static EventSystem current { get; internal set; }
        public GameObject currentSelectedGameObject => this.selected;

        public void SetSelectedGameObject( GameObject selected )
        {
            if( this.selected == selected ) return;
            this.selected = selected;
            if( selected ) Engine.Print( "selected " + selected.name );
        }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if( current == this ) current = null;
        }

        void Update()
        {
            if( ! this.selected || ! this.selected.activeInHierarchy ) return;
            if( Input.GetKeyDown( KeyCode.Return ) )
            {
                this.selected.GetComponent<Button>()?.onClick.Invoke();
                return;
            }
            int step = Input.GetKeyDown( KeyCode.DownArrow ) ? 1 : Input.GetKeyDown( KeyCode.UpArrow ) ? -1 : 0;
            Transform parent = this.selected.transform.parent_tf;
            if( step == 0 || parent == null ) return;
            List<GameObject> buttons = parent.children.Select( c => c.gameObject ).Where( g => g.activeInHierarchy && g.GetComponent<Button>() != null ).ToList();
            int next = buttons.IndexOf( this.selected ) + step;
            if( 0 <= next && next < buttons.Count ) this.SetSelectedGameObject( buttons[next] );
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>The player program registers how each scene is built.</summary>
        public static void Add_Scene( string sceneName , Action build ) => builders[sceneName] = build;

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes its
        /// active objects in creation order.
        /// </summary>
        public static void LoadScene( string sceneName )
        {
            foreach( GameObject go in Engine.objects.Where( go => ! go.Root.keep_on_load ).ToList() ) Engine.Remove( go );
            int first = Engine.objects.Count;
            Engine.loading = true;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                Engine.loading = false;
            }
            Engine.Print( "scene " + sceneName );
            foreach( GameObject go in Engine.objects.Skip( first ).ToList() )
            {
                foreach( Behaviour b in go.components.OfType<Behaviour>().ToList() )
                {
                    if( ! b.awoken && b.Is_Live ) Engine.Wake( b );
                }
            }
        }
    }
}
