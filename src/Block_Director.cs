/*
 * Builds and tracks the dig blocks on a cell grid whose keys come from Simple_Coordinate, with x
 * centred on 0 and rows running to negative y. Start sizes the grid from the screen, groups the
 * hidden-resource prefabs by pop rate, and lays out a fence row, a surface row and random rows
 * below. Each downward step then shifts every block up one cell, destroys those past the upper
 * limit and adds a fresh random row at the bottom. block_table is the lookup used for player moves
 * and for destruction, and every block placed here goes through Make_Block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block_Director : MonoBehaviour
{

    //プレイヤーディレクター
	Player_Director player_director;

    //ゲームディレクター
	Game_Director game_director;

    //位置、大きさに関する情報のクラス
	Simple_Coordinate simple_coordinate;

	//フェンスプレファブ
	[SerializeField]
	GameObject fence;
	//地面ブロックプレファブ
	[SerializeField]
	GameObject surface_block;
	//破壊不能ブロックプレファブ
	[SerializeField]
	GameObject unbreakable_block;
	//隠し資源ブロックプレファブリスト
	[SerializeField]
	GameObject[] field_blocks;

	[SerializeField]
	float block_scale = 0.25f;

	//破壊できないブロックの耐久値
	float unbreakable_durability = 100.0f;
	public float Unbreakable_Durability
	{
		get
		{
			return unbreakable_durability;
		}
		private set
		{
			unbreakable_durability = value;
		}
	}

	//表示される最小単位のブロックのサイズ（地面ブロック等）
	Vector3 block_world_size;
	public Vector3 Block_World_Size
	{
		get
		{
			return block_world_size;
		}
		private set
		{
			block_world_size = value;
		}
	}

	int sum_pop_rate = 0;//隠し資源ブロックのポップ率の合計
	int field_block_list_length = 0;//隠し資源ブロックのポップ率のリストの長さ
	int horizontal_block_num;//横向きのブロックの数
	int start_vertical_block_num;//ゲームを始める際に対象物で表示される縦向きのブロックの数

	//キーにポップ率、valueにブロックをキーとするポップ率ごとのブロックのリスト
	SortedList<int, List<GameObject>> field_blocks_list = new SortedList<int, List<GameObject>>();
	//今画面に表示されている全てのブロックを順路範囲の表示要素とインデックスを使ってハッシュテーブル化(キー(x座標,y座標)：値(ブロックオブジェクト))
	Dictionary<Vector3, GameObject> block_table = new Dictionary<Vector3, GameObject>();
	//下方方向への移動限界量
	int positive_vertical_limit_length;

	//ブロックのアニメーションスピード
	float block_anim_speed = 1;

	void Start()
	{
		
		game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
		simple_coordinate = GameObject.Find("Game_Director").GetComponent<Simple_Coordinate>();
		player_director = GameObject.Find("Player_Director").GetComponent<Player_Director>();

        //地面ブロックの小数表記の拡大縮小値を格納
		surface_block.GetComponent<Transform>().localScale = new Vector2(block_scale, block_scale);

		// Read after the prefab is scaled above, so the size matches the instances Make_Block
		// places.
		block_world_size = surface_block.GetComponent<SpriteRenderer>().bounds.size;//地面ブロックの大きさを取得

		block_anim_speed = surface_block.GetComponent<Animator>().speed;

        //地面ブロックの横方向の数を計算
		horizontal_block_num = (int)Mathf.Ceil(
			(game_director.Screen_World_Size.x-game_director.UI_World_Size.x) / block_world_size.x);

        //地面ブロックの横方向の数が奇数になるように調整
		if (horizontal_block_num % 2 == 0)
		{
			// An odd count leaves a middle column at offset 0; with 7 columns, the offsets run
			// from -3 to 3.
			horizontal_block_num++;
		}

        //画面内に出力される地面ブロックの縦方向の数を計算
		start_vertical_block_num = (int)((-block_world_size.y + game_director.Screen_World_Size.y) / block_world_size.x) + 1;

		//下方向への移動限界量を計算
		positive_vertical_limit_length = (int)((block_world_size.y + game_director.Screen_World_Size.y / 2) - player_director.Start_Player_Pos.y);

		//隠し資源ブロックの配列からポップ率ごとに分割した連想配列を生成
		foreach (var block_obj in field_blocks)
		{
			// Each distinct rate adds to sum_pop_rate only once, so a group's chance scales with
			// its rate and not with how many prefabs share it. SortedList keeps the keys
			// ascending.
			if (!field_blocks_list.ContainsKey(block_obj.GetComponent<Block>().Pop_Rate))
			{
				field_blocks_list[block_obj.GetComponent<Block>().Pop_Rate] = new List<GameObject>();
				sum_pop_rate += block_obj.GetComponent<Block>().Pop_Rate;
			}
			field_blocks_list[block_obj.GetComponent<Block>().Pop_Rate].Add(block_obj);
		}

		field_block_list_length = field_blocks_list.Count;

		//ブロックの生成
		for (float y = 0; y >= -start_vertical_block_num; y--)
		{
			// Row 0 holds only the two edge fences, and row -1 holds the surface with unbreakable
			// edges. Every lower row, down to -start_vertical_block_num, is random.
			if (y == 0)
			{
				for (float x = 0; x < horizontal_block_num; x++)
				{
					float offset_x = -horizontal_block_num / 2 + x;

					if(x==0 || x==horizontal_block_num - 1)
					{
						GameObject new_fence_obj = Instantiate(fence);
						Make_Block(new Vector3(offset_x, y, 1), new_fence_obj);
					}
				}
			}
			else if(y==-1)
			{
				for (float x = 0; x < horizontal_block_num; x++)
				{
					GameObject blockobj;
					float offset_x = -horizontal_block_num / 2 + x;

					if (x == 0 || x == horizontal_block_num - 1)
					{
						blockobj = Instantiate(unbreakable_block);
					}
					else
					{
						blockobj = Instantiate(surface_block);
					}
					Make_Block(new Vector3(offset_x, y, 1), blockobj);
				}
			}
			else
			{
				Generate_Block_Line(y);
			}
		}
	}

	//ブロックの横に並んだ列単位で生成するメソッド
	public void Generate_Block_Line(float y)
	{

		for (int x = 0; x < horizontal_block_num; x++)
		{
			GameObject blockobj=unbreakable_block;//初期値として使わないと宣言するために破壊不能ブロックを代入
			float offset_x = -horizontal_block_num / 2 + x;

			//配列に代入する破壊できないブロックは一種類とするため破壊不能ブロックを代入。
			if (x == 0 || x == horizontal_block_num - 1)
			{
				blockobj = unbreakable_block;
			}
			else
			{
				//ガチャを1~ポップ率の合計で実行
				int gacha_rate = Random.Range(0, sum_pop_rate) + 1;
				//ポップ率を足していきガチャ値未満になった段階でそのリストからランダムにブロックを選択
				int sum = 0;
				// The loop walks Keys from highest to lowest and picks from the list of the rate
				// that was summed.
				for (int rate_index = field_block_list_length - 1; rate_index >= 0; rate_index--)
				{
					// With rates 1, 3 and 6 the total is 10. A draw of 7 passes 6, reaches 9 with
					// rate 3, and picks from that group. Integer Random.Range excludes its upper
					// bound, so draws run from 1 to the total.
					sum += field_blocks_list.Keys[rate_index];
					if (sum >= gacha_rate)
					{
						//選ばれた抽選範囲から何番目のblockか決定する
						int num_in_same_rate = Random.Range(0, field_blocks_list.Values[rate_index].Count);

						blockobj = field_blocks_list.Values[rate_index][num_in_same_rate];
						break;
					}
				}
			}

			// Edge columns always get the unbreakable prefab, and that initial value is also kept
			// when no rate group is reached.
			Make_Block(new Vector3(offset_x, y, 1), Instantiate(blockobj));

		}
	}

	//ブロックをintベクトルの位置情報としてシーンにセットするメソッド
	void Make_Block(Vector3 simple_pos,	GameObject block)
	{
		// Keys use z 1, matching what Search_Block and the player's lookup build. A second block
		// at the same key replaces the table entry.
		block.GetComponent<Transform>().localScale = new Vector2(block_scale, block_scale);//地面ブロックの拡大縮小値を格納
		block.transform.SetParent(gameObject.transform, false);
		block.transform.position = simple_coordinate.SimplePos_To_Pos(simple_pos);
		block_table[simple_pos] = block;//ブロックをハッシュテーブルで管理
	}

	//ブロックを消すメソッド
	public void Destroy_Block(GameObject block)
	{
		// The key is rebuilt from the current world position, so it matches only while the block
		// sits where it was last placed. A missing key is logged and the object is still
		// destroyed.
		Vector3 block_hash_key = simple_coordinate.Pos_To_SimplePos(block.transform.position);
		if (block_table.ContainsKey(block_hash_key))
		{
			block_table.Remove(block_hash_key);
		}
		else
		{
			Debug.Log(block_hash_key + "削除したいブロックのハッシュキーが存在しません");
		}
		Destroy(block);
	}

	//ブロックを移動させる
	public void Move_Blocks(Vector3 move_direction)
	{
		//全てのhash値を取得
		List<Vector3> keys = new List<Vector3>(block_table.Keys);
		//一時格納用のobjListを宣言
		Dictionary<Vector3, GameObject> tmp_block_table = new Dictionary<Vector3, GameObject>();

		//hash値を使ってオブジェクトを移動させる
		foreach (Vector3 hash_key in keys)
		{
			// Iterating a copy of the keys lets Destroy_Block remove entries from block_table
			// inside the loop. The player's down step passes (0, 1, 0), so every block rises one
			// cell.
			Vector3 new_pos = block_table[hash_key].transform.position + simple_coordinate.SimplePos_To_MovePos(move_direction);

			Vector3 new_block_hash_key = simple_coordinate.Pos_To_SimplePos(block_table[hash_key].transform.position) + move_direction;
			// Blocks whose new row reaches positive_vertical_limit_length are destroyed. The rest
			// are re-keyed into tmp_block_table, which then replaces block_table.
			if (new_block_hash_key.y< positive_vertical_limit_length)
			{
				block_table[hash_key].transform.position = new_pos;
				tmp_block_table.Add(new_block_hash_key, block_table[hash_key]);
			}
			else
			{
				Destroy_Block(block_table[hash_key]);
			}
		}

		block_table = tmp_block_table;

		// Refills the bottom row at the same depth where the start layout ended.
		Generate_Block_Line(-start_vertical_block_num);//ブロック生成
	}

    //ブロックのアニメーションを再開させる
	public void Start_Blocks_Anim()
	{
		foreach (var block_obj in block_table.Values)
		{
			// Restores the one speed read from the surface prefab in Start, the same for every
			// block.
			block_obj.GetComponent<Animator>().speed = block_anim_speed;
		}
	}

	//ブロックのアニメーションを停止させる
	public void Stop_Blocks_Anim()
	{
		foreach (var block_obj in block_table.Values)
		{
			block_obj.GetComponent<Animator>().speed = 0;
		}
	}

	//任意の座標にブロックが存在するかハッシュテーブル検索する
	public GameObject Search_Block(Vector3 pos)
	{
		// Returns null when no block is registered at that key.
		if (block_table.ContainsKey(pos))
		{
			return block_table[pos];
		}
		else
		{
			return null;
		}
	}
}
