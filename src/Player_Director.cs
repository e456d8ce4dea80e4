/*
 * Turns arrow-key presses into one-cell player actions on the beat. Game_Director calls
 * Input_Action each frame, and Permission_Check applies the beat windows. Check_Move closes the
 * window, looks up the target cell in Block_Director, damages any block there, and plays the
 * matching animation and sound. Left and right move the player itself, while a down step keeps the
 * player still and shifts blocks and background up instead. Every press that reaches Check_Move
 * ends with a power reset, a combo increase and a report to Game_Director.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player_Director : MonoBehaviour
{
    //位置、大きさに関する情報のクラス
	Simple_Coordinate simple_coordinate;
	//プレイヤーの進む場所にブロックがあるか調べるために使う
	Block_Director block_director;
    //背景の背景の動きを管理するクラス
	BackGround_Director background_director;
	//プレイヤー移動の許可を制限するために使う
	Game_Director game_director;
	//何ターン制限を管理するクラスやコンボを着るステイタスに関するクラス
	Status_Director status_director;

    //プレイヤーのパーティクル
	ParticleSystem player_particle;
	ParticleSystem.EmissionModule p_emission;

    //プレイヤーのアニメーション
	Animator player_anim;

    //プレイヤーの始めの位置
	Vector3 start_player_pos;
	public Vector3 Start_Player_Pos
	{
		private set
		{
			start_player_pos = value;
		}
		get
		{
			return start_player_pos;
		}
	}

    //プレイヤーの動き
	int move_distance = 1;

    //プレイヤーのSE
	AudioSource audiosource;
	[SerializeField]
	AudioClip power_charge_SE;
	[SerializeField]
	AudioClip footsteps_SE;
	[SerializeField]
	AudioClip hit_block_SE;
	[SerializeField]
	AudioClip break_block_SE;
	[SerializeField]
	AudioClip hit_unbreakable_block_SE;

    //プレイヤーの向いている向き。右下左に使われる
	string player_direction = "left";

    //プレイヤーの攻撃力
	int player_power = 1;
	[SerializeField]
	int comno_power_up = 2;

	public string Player_Direction
	{
		get
		{
			return player_direction;
		}
		set
		{
			player_direction = value;
		}
	}


	void Start ()
	{
		block_director = GameObject.Find("Block_Director").GetComponent<Block_Director>();
		background_director = GameObject.Find("BackGround_Director").GetComponent<BackGround_Director>();
		game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
		status_director = GameObject.Find("Game_Director").GetComponent<Status_Director>();
		simple_coordinate = GameObject.Find("Game_Director").GetComponent<Simple_Coordinate>();
		audiosource= GetComponent<AudioSource>();
        player_particle = transform.Find("Player").GetComponent<ParticleSystem>();
		player_anim = GetComponent<Animator>();
		
		//プレイヤーの初期位置
		transform.position = new Vector3(-game_director.UI_World_Size.x / 2, transform.position.y, transform.position.z);
		// The player starts half the UI width left of the origin, and Start_Player_Pos keeps that
		// position for Block_Director.
		start_player_pos = transform.position;
		player_anim.speed /= game_director.Tempo;//プレイヤーの一歩をテンポ一撃分の時間に合わせている
		ParticleSystem.MainModule particle_main = player_particle.main;
		// Particles are sped up by the same tempo factor as the animator.
		particle_main.simulationSpeed /= game_director.Tempo;
		p_emission = player_particle.emission;
		StartCoroutine(Particle_Initialize());

        
	}
	

	public void Input_Action()
	{
		if (!Permission_Check())
		{
			return;
		}

		// With &&, Check_Move runs only for a pressed key, and the else-if chain handles at most
		// one direction per frame.
		if (Input.GetKeyDown(KeyCode.RightArrow) && Check_Move(new Vector3(move_distance, 0, 0)))
		{
            //プレイヤーの移動の間フラグを下しているからできる
			Move_LR_Process(new Vector3(move_distance, 0, 0));
		}

		else if (Input.GetKeyDown(KeyCode.LeftArrow) && Check_Move(new Vector3(-move_distance, 0, 0)))
		{
			Move_LR_Process(new Vector3(-move_distance, 0, 0));
		}

		else if (Input.GetKeyDown(KeyCode.DownArrow) && Check_Move(new Vector3(0, -move_distance, 0)))
		{
			Move_Down_Process(new Vector3(0, -move_distance, 0));
		}

		
		// Move_Permission was true when Permission_Check passed, so it is false here only if
		// Check_Move ran this frame, even for a blocked move.
		if (!game_director.Move_Permission)
		{
			// The reset comes after the hit, so charged power applies to this one press only.
			Power_Reset();
			status_director.Increase_Combo_Count();
			game_director.Player_Input_Process();
		}
	}

	//パーティクルからの火花をなくす
	IEnumerator Particle_Initialize()
	{
		p_emission.enabled = false;
		Particle_Play();
		yield return null;
		p_emission.enabled = true;
	}

	bool Check_Move(Vector3 move_direction)
	{
        //移動の処理が始まったのでプレイヤーの入力を禁止する。
		game_director.Move_Permission = false;

		// The window was closed just above, before any result is known, so a blocked hit still
		// uses up the beat.
		Vector3 player_simple_pos = simple_coordinate.Pos_To_SimplePos(transform.position);
		Vector3 block_hash_key = player_simple_pos + move_direction;
		// Truncation and z 1 make the key match the keys Make_Block stores.
		block_hash_key = new Vector3((int)block_hash_key.x, (int)block_hash_key.y, 1);

        //ブロックがあるか調べる
		GameObject near_block; 
		if ((near_block = block_director.Search_Block(block_hash_key)))//ブロックがある場合
		{
			Block block_var = near_block.GetComponent<Block>();
			
			// Damaged is true only when this hit removed the block, so the player may step into
			// the freed cell.
			bool result = block_var.Damaged(player_power);

			if (result)//ブロックの破壊が成功した場合
			{
				Move_Animation(move_direction,"break");

				audiosource.PlayOneShot(break_block_SE);
				return true;
			}

            //破壊に失敗した場合
			Move_Animation(move_direction, "unbreak");
			// The hit sound tells ordinary blocks apart from those at or above the unbreakable
			// durability.
			if (block_var.Durability < block_director.Unbreakable_Durability)
			{
				audiosource.PlayOneShot(hit_block_SE);
			}
			else
			{
				audiosource.PlayOneShot(hit_unbreakable_block_SE);
			}
			return false;

			
		}
		else//ブロックがない場合
		{
			Move_Animation(move_direction,"noblock");

			audiosource.PlayOneShot(footsteps_SE);
			return true;
		}

	}

	//左右移動の処理
	void Move_LR_Process(Vector3 move_direction)
	{
		// Left and right steps move the player on screen while the grid stays put.
		Vector3 move_pos = simple_coordinate.SimplePos_To_MovePos(move_direction);
		transform.position += move_pos;
	}

    //下方向移動の処理
	void Move_Down_Process(Vector3 move_direction)
	{
        //横方向は変更しない。移動は数値を上がらせるように管理しているがblock_directorは下方向の変位は負の値に変更する。Blockをプレイヤー位置を原点とした座標の負の方向に下げるので。
		block_director.Move_Blocks(new Vector3(move_direction.x, -move_direction.y, move_direction.z));
		// The background reads Now_Floor before Go_Down_Floor is called.
		background_director.Move(-move_direction.y);
		status_director.Go_Down_Floor();
	}

    /// <summary>
    /// orderが壊せたかどうか
	/// 移動量があるか0か
	/// により４種類のアニメーションを予定
    /// </summary>
	void Move_Animation(Vector3 move_direction, string order)
	{
		// Only a failed hit uses attack triggers; a break or an empty cell plays a step. Each case
		// records player_direction for Period_Animation.
		if (order == "unbreak")
		{
			if (move_direction.x > 0)
			{
				player_direction = "right";
				player_anim.SetTrigger("AttackRightTrigger");
			}
			else if (move_direction.x < 0)
			{
				player_direction = "left";
				player_anim.SetTrigger("AttackLeftTrigger");
			}
			else if (move_direction.y < 0)
			{
				player_direction = "under";
				player_anim.SetTrigger("AttackUnderTrigger");
			}
		}
		else
		{
			if (move_direction.x > 0)
			{
				player_direction = "right";
				player_anim.SetTrigger("StepRight");
			}
			else if (move_direction.x < 0)
			{
				player_direction = "left";
				player_anim.SetTrigger("StepLeft");
			}
			else if (move_direction.y < 0)
			{
				player_direction = "under";
				player_anim.SetTrigger("StepUnder");
			}
		}
	}

	//入力が無効とする条件
	bool Permission_Check()
	{
		if (game_director.Pause)
		{
			return false;
		}
		if (!game_director.Move_Permission)
		{
            // Outside the move window, the first arrow press inside the wrong-input window sets
            // Wrong_Input_Flag, resets the combo and reports once; later presses are ignored.
            if (game_director.Wrong_Input_Permission)
            {
                if (Input.GetKeyDown(KeyCode.RightArrow) 
                    || Input.GetKeyDown(KeyCode.LeftArrow) 
                    || Input.GetKeyDown(KeyCode.DownArrow))
                {
                    if (!game_director.Wrong_Input_Flag)
                    {
                        game_director.Wrong_Input_Flag = true;
                        status_director.Reset_Combo_Count();
                        game_director.Player_Input_Process();
                    }
                }
            }
			return false;
		}

		// A wrong press earlier in the beat also refuses input here.
		if (game_director.Wrong_Input_Flag)
		{
			return false;
		}

        return true;	
	}

    //ターンごとに身体が上下に動くアニメーションを実行
	public void Period_Animation()
	{
		// Repeats the step for the last direction; player_direction starts as left.
		if (player_direction == "right")
		{
			player_anim.SetTrigger("StepRight");
		}
		else if (player_direction == "left")
		{
			player_anim.SetTrigger("StepLeft");
		}
		else if (player_direction == "under")
		{
			player_anim.SetTrigger("StepUnder");
		}
        else
        {
			player_anim.SetTrigger("No_Move");

        }
	}

	//コンボを繋げた時の処理
	public void Power_Charge()
	{
		// Power grows by comno_power_up on each call until Power_Reset sets it back to 1.
		player_power += comno_power_up;
		audiosource.PlayOneShot(power_charge_SE);//パワーアップのsePを出力
		Particle_Play();
	}

	//ターンを終了して入力した時にパワーアップ値を元に戻す
	public void Power_Reset()
	{
		player_power = 1;
	}

    //以下パーティクル管理メソッド

	public void Particle_Play()
	{
		player_particle.Play();
	}
	public void Particle_Pause()
	{
		player_particle.Pause();
	}

	public void Particle_Stop()
	{
		player_particle.Stop();
	}

	public void Particle_UnPause()
	{
		// As in Particle_Initialize, emission stays off for one frame after Play so that resuming
		// gives no fresh burst.
		StartCoroutine(Particle_Initialize());
	}
}
