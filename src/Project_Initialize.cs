/*
 * Sets a fixed windowed resolution from the two public fields when this object awakes.
 */
using UnityEngine;

public class Project_Initialize : MonoBehaviour
{
    //アプリケーションの解像度設定を受けとり、スクリーンサイズを決定する
    public int ScreenWidth = 1024;
    public int ScreenHeight = 768;
	
	//Gameシーンに入る前に1回だけ実行する
	void Awake () {
        Screen.SetResolution(ScreenWidth, ScreenHeight, false);
	}
	
}
