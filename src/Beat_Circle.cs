/*
 * Beat circle that removes itself when told to: it first has Game_Director dequeue its Animator,
 * and only then destroys its own GameObject.
 */
using UnityEngine;

public class Beat_Circle : MonoBehaviour
{
    private Game_Director game_director = null;

    private void Start()
    {
        this.game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
    }

    public void Destroy_Myself()
    {
        this.game_director.Dequeue_Beat_Circles_Anim( this.GetComponent<Animator>() );
        Destroy( this.gameObject );
    }
}
