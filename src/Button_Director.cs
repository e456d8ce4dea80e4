/*
 * Handles UI button events. Each event plays one of three click sounds through this object's
 * AudioSource, then opens or hides a given panel, starts a scene change through the Transition
 * singleton, or quits the application.
 */
using UnityEngine;

/// <summary>
/// ボタンのイベントに関するスクリプト
/// </summary>
public class Button_Director : MonoBehaviour
{
    // ボタンの種類による音
    [SerializeField] AudioClip  click_simple_button_SE  = default!; // ただ何かを閉じたり開いたりするだけのボタン
    [SerializeField] AudioClip  click_scene_button_SE   = default!; // 画面遷移するボタン
    [SerializeField] AudioClip  click_delete_button_SE  = default!; // 削除するときのボタン
    private AudioSource         audiosource             = null;

    private void Start()
    {
        this.audiosource = GetComponent<AudioSource>();
    }

    /// <summary>ゲームを終了する</summary>
    public void Exit_Game_Event()
    {
        // ゲームプレイ終了
        Application.Quit();
    }

    /// <summary>タイトルに戻る</summary>
    public void Go_Title_Event()
    {
        // The sound starts before the scene change, and Transition fades out before it loads the
        // new scene.
        this.Play_Important_Button_SE();
        Transition.singleton.Change_Scene( "Title" );
    }

    /// <summary>ゲームを開始する</summary>
    public void Start_Game_Event()
    {
        this.Play_Important_Button_SE();
        Transition.singleton.Change_Scene( "GamePlay" );
    }

    /// <summary>UIを開く</summary>
    public void Show_UI_Event( GameObject ui )
    {
        // The sound plays even if the panel is already open, because SetActive(true) on an active
        // object changes nothing else.
        this.Play_Simple_Button_SE();
        ui.SetActive( true );
    }

    /// <summary>UIを閉じる</summary>
    public void Close_UI_Event( GameObject ui )
    {
        this.Play_Simple_Button_SE();
        ui.SetActive( false );
    }

    // 音再生イベントはここから
    public void Play_Simple_Button_SE()
    {
        this.audiosource.PlayOneShot( this.click_simple_button_SE );
    }
    public void Play_Important_Button_SE()
    {
        // The "important" sound uses the clip meant for scene-changing buttons.
        this.audiosource.PlayOneShot( this.click_scene_button_SE );
    }
    public void Play_Delete_Button_SE()
    {
        this.audiosource.PlayOneShot( this.click_delete_button_SE );
    }
}
