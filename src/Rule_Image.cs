/*
 * Rule image that closes itself, with the simple click sound, as soon as any key or mouse button
 * goes down, through Button_Director.Close_UI_Event.
 */
using UnityEngine;

public class Rule_Image : MonoBehaviour
{
    private Button_Director button_director = null;

    private void Start()
    {
        this.button_director = GameObject.Find("Button_Director").GetComponent<Button_Director>();
    }

    private void Update()
    {
        if( Input.anyKeyDown )
        {
            this.button_director.Close_UI_Event( this.gameObject );
        }
    }
}
