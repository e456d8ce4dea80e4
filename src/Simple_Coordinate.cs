/*
 * Converts between world positions and a grid counted in blocks. The player's start position is
 * the origin and Block_World_Size gives the cell size in x and y; z passes through unchanged or,
 * into the grid, rounded. Block_Director and Player_Director are found in Awake, so the
 * conversions work from Start onward.
 */
using UnityEngine;

/// <summary>
/// 実際のワールド座標をステージ上で使いやすいシンプルな座標に変更するクラス
/// </summary>
public class Simple_Coordinate : MonoBehaviour
{
    private Block_Director block_director = null;
    private Player_Director player_director = null;

    private void Awake()
    {
        this.block_director = GameObject.Find("Block_Director").GetComponent<Block_Director>();
        this.player_director = GameObject.Find("Player_Director").GetComponent<Player_Director>();
    }

    /// <summary>
    /// Example: with start x 1 and block width 2, world x 6.9 gives (6.9 - 1) / 2 = 2.95, which
    /// rounds to cell 3, so positions snap to the nearest cell.
    /// </summary>
    public Vector3 Pos_To_SimplePos( Vector3 pos ) // ワールド座標系をブロックレイアウトの座標系（シンプル座標系）に変換する
        => new Vector3( 
            Mathf.RoundToInt( ( pos.x - player_director.Start_Player_Pos.x ) / block_director.Block_World_Size.x ) , 
            Mathf.RoundToInt( ( pos.y - player_director.Start_Player_Pos.y ) / block_director.Block_World_Size.y ) , 
            Mathf.RoundToInt( pos.z ) );
    public Vector3 SimplePos_To_Pos( Vector3 simple_pos ) // ブロックレイアウトの座標系（シンプル座標系）をワールド座標系に変換する
        => new Vector3( 
                player_director.Start_Player_Pos.x + simple_pos.x * block_director.Block_World_Size.x , 
                player_director.Start_Player_Pos.y + simple_pos.y * block_director.Block_World_Size.y , 
                simple_pos.z );
    /// <summary>
    /// Unlike SimplePos_To_Pos, this leaves out the start offset and gives a displacement in world
    /// units rather than a position.
    /// </summary>
    public Vector3 SimplePos_To_MovePos( Vector3 simple_pos ) // TransformのPositionを直接変更できるのでルートを共有できるように。ブロックを移動するときに使いやすく
        => new Vector3( 
                simple_pos.x * block_director.Block_World_Size.x , 
                simple_pos.y * block_director.Block_World_Size.y , 
                simple_pos.z );
    /// <summary>
    /// Uses the x block size only.
    /// </summary>
    public float  SimpleNum_To_MoveNum( float x )
        => x * block_director.Block_World_Size.x;
    public Vector2 ScreenToWorldSize( Vector2 size ) {
        // Ratio of screen pixels to canvas units, taken from the Canvas RectTransform width.
        float pixel_rate = Screen.width / GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x;
        // Returns the world point at the screen centre plus the scaled offset, and the Vector3
        // result is narrowed to x and y.
        return Camera.main.ScreenToWorldPoint( new Vector3( Screen.width / 2 + size.x * pixel_rate , Screen.height / 2 + size.y * pixel_rate ) );
    }

}
