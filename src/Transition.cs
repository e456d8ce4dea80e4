/*
 * Fade and scene-change service kept across scene loads as a singleton. The first instance keeps
 * its parent object alive, and later ones destroy theirs. Change_Scene disables the EventSystem,
 * fades out, loads the scene, then finds the new scene's EventSystem and keeps it disabled while
 * fading in, enabling it at the end. Fades drive an _Alpha float on a material set on this
 * object's Image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// シーン変更やフェードに関するクラス
/// </summary>
public class Transition : MonoBehaviour
{
    [SerializeField] private Material _fadeIn   = default!;
    [SerializeField] private Material _fadeOut  = default!;

    /// <summary>シングルトンのためのインスタンス</summary>
    public static Transition    singleton = null;

    [SerializeField] private GameObject parent_object   = default!;
    [SerializeField] private float fade_time            = 1.0f;
    private EventSystem eventsystem = null;

    private void Awake()
    {
        if( null == Transition.singleton )
        {
            // parent_object is kept, not just this component, so the whole fade object tree
            // survives scene loads.
            DontDestroyOnLoad( parent_object );
            Transition.singleton = this;
        }
        else
        {
            // A copy arriving with a newly loaded scene destroys its own parent object, leaving
            // the first instance as the only one.
            Destroy( parent_object );
        }
    }

    public void Change_Scene( string scene_name ) => StartCoroutine( Change_Scene_Coroutine( scene_name ) );
    private IEnumerator Change_Scene_Coroutine( string scene_name )
    {
        this.eventsystem = FindObjectOfType<EventSystem>();
        this.eventsystem.enabled = false;

        yield return Fade( _fadeOut , fade_time );

        yield return new WaitForEndOfFrame();
        SceneManager.LoadScene( scene_name );
        // Waiting a frame after LoadScene lets the new scene's objects exist, so the lookup below
        // finds its EventSystem rather than the old one.
        yield return new WaitForEndOfFrame();

        this.eventsystem = FindObjectOfType<EventSystem>();
        this.eventsystem.enabled = false;

        yield return Fade( _fadeIn , fade_time );

        this.eventsystem.enabled = true; 
    }

    public void FadeIn() => this.StartCoroutine( FadeIn_Coroutine() );
    public void FadeOut() => this.StartCoroutine( FadeOut_Coroutine() );

    private IEnumerator FadeIn_Coroutine()
    {
        yield return Fade( _fadeIn , fade_time );
    }

    private IEnumerator FadeOut_Coroutine()
    {
        yield return Fade( _fadeOut , fade_time );
    }

    private IEnumerator Fade( Material material , float time )
    {
        GetComponent<Image>().material = material;
        float current = 0.0f;

        // _Alpha climbs from 0 toward 1 over time seconds of scaled time. Both fades count up, so
        // each material's shader decides which way the screen changes. The final set makes the
        // value exactly 1, because the loop stops short of it.
        while( current < time )
        {
            material.SetFloat( "_Alpha" , current / time );
            yield return new WaitForEndOfFrame();
            current += Time.deltaTime;
        }

        material.SetFloat( "_Alpha" , 1 );
    }
}
