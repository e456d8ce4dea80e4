/*
 * Plays a focus sound when the EventSystem selection moves between this object's direct child
 * buttons. When enabled, it remembers the previous selection and selects first_button; when
 * disabled, it gives the old selection back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Selected_Button : MonoBehaviour
{
    [SerializeField] private GameObject first_button    = default!; // 始めに選択されているボタン
    [SerializeField] private AudioClip focus_move_SE    = default!;
    
    private EventSystem eventsystem     = null;
    private GameObject past_focused_button        = null; // このUIが開かれた時に選択されていたボタン
    private GameObject past_selected_button       = null; // 移動する前に選択されていたボタン
    private GameObject selected_button  = null;         // 現在選択されているボタン(この色が変わる)
    private AudioSource audiosource     = null;

    private List<GameObject> buttons = new List<GameObject>();

    private void Awake()
    {
        this.eventsystem     = EventSystem.current;
        this.audiosource = GetComponent<AudioSource>();

        // Only direct children are collected, and only once, in Awake, so buttons added later are
        // not tracked.
        foreach( Transform tf in this.transform )
        {
            this.buttons.Add( tf.gameObject );
        }
        // Starting with first_button as the previous selection keeps the opening selection from
        // playing the sound.
        this.past_selected_button = this.first_button;
    }

    private void Update()
    {
        this.selected_button = this.eventsystem.currentSelectedGameObject;

        // Selections outside this menu, including no selection, leave past_selected_button
        // unchanged, so returning to the same button plays no sound.
        if( 0 > this.buttons.IndexOf( this.selected_button ) ) // 配列のなかに選択されているボタンがない場合は無視
        {
            return;
        }
        if( this.past_selected_button != selected_button  )
        {
            // 音再生
            this.audiosource.PlayOneShot( this.focus_move_SE );
        }
        this.past_selected_button = selected_button;
    }

    private void OnEnable()
    {
        // Awake runs before OnEnable, so eventsystem is already set here. It holds the
        // EventSystem.current found at Awake time.
        this.past_focused_button = this.eventsystem.currentSelectedGameObject;

        if( this.first_button == null )
        {
            this.eventsystem.SetSelectedGameObject( null );
        }
        else
        {
            this.eventsystem.SetSelectedGameObject( this.first_button );
        }
    }

    private void OnDisable()
    {
        this.eventsystem.SetSelectedGameObject( this.past_focused_button );
    }
}
