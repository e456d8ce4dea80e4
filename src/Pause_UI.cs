/*
 * Lets Escape end the pause by calling Game_Director.Beat_Resume, but only while popup_UI is not
 * itself active, so Escape is ignored while that popup is shown.
 */
using UnityEngine;

public class Pause_UI : MonoBehaviour
{
    private Game_Director game_director = null;
    public GameObject popup_UI = default!;

    private void Start()
    {
        this.game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
    }

    private void Update()
    {
        if( Input.GetKeyDown( KeyCode.Escape ) && ! this.popup_UI.activeSelf )
        {
            this.game_director.Beat_Resume();
        }
    }
}
