/*
 * Tracks the run's remaining beats, combo and floor reached, keeps their HUD texts in step, and
 * runs the end-of-game sequence. Other scripts change the counters through the public methods.
 * Once remain_beat is at zero, Check_Game_End pauses the game, stores the score through
 * Save_Manager and shows the result panel. A coroutine then waits for the panel animation to
 * finish before announcing a ranking place or just playing the score sound. Every fourth combo
 * step charges the player's power, and any other step resets it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Status_Director : MonoBehaviour
{
    private Game_Director game_director = null;
    private Player_Director player_director = null;

    [SerializeField] private float remain_beat = 60.0f;
    [SerializeField] private float climax_power = 5.0f; // 残り何回でクライマックス演出のないようかを指定する
    private int combo_count = 0;
    private int now_floor = 0;
    public int Now_Floor
    {
        get { return this.now_floor; }
        private set { this.now_floor = value; }
    }

    private Text remain_beat_text = null;
    private Text floor_text = null;
    private Text combo_text = null;

    [SerializeField] private Animator remain_beat_anim  = default!;
    [SerializeField] private Animator combo_anim        = default!;

    [SerializeField] private GameObject game_end_UI             = default!;
    [SerializeField] private Text result_score_text             = default!;
    [SerializeField] private GameObject ranked_popup            = default!;
    private Animator game_end_ui_anim                           = null;

    private AudioSource audiosource     = null;
    [SerializeField] private AudioClip game_end_SE      = default!;
    [SerializeField] private AudioClip show_score_SE    = default!;
    [SerializeField] private AudioClip ranked_SE        = default!;
    
    /// <summary>
    /// 1-based place from Check_PlayScore_Overwrite, or 0 when the score did not rank; the
    /// coroutine reads it.
    /// </summary>
    private int ranking;
    /// <summary>
    /// Created along with the component, so the save file is loaded, or created, at that point.
    /// </summary>
    private Save_Manager save_manager = new Save_Manager();

    // Start is called before the first frame update
    void Start()
    {
        this.game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
        this.player_director = GameObject.Find("Player_Director").GetComponent<Player_Director>();

        this.remain_beat_text = GameObject.Find("Remain_Beat").GetComponent<Text>();
        this.floor_text = GameObject.Find("Floor").GetComponent<Text>();
        this.combo_text = GameObject.Find("Combo").GetComponent<Text>();

        this.audiosource = GetComponent<AudioSource>();

        this.game_end_ui_anim = this.game_end_UI.GetComponent<Animator>();
        // Both end panels start hidden until Game_End_Process shows them.
        this.game_end_UI.SetActive( false );
        this.ranked_popup.SetActive( false );

        this.Update_UI_Text();

        // Dividing by Tempo ties the HUD animation speed to it; for example, a Tempo of 0.5 makes
        // them run twice as fast.
        this.remain_beat_anim.speed    /= this.game_director.Tempo; // BPM = 60
        this.combo_anim.speed          /= this.game_director.Tempo; // BPM = 60
    }

    public void Update_UI_Text()
    {
        this.remain_beat_text.text = "残ビート\n" + this.remain_beat ;
        this.floor_text.text = "フロア\n" + this.now_floor ;
        this.combo_text.text = "コンボ\n" + this.combo_count ;
    }

    public void Check_Game_End()
    {
        // Uses <= so a count that has gone below zero still ends the game.
        if( this.remain_beat <= 0.0f )
        {
            this.Game_End_Process();
        }
    }

    private void Game_End_Process()
    {
        this.game_director.Pause_Start();
        
        // Refreshes all three HUD texts, which also drops the highlight markup on the remaining
        // beats.
        this.Update_UI_Text();
        this.result_score_text.text = this.now_floor + "<size=30><color=#323232>階！</color></size>";
        
        SaveData.PlayScore playscore= new SaveData.PlayScore
        {
            date       = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm"),
            floorscore = this.now_floor
        };
        // playscore is changed by the swaps inside, so afterwards it no longer holds this run's
        // score.
        this.ranking     = this.save_manager.Check_PlayScore_Overwrite( playscore );

        // UI表示
        this.audiosource.PlayOneShot( this.game_end_SE );
        this.game_end_UI.SetActive( true );
        this.game_end_ui_anim.SetTrigger( "Drop_Down" );
        // Started by name, so the coroutine must keep the name Game_End_Coroutine.
        StartCoroutine( "Game_End_Coroutine" ); // 数値更新＋ランキング表示
    }

    private IEnumerator Game_End_Coroutine()
    {
        // Polls every frame until layer 0's current state reports a normalizedTime of at least 1,
        // that is, one full play of it.
        while( 1.0f > this.game_end_ui_anim.GetCurrentAnimatorStateInfo(0).normalizedTime )
        {
            yield return null;
        }

        if( ranking > 0 )
        {
            this.audiosource.PlayOneShot( this.ranked_SE );
            this.ranked_popup.SetActive( true );
            Text text = this.ranked_popup.transform.Find("Text").GetComponent<Text>();
            text.text = ranking + "位にランクイン！";
        }
        else
        {
            this.audiosource.PlayOneShot( this.show_score_SE );
        }
    }

    public void Decrease_Remain_Beat()
    {
        this.remain_beat--;
        // With the defaults of 60 and 5, the highlight starts once 5 beats remain and stays
        // through 0.
        if( this.remain_beat <= this.climax_power )
        {
            this.remain_beat_anim.SetTrigger("Highlight");
            this.remain_beat_text.text = "残ビート\n" + "<size=75><color=#FF3500>" + this.remain_beat + "</color></size>" ;
        }
        else
        {
            this.remain_beat_text.text = "残ビート\n" + this.remain_beat ;
        }
    }

    public void Increase_Combo_Count()
    {
        this.combo_count++;
        // Multiples of 4 (4, 8, 12 and so on) highlight the text and charge power. Every other
        // step resets the power, so a charge lasts only until the next step.
        if( this.combo_count != 0 && this.combo_count % 4 == 0 )
        {
            this.combo_anim.SetTrigger("Highlight");
            this.combo_text.text = "コンボ\n" + "<size=60><color=#FFE65B>" + this.combo_count + "</color></size>" ;
            this.player_director.Power_Charge();
        }
        else
        {
            this.player_director.Power_Reset();
            this.combo_text.text = "コンボ\n" + this.combo_count ;
        }
    }
    public void Reset_Combo_Count()
    {
        // Only the count and its text are reset; player power is left as it is.
        this.combo_count = 0;
        this.combo_text.text = "コンボ\n" + this.combo_count ;
    }

    public void Go_Down_Floor()
    {
        // The floor only grows, by one per call, and its value is the score saved at game end.
        this.now_floor++;
        this.floor_text.text = "フロア\n" + this.now_floor ;
    }
}
