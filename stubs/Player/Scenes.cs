// Stand-in for the Unity player, not Unity's own code: Unity's scene files are not written; each
// builder creates the GameObjects by the names the scripts look up, adds the project's components
// and sets their [SerializeField] fields by name, as Unity's serializer would. Art is a
// placeholder (a sprite size only) and a sound is a named clip with a length.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.Add_Scene( "Title" , Build_Title );
        SceneManager.Add_Scene( "GamePlay" , Build_GamePlay );
    }

    // Creation order is update order; the EventSystem comes first.
    static void Build_Title()
    {
        Add<EventSystem>( Make( "EventSystem" ) );
        Add<Project_Initialize>( Make( "Project_Initialize" ) );
        Make_Rect( "Canvas" , 1024 , 768 );
        Make_Fade_Overlay();
        Button_Director director = Make_Button_Director();

        GameObject rules = null;
        GameObject ranking = null;
        GameObject menu = Make( "Title_Menu" );
        GameObject start = Make_Button( "Start" , menu , director.Start_Game_Event );
        Make_Button( "Rules" , menu , () => director.Show_UI_Event( rules ) );
        Make_Button( "Ranking" , menu , () => director.Show_UI_Event( ranking ) );
        Make_Button( "Exit" , menu , director.Exit_Game_Event );
        Make_Selection( menu , start );

        // No first button, so the key that closes the rules does not also press the button behind.
        rules = Make( "Rule_Image" , null , false );
        Add<Rule_Image>( rules );
        Make_Selection( rules , null );

        ranking = Make( "Ranking_Panel" , null , false );
        Text[] rows = { Make_Text( "Ranking_1" , ranking ) , Make_Text( "Ranking_2" , ranking ) , Make_Text( "Ranking_3" , ranking ) };
        Score_UI score_ui = Add<Score_UI>( ranking , ( "ranking_text" , rows ) );
        Make_Button( "Reset" , ranking , () =>
        {
            director.Play_Delete_Button_SE();
            score_ui.Reset_Score_Event();
        } );
        GameObject close = Make_Button( "Close" , ranking , () => director.Close_UI_Event( ranking ) );
        Make_Selection( ranking , close );
    }

    // Player_Director comes before Block_Director, whose Start reads the player's start position.
    static void Build_GamePlay()
    {
        Add<EventSystem>( Make( "EventSystem" ) );
        GameObject camera = Make( "Main Camera" );
        camera.transform.position = new Vector3( 0 , 0 , -10 );
        Add<Camera>( camera ).orthographicSize = 5;
        Make_Rect( "Canvas" , 1024 , 768 );
        Make_Rect( "UI_Space" , 256 , 768 );
        Make_Fade_Overlay();
        Button_Director director = Make_Button_Director();

        Add<AudioSource>( Make( "Sound_Director" ) ).clip = new AudioClip( "bgm" , 60 );

        // Its row is the ground line, near the top of the screen.
        GameObject player = Make( "Player_Director" );
        player.transform.position = new Vector3( 0 , 3.5f , 0 );
        Add<Player_Director>( player , ( "power_charge_SE" , Clip( "power_charge" ) ) , ( "footsteps_SE" , Clip( "footsteps" ) ) ,
            ( "hit_block_SE" , Clip( "hit_block" ) ) , ( "break_block_SE" , Clip( "break_block" ) ) , ( "hit_unbreakable_block_SE" , Clip( "hit_unbreakable_block" ) ) );
        Animator player_anim = Add<Animator>( player );
        Add<AudioSource>( player );
        Add<ParticleSystem>( Make( "Player" , player ) );

        Add<Block_Director>( Make( "Block_Director" ) ,
            ( "fence" , Make_Block_Prefab( "Fence" , 100 , 1 ) ) ,
            ( "surface_block" , Make_Block_Prefab( "Surface_Block" , 1 , 1 ) ) ,
            ( "unbreakable_block" , Make_Block_Prefab( "Unbreakable_Block" , 100 , 1 ) ) ,
            ( "field_blocks" , new[] { Make_Block_Prefab( "Soil" , 1 , 10 ) , Make_Block_Prefab( "Stone" , 3 , 3 ) , Make_Block_Prefab( "Hard_Rock" , 5 , 1 ) } ) );

        GameObject background = Make( "BackGround_Director" );
        GameObject onground = Make( "Onground" , background );
        onground.AddComponent<SpriteRenderer>().sprite_size = new Vector2( 13.4f , 10 );
        GameObject underground = Make( "Underground1" , background );
        underground.transform.position = new Vector3( 0 , -10 , 0 );
        SpriteRenderer underground_sprite = underground.AddComponent<SpriteRenderer>();
        underground_sprite.sprite_size = new Vector2( 13.4f , 10 );
        underground_sprite.sharedMaterial = new Material( "Underground1" );
        Add<BackGround_Director>( background , ( "onground" , onground ) , ( "underground1" , underground ) , ( "back_change_floor" , new[] { 10 } ) );

        Animator shovel_anim = Add<Animator>( Make( "Shovel_UI" ) );
        Make( "Shovel_Back_Circle" );
        // The clip ends, at the tempo's speed, just after its beat's input window has closed.
        GameObject beat_circle = Engine.Prefab( "Beat_Circle" );
        Add<Beat_Circle>( beat_circle );
        Animator circle_anim = Add<Animator>( beat_circle );
        circle_anim.clip_length = 1.3f;
        circle_anim.clip_end_event = "Destroy_Myself";

        GameObject arrow = Make( "Arrow_Key" );
        Add<Arrow_Key>( arrow , ( "wrong_input_SE" , Clip( "wrong_input" ) ) );
        Animator arrow_anim = Add<Animator>( arrow );
        Add<AudioSource>( arrow );

        Text remain_beat = Make_Text( "Remain_Beat" , null );
        Animator remain_beat_anim = Add<Animator>( remain_beat.gameObject );
        Make_Text( "Floor" , null );
        Text combo = Make_Text( "Combo" , null );
        Animator combo_anim = Add<Animator>( combo.gameObject );
        Text countdown = Make_Text( "Countdown" , null );
        countdown.gameObject.SetActive( false );

        Game_Director game_director = null;
        GameObject popup = null;
        GameObject pause = Make( "Pause_UI" , null , false );
        GameObject resume = Make_Button( "Resume" , pause , () => game_director.Beat_Resume() );
        Make_Button( "Title" , pause , () => director.Show_UI_Event( popup ) );
        popup = Make( "Popup_UI" , pause , false );
        Make_Button( "Yes" , popup , director.Go_Title_Event );
        Make_Selection( popup , Make_Button( "No" , popup , () => director.Close_UI_Event( popup ) ) );
        Add<Pause_UI>( pause ).popup_UI = popup;
        Make_Selection( pause , resume );

        GameObject game_end = Make( "Game_End_UI" , null , false );
        Add<Animator>( game_end ).clip_length = 1.0f; // Drop_Down
        Text result_score = Make_Text( "Result_Score" , game_end );
        GameObject ranked_popup = Make( "Ranked_Popup" , game_end , false );
        Make_Text( "Text" , ranked_popup );
        GameObject retry = Make_Button( "Retry" , game_end , director.Start_Game_Event );
        Make_Button( "Title" , game_end , director.Go_Title_Event );
        Make_Selection( game_end , retry );

        GameObject game = Make( "Game_Director" );
        game_director = Add<Game_Director>( game , ( "metronome" , Clip( "metronome" ) ) , ( "beat_circle" , beat_circle ) ,
            ( "stop_animations" , new[] { player_anim , shovel_anim , arrow_anim , remain_beat_anim , combo_anim } ) ,
            ( "countdown" , countdown.gameObject ) , ( "pause_UI" , pause ) );
        Add<Simple_Coordinate>( game );
        Add<Status_Director>( game , ( "remain_beat_anim" , remain_beat_anim ) , ( "combo_anim" , combo_anim ) ,
            ( "game_end_UI" , game_end ) , ( "result_score_text" , result_score ) , ( "ranked_popup" , ranked_popup ) ,
            ( "game_end_SE" , Clip( "game_end" ) ) , ( "show_score_SE" , Clip( "show_score" ) ) , ( "ranked_SE" , Clip( "ranked" ) ) );
        Add<AudioSource>( game );

        GameObject debug = Make( "Debug_UI" );
        Make_Text( "UI_Text" , debug );
        Add<Debug_UI>( debug );
    }

    // The fade overlay; a copy met in a later scene destroys itself.
    static void Make_Fade_Overlay()
    {
        GameObject overlay = Make( "Fade_Canvas" );
        GameObject image = Make( "Fade_Image" , overlay );
        Add<Image>( image );
        Add<Transition>( image , ( "_fadeIn" , new Material( "Fade_In" ) ) , ( "_fadeOut" , new Material( "Fade_Out" ) ) , ( "parent_object" , overlay ) );
    }

    static Button_Director Make_Button_Director()
    {
        GameObject director = Make( "Button_Director" );
        Add<AudioSource>( director );
        return Add<Button_Director>( director , ( "click_simple_button_SE" , Clip( "click_simple_button" ) ) ,
            ( "click_scene_button_SE" , Clip( "click_scene_button" ) ) , ( "click_delete_button_SE" , Clip( "click_delete_button" ) ) );
    }

    static GameObject Make_Block_Prefab( string name , int durability , int pop_rate )
    {
        GameObject block = Engine.Prefab( name );
        block.AddComponent<SpriteRenderer>().sprite_size = new Vector2( 4 , 4 ); // block_scale 0.25 makes it 1×1
        block.AddComponent<Animator>();
        Add<Block>( block , ( "max_durability" , durability ) , ( "pop_rate" , pop_rate ) );
        Make( "crack_mask" , block );
        return block;
    }

    static void Make_Selection( GameObject panel , GameObject first_button )
    {
        Add<AudioSource>( panel );
        Add<Selected_Button>( panel , ( "first_button" , first_button ) , ( "focus_move_SE" , Clip( "focus_move" ) ) );
    }

    static GameObject Make( string name , GameObject parent = null , bool active = true )
    {
        GameObject made = new GameObject( name );
        if( parent != null ) made.transform.SetParent( parent.transform , false );
        made.SetActive( active );
        return made;
    }

    static void Make_Rect( string name , float width , float height ) => Make( name ).AddComponent<RectTransform>().sizeDelta = new Vector2( width , height );

    static GameObject Make_Button( string name , GameObject parent , UnityAction click )
    {
        GameObject button = Make( name , parent );
        Add<Button>( button ).onClick.AddListener( click );
        return button;
    }

    static Text Make_Text( string name , GameObject parent ) => Add<Text>( Make( name , parent ) );

    /// <summary>
    /// Every clip made here lasts half a second, whatever the sound; a real clip's length comes
    /// from its audio asset.
    /// </summary>
    static AudioClip Clip( string name ) => new AudioClip( name , 0.5f );

    /// <summary>Adds the component and sets its serialized fields by name.</summary>
    static T Add<T>( GameObject target , params (string field, object value)[] fields ) where T : Component, new()
    {
        T component = target.AddComponent<T>();
        foreach( (string field, object value) in fields )
        {
            // A name with no matching field makes GetField give null, so this line throws. Private
            // fields declared on a base class of T are not found. Unity's serializer sets
            // inherited private serialized fields and skips data for a field it does not find.
            typeof( T ).GetField( field , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).SetValue( component , value );
        }
        return component;
    }
}
