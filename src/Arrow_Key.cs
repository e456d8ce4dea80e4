/*
 * Gives feedback on the arrow keys during play. On a right, left or down key press it reads the
 * shared Game_Director flags and sets an Animator trigger, and it also plays an error sound when
 * the press falls outside the allowed window. There is no Update here, so Input_Action runs only
 * when some other code calls it.
 */
using UnityEngine;

public class Arrow_Key : MonoBehaviour
{
    private Game_Director game_director = null;
    private Animator arrow_key_anim = null;
    private AudioSource audiosource = null;

    [SerializeField] private AudioClip wrong_input_SE = default;

    private void Start()
    {
        this.game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
        this.arrow_key_anim = GetComponent<Animator>();
        this.audiosource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Only one key is handled per call, checked in the order right, left, down, so a frame with
    /// two of them pressed gives feedback only for the first. Each trigger name is built from the
    /// direction and the outcome, so the Animator is expected to define all nine names.
    /// </summary>
    public void Input_Action()
    {
        // While paused, no feedback is given at all, not even the error sound.
        if( this.game_director.Pause )
        {
            return;
        }

        if( Input.GetKeyDown( KeyCode.RightArrow ) )
        {
            // A false Move_Permission means the press was outside the timing window, so the error
            // sound and the Wrong trigger are used.
            if( ! this.game_director.Move_Permission )
            {
                this.audiosource.PlayOneShot( this.wrong_input_SE );
                arrow_key_anim.SetTrigger( "Right_Wrong_Input" );
            }
            else
            {
                // Inside the window, Pass_Middle_Timing chooses between the on-time trigger and
                // the Late trigger.
                if( ! this.game_director.Pass_Middle_Timing )
                {
                    arrow_key_anim.SetTrigger( "Right_Input" );
                }
                else
                {
                    arrow_key_anim.SetTrigger( "Right_Late_Input" );
                }
            }
        }
        else if( Input.GetKeyDown( KeyCode.LeftArrow ) )
        {
            if( ! this.game_director.Move_Permission )
            {
                this.audiosource.PlayOneShot( this.wrong_input_SE );
                arrow_key_anim.SetTrigger( "Left_Wrong_Input" );
            }
            else
            {
                if( ! this.game_director.Pass_Middle_Timing )
                {
                    arrow_key_anim.SetTrigger( "Left_Input" );
                }
                else
                {
                    arrow_key_anim.SetTrigger( "Left_Late_Input" );
                }
            }
        }
        else if( Input.GetKeyDown( KeyCode.DownArrow ) )
        {
            if( ! this.game_director.Move_Permission )
            {
                this.audiosource.PlayOneShot( this.wrong_input_SE );
                arrow_key_anim.SetTrigger( "Down_Wrong_Input" );
            }
            else
            {
                if( ! this.game_director.Pass_Middle_Timing )
                {
                    arrow_key_anim.SetTrigger( "Down_Input" );
                }
                else
                {
                    arrow_key_anim.SetTrigger( "Down_Late_Input" );
                }
            }
        }
    }
}
