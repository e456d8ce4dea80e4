/*
 * Holds one block's durability, pop rate and crack overlay. Damaged lowers durability per hit,
 * grows the crack mask and asks Block_Director to remove the block once durability reaches zero.
 */
using UnityEngine;

public class Block : MonoBehaviour
{
	[SerializeField]
	int max_durability = 1;
	int durability = 1;
	[SerializeField]
	int pop_rate = 1;

	Block_Director block_director;
	float scale_per_durability = 1;

	Transform crack_mask_transform;
	Animator block_anim;

	public int Max_Durability{
		set{
			max_durability = value;
		}
		get{
			return max_durability;
		}
	}

	public int Durability
	{
		set
		{
			durability = value;
		}
		get
		{
			return durability;
		}
	}
	public int Pop_Rate
	{
		set
		{
			pop_rate = value;
		}
		get
		{
			return pop_rate;
		}
	}

	void Start ()
	{
		block_director = GameObject.Find("Block_Director").GetComponent<Block_Director>();
		block_anim= GetComponent<Animator>();
		crack_mask_transform = transform.Find("crack_mask");
		scale_per_durability = 1f / (max_durability - 1);
		durability = max_durability;
	}
  

	/// <summary>
	/// Blocks at or above the unbreakable durability ignore damage. The result is true only when
	/// this hit destroyed the block.
	/// </summary>
	public bool Damaged(int damage)
	{
		if(durability >= block_director.Unbreakable_Durability)
		{
			return false;
		}

		durability-=damage;
		if(durability <= 0)
		{
			block_director.Destroy_Block(this.gameObject);
            return true;
        }
		else
		{
			Check_Crack();
			block_anim.SetTrigger("Block_Shake");
            return false;
		}
	}

	void Check_Crack()
	{
		// Crack scale rises linearly from 0 at full durability to 1 at durability 1; with max 5
		// each lost point adds 0.25, so durability 3 gives 0.5.
		float change_scale_num = scale_per_durability * (max_durability - durability);
		crack_mask_transform.localScale = new Vector3(change_scale_num, change_scale_num, 1);
	}

}
