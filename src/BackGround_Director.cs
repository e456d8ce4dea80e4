/*
 * Scrolls the background layers as the player digs down, driven by Move on each downward step.
 * Each call first advances the middle layer index when the current floor appears in
 * back_change_floor. It then moves the top layer until its lower edge is above half the screen's
 * world height, and destroys it at that point. Last, it scrolls the middle layer by position until
 * its y reaches 0 and by texture offset after that.
 */
using UnityEngine;

public class BackGround_Director : MonoBehaviour
{
	Game_Director game_director;
	Status_Director status_director;
	Simple_Coordinate simple_coordinate;

	GameObject[] background_type;
	int up_delete_num;
	int center_stop_num = 1;

	[SerializeField]
	GameObject onground;
	[SerializeField]
	GameObject underground1;
	[SerializeField]
	int[] back_change_floor;
	bool up_delete_flag = true;

	void Start()
	{
		// The order is fixed: index 0 starts as the top layer and index 1 as the middle one.
		background_type = new GameObject[2] { onground, underground1 };
		game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
		status_director = GameObject.Find("Game_Director").GetComponent<Status_Director>();
		simple_coordinate = GameObject.Find("Game_Director").GetComponent<Simple_Coordinate>();
	}

	public void Move(float y)
	{
		y = simple_coordinate.SimpleNum_To_MoveNum(y);

		int match_num = System.Array.IndexOf(back_change_floor, status_director.Now_Floor);
		// The middle index only advances while another layer exists after it.
		if(0<=match_num && center_stop_num+1<background_type.Length)
		{
			if(!up_delete_flag)
			{
				up_delete_flag = true;
			}

			++center_stop_num;
		}

		if (up_delete_flag)
		{
			if (background_type[up_delete_num].transform.position.y - background_type[up_delete_num].GetComponent<SpriteRenderer>().bounds.size.y / 2
				<= game_director.Screen_World_Size.y/2)
			{
				background_type[up_delete_num].transform.Translate(0, y, 0);
			}
			else
			{
				Destroy(background_type[up_delete_num]);
				up_delete_flag = false;
				if (up_delete_num + 2 < background_type.Length)
				{
					up_delete_num++;
				}
			}

		}

		Center_Background_Process(y);
	}

	void Center_Background_Process(float y)
	{
		if(background_type[center_stop_num].transform.position.y<0)
		{
			background_type[center_stop_num].transform.position += new Vector3(0.0f, y, 0.0f);
		}
		else
		{
			float offset_y=y;
			// Shrinks the step into the unit range, so 2.5 becomes 0.25.
			while(offset_y>1)
			{
				offset_y /= 10;
			}
			offset_y -= background_type[center_stop_num].GetComponent<Renderer>().sharedMaterial.mainTextureOffset.y;
			// With a step of 0.25 and a current offset of -0.25, offset_y is 0.5 and the new
			// offset is -0.5. The write goes to sharedMaterial, so every renderer using that
			// material shifts too.
			if(offset_y<=1)
			{
				//マテリアルオフセット
				offset_y -= Mathf.Floor(offset_y);
			}
			background_type[center_stop_num].GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0, -offset_y));
		}
	}

}
