/*
 * Runs the beat clock that the rest of the game follows. Beat_Start counts down and starts the
 * BGM, then once per tempo, on fixed-update steps, it spawns a beat circle and opens a short
 * wrong-input window. It then starts Input_Permission, which opens a move window centred on the
 * beat. Player_Director reads and writes the shared flags and reports each press through
 * Player_Input_Process. Pause_Start freezes coroutines, sound and animations, and Beat_Resume
 * restores them after a new countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Game_Director : MonoBehaviour
{
    //ステータス管理クラス
	Status_Director status_director;

	//プレイヤーの管理クラス
	Player_Director player_director;

	//ブロックの管理クラス
	Block_Director block_director;

	//位置、大きさに関する情報のクラス
	Simple_Coordinate simple_coordinate;

    //矢印キーの演出に関するクラス
	Arrow_Key arrow_key;

	//スクリーン全体のワールド座標上の大きさ
	Vector2 screen_world_size;
	//何も表示されていないUI部分のワールド座標上の大きさ
	Vector2 ui_world_size;

	public Vector2 Screen_World_Size
	{
		get
		{
			return screen_world_size;
		}
		private set
		{
			screen_world_size = value;
		}
	}

	public Vector2 UI_World_Size{
		get{
			return ui_world_size;
		}
		private set{
			ui_world_size = value;
		}
	}

    //プレイヤーの移動間隔(秒数)
	[SerializeField]
	float tempo = 0.5f;
	public float Tempo
    {
		get
        {
			return tempo;
        }
		private set
        {
			tempo = value;
        }
    }
	//テンポ管理に使うコルーチンを格納する変数
	IEnumerator beat_coroutine;
	//入力許容時間の管理に使うコルーチンを格納する変数
	IEnumerator input_coroutine;

    //コルーチンが実行中であることを知らせるフラグ
	bool isRunning;
	//プレイヤーが入力をしても良いかどうかを判定するフラグ
	bool move_permission;
	public bool Move_Permission
	{
		get
		{
			return move_permission;
		}
		set
		{
			move_permission = value;
		}
	}

	public bool Wrong_Input_Permission
	{
		get
		{
			return wrong_input_permission;
		}
		set
		{
			wrong_input_permission = value;
		}
	}
	bool wrong_input_permission;
	public bool Wrong_Input_Flag
	{
		get
		{
			return wrong_input_flag;
		}
		set
		{
			wrong_input_flag = value;
		}
	}
	bool wrong_input_flag;
	public bool Pass_Middle_Timing
	{
		get
		{
			return pass_middle_timing;
		}
		set
		{
			pass_middle_timing = value;
		}
	}
	bool pass_middle_timing;

    //アクションミスを許容する時間
	[SerializeField]
	float input_permittion_time = 0.2f;
	[SerializeField]
	float wrong_input_time = 0.1f;

	//メトロノーム用のSE
	[SerializeField]
	AudioClip metronome;

	//メトロノームを視覚化したビートサークルのプレハブ
	[SerializeField]
	GameObject beat_circle;

	Queue<Animator> beat_circles_anim = new Queue<Animator>();
	Dictionary<Animator, float> anim_speed_list = new Dictionary<Animator, float>();
	[SerializeField]
	Animator[] stop_animations;

	//SE管理用のコンポーネント
	AudioSource sound_director;

	//ビートサークルを生成する位置情報
	Transform circle_create_position;
	//下方向に向かうビートに合わせたシャベルUIのアニメーション管理用のコンポーネント
	Animator shovel_UI_anim;

	//何回目のビートか計算する変数
	int beat_count;
	//BGMの時間単位長さ
	float bgm_length;
	//テンポから端数が出た時のための補正閾値
	[SerializeField]
	float bgm_cal_threshold = 0.05f;
	//ビートが止まっているかのフラグ
	bool pause = true;
	public bool Pause
	{
		get
		{
			return pause;
		}
		set
		{
			pause = value;
		}
	}
	//テンポ計測用のタイマー
	float beat_timer;

	//ゲーム開始時の「3、2、1、GO！」を表示するコンポーネント
	[SerializeField]
	GameObject countdown;
	Text countdown_text;
	//ポーズ状態で出力されるUIコンポーネント
	[SerializeField]
	GameObject pause_UI;
	//player_directorのコルーチンを使った処理でpauseを使うと止まってしまうので別にタイマーを用意
	public float player_timer;

	/// <summary>
	/// Screen_World_Size and UI_World_Size are filled in Awake because Block_Director and
	/// Player_Director read them in their own Start.
	/// </summary>
	private void Awake()
	{
		player_director = GameObject.Find("Player_Director").GetComponent<Player_Director>();
		block_director = GameObject.Find("Block_Director").GetComponent<Block_Director>();
		sound_director = GameObject.Find("Sound_Director").GetComponent<AudioSource>();
		shovel_UI_anim = GameObject.Find("Shovel_UI").GetComponent<Animator>();
		arrow_key = GameObject.Find("Arrow_Key").GetComponent<Arrow_Key>();
		simple_coordinate = GetComponent<Simple_Coordinate>();
		status_director = GetComponent<Status_Director>();
		countdown_text = countdown.GetComponent<Text>();
		circle_create_position = GameObject.Find("Shovel_Back_Circle").transform;

		screen_world_size = simple_coordinate.ScreenToWorldSize(new Vector2(Screen.width, Screen.height));
		Vector2 ui_screen_size = GameObject.Find("UI_Space").GetComponent<RectTransform>().sizeDelta;
		ui_world_size = simple_coordinate.ScreenToWorldSize(ui_screen_size);
	}

	void Start()
	{
		pause_UI.SetActive(false);
		countdown.SetActive(false);
		// Dividing by the window length makes a one-second shovel clip last one input window; 0.2
		// s gives five times the speed.
		shovel_UI_anim.speed /= input_permittion_time;
		bgm_length = sound_director.clip.length;
		beat_coroutine = Beat_Start();
		StartCoroutine(beat_coroutine);
	}

	void Update()
	{
		// While paused, neither Escape nor arrow input is read, so the countdown blocks input
		// until GO.
		if (pause)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Pause_Start();
			pause_UI.SetActive(true);
		}

		arrow_key.Input_Action();
		player_director.Input_Action();

		//プレイヤーの移動タイミングのときはアニメーションを実行
		if (player_timer >= tempo)
		{
			if (move_permission)
			{
				player_director.Period_Animation();
			}

			// player_timer is advanced in Beat_Start. Subtracting tempo keeps the remainder, so
			// the step animation stays on the beat grid.
			player_timer -= tempo;
		}
	}

	
    /// <summary>
    /// テンポ作成のためのコルーチン
    /// isRunningフラグで1回tempo※同期完了していないとblockアニメーションは再生中なので正確にtempo秒測定していない
	/// 入力許容時間補正はinput_permittion_time/2で行う
    /// </summary>
	IEnumerator Beat_Start()
	{
		yield return new WaitForSeconds(1);

		yield return Start_Countdown();

		player_director.Period_Animation();

		sound_director.Play();

		while (true)
		{
			// The flag is set for the whole beat and cleared after it.
			if (isRunning)
			{
				yield break;
			}
			isRunning = true;

			beat_timer = 0;
            //絶対1回処理するため
			bool permission_flag = true;
			// Each of these flags lets its threshold fire only once per beat.
			bool wrong_input_permission_flag = true;

			Create_Beat_Circle();

			while (beat_timer < tempo)
			{
				// With tempo 0.5, an input window of 0.2 and wrong_input_time 0.1, presses from
				// 0.3 s count as wrong. The move window opens at 0.4 s and runs 0.1 s past the
				// beat.
				if(beat_timer >= (tempo - input_permittion_time/2 -wrong_input_time) && wrong_input_permission_flag)
				{
					wrong_input_permission_flag = false;
					wrong_input_permission = true;//入力許容は次のビートまで間隔が開いた時消したいからここの位置
				}
				if (beat_timer >= (tempo - input_permittion_time / 2) && permission_flag)
				{
                    wrong_input_permission = false;
					permission_flag = false;
					input_coroutine = Input_Permission();
					StartCoroutine(input_coroutine);
				}
                // Timers advance in fixed-timestep steps, so thresholds are crossed at that
                // granularity, and they stop with this coroutine while paused.
                yield return new WaitForFixedUpdate();
				beat_timer += Time.fixedDeltaTime;
                player_timer += Time.fixedDeltaTime;
			}

			// This runs before beat_count is incremented, with beat_timer near tempo, so the
			// expected audio time is about the end of this beat.
			BGM_Calibration();

			beat_count++;
			GetComponent<AudioSource>().PlayOneShot(metronome);
			isRunning = false;
		}
	}

    /// <summary>
    /// プレイヤー入力処理管理用コルーチン
    /// </summary>
	IEnumerator Input_Permission()
	{
		float permission_timer = 0;
		

		// A wrong press made earlier in this beat keeps the move window closed.
		if (!wrong_input_flag)
		{
			move_permission = true;
		}
        shovel_UI_anim.SetTrigger("Enlarge_Shovel");

        pass_middle_timing = false;

		// The first half ends at the beat; after it, Pass_Middle_Timing marks the late half.
		while(permission_timer <= input_permittion_time / 2)
		{
			yield return new WaitForFixedUpdate();
			permission_timer += Time.fixedDeltaTime;
		}
        
		pass_middle_timing = true;

        while (permission_timer < input_permittion_time)
        {
            yield return new WaitForFixedUpdate();
            permission_timer += Time.fixedDeltaTime;
        }
        
		pass_middle_timing = false;

		// Move_Permission still set here means no press came during the window, so the missed beat
		// resets the combo and uses up a remaining beat.
		if (move_permission && !wrong_input_flag)
		{
			status_director.Reset_Combo_Count();
			status_director.Decrease_Remain_Beat();
		}

		// Clearing both flags closes the window, so a wrong press blocks only one beat.
		move_permission = false;
		wrong_input_flag = false;
        
		status_director.Check_Game_End();			

	}

    //メトロノーム視覚化用のオブジェクトを生成する
	void Create_Beat_Circle()
	{
		GameObject beatobj = Instantiate(beat_circle);
		beatobj.transform.SetParent(circle_create_position, false);
		// Dividing by tempo makes a one-second circle clip span one beat. Circles are queued
		// oldest first for Player_Input_Process.
		beatobj.GetComponent<Animator>().speed /= tempo;
        beat_circles_anim.Enqueue(beatobj.GetComponent<Animator>());
	}

	//ポーズボタンクリック時にポーズさせるためのメソッド
	public void Pause_Start()
	{
		pause = true;
		sound_director.Pause();
		// This also stops Beat_Start and Input_Permission; Resume_Coroutine restarts the same
		// enumerators, which carry on from where they were stopped.
		StopAllCoroutines();
		player_director.Particle_Pause();
		block_director.Stop_Blocks_Anim();
		foreach (var anim in stop_animations)
		{
            //アニメーションごとに速度差があるため辞書にスピードを保存
			anim_speed_list[anim] = anim.speed;
			anim.speed = 0;
		}

		// Beat circles still on screen are frozen the same way, keyed by their own Animator.
		foreach (Transform child in circle_create_position)
		{
			Animator child_anim = child.GetComponent<Animator>();
			anim_speed_list[child_anim] = child_anim.speed;
			child.GetComponent<Animator>().speed = 0;
		}
	}

	//Pause中の再生ボタンクリック時にビートを再開させるためのメソッド
	public void Beat_Resume()
	{
		StartCoroutine(Resume_Coroutine());
	}

	IEnumerator Resume_Coroutine()
    {
		pause_UI.SetActive(false);
		// The countdown runs before anything is restored and sets pause itself, so input stays off
		// until GO.
		yield return Start_Countdown();

		player_director.Particle_UnPause();
		block_director.Start_Blocks_Anim();
		foreach (var anim in stop_animations)
		{
			anim.speed = anim_speed_list[anim];
		}

		//ビートサークルの子生成物を停止前のアニメーション速度に戻す
		foreach (Transform child in circle_create_position)
		{
			Animator child_anim = child.GetComponent<Animator>();
			child.GetComponent<Animator>().speed = anim_speed_list[child_anim];
			// Circle entries are removed here, while stop_animations entries are overwritten on
			// the next pause.
			anim_speed_list.Remove(child_anim);
		}


		pause = false;
		// input_coroutine is null only if no move window has opened yet.
		StartCoroutine(beat_coroutine);
		if (input_coroutine != null)
		{
			StartCoroutine(input_coroutine);
		}
		BGM_Calibration();
		sound_director.UnPause();

	}

	IEnumerator Start_Countdown()
    {
		pause = true;
		countdown.SetActive(true);
		// Shows 3, 2 and 1 one tempo apart, with a metronome tick each, then shows GO!, which
		// End_Countdown_View hides one tempo later.
		for(int i = 3; i >= 0; i--)
        {
			if (i != 0)
			{
				GetComponent<AudioSource>().PlayOneShot(metronome);
				countdown_text.text = i.ToString();
				yield return new WaitForSeconds(tempo);
			}
			else
			{
				countdown_text.text = "GO!";
				pause = false;
			}
			
        }
		StartCoroutine(End_Countdown_View());
        
	}

	IEnumerator End_Countdown_View()
    {
		yield return new WaitForSeconds(tempo);

		countdown.SetActive(false);
	}

    //BGMの端数でずれ込んだ時の差を補正するメソッド
	void BGM_Calibration()
	{
		// beat_count wraps once a full BGM length has passed. With tempo 0.5, beat 10 and
		// beat_timer 0.5, the expected time is 5.5, so an audio time of 5.43 is off by 0.07; that
		// meets the 0.05 threshold, and the clip is seeked.
		if(beat_count*tempo >= bgm_length)
		{
			beat_count = 0;
		}

		if(Mathf.Abs(beat_count*tempo+beat_timer-sound_director.time) >= bgm_cal_threshold)
		{
			sound_director.time = beat_count * tempo + beat_timer;
		}
	}

	//プレイヤーが入力した時に実行する
	public void Player_Input_Process()
	{
		// Every press costs a remaining beat. The oldest queued circle gets a trigger for where
		// the press fell: the wrong-input window, before the beat, or after it.
		status_director.Decrease_Remain_Beat();
		if (wrong_input_permission)
		{
			Animator anim = beat_circles_anim.Dequeue();
			anim.SetTrigger("Wrong_Timing");
		}
        else if (!pass_middle_timing)
        {
			Animator anim = beat_circles_anim.Dequeue();
			anim.SetTrigger("In_Middle_Timing");

		}
		else if (pass_middle_timing)
		{
			Animator anim = beat_circles_anim.Dequeue();
			anim.SetTrigger("Pass_Middle_Timing");
		}
	}

	public void Dequeue_Beat_Circles_Anim(Animator anim)
    {
        // Checks the whole queue, but removes its oldest entry.
        if (beat_circles_anim.Contains(anim))
        {
            beat_circles_anim.Dequeue();
        }

	}
}
