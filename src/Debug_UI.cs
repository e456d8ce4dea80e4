/*
 * Debug overlay that rewrites a child UI_Text every frame. It shows the raw axis values, whether
 * any key is held, the Game_Director timing and pause flags, and a frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class Debug_UI : MonoBehaviour
{
    private Text text = null;
    private Game_Director game_director = null;

    private int frameCount;
    private float prevTime;
    private float fps;
    void Start()
    {
        this.text = this.transform.Find("UI_Text").GetComponent<Text>();
        this.game_director = GameObject.Find("Game_Director").GetComponent<Game_Director>();
        frameCount = 0;
        prevTime = 0.0f;
    }
    private void Update()
    {
        // Frames are counted, and the rate is recomputed about every 0.5 s of real time. For
        // example, 30 frames over 0.5 s gives 60.0 fps. Until the first half second has passed,
        // fps stays 0.
        frameCount += 1;
        float time = Time.realtimeSinceStartup - prevTime;

        if( time >= 0.5f )
        {
            fps = frameCount / time;
            frameCount = 0;
            prevTime = Time.realtimeSinceStartup;
        }

        // The text is rebuilt from empty each frame so that old lines do not pile up.
        this.text.text = string.Empty;
        this.text.text += "横：" + Input.GetAxisRaw("Horizontal");
        this.text.text += "\n縦：" + Input.GetAxisRaw("Vertical");
        this.text.text += "\nキー：" + Input.anyKey;
        this.text.text += "\nタイミング：" + this.game_director.Move_Permission;
        this.text.text += "\n一時停止：" + this.game_director.Pause;
        this.text.text += "\nfps：" + fps.ToString("f1");
    }
}
