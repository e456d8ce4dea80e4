/*
 * Ranking panel. Each time it is enabled, it reloads the save file and refills one Text per rank.
 * It can also reset the ranking, and it closes itself on Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score_UI : MonoBehaviour
{
    [SerializeField] private Text[] ranking_text = default!;

    private Button_Director button_director = null;
    private Save_Manager save_manager = new Save_Manager();

    private void Start()
    {
        this.button_director = GameObject.Find("Button_Director").GetComponent<Button_Director>();
    }

    private void OnEnable()
    {
        this.save_manager.Load();
        this.Score_Update();
    }

    private void Update()
    {
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            this.button_director.Close_UI_Event( this.gameObject );
        }
    }

    /// <summary>
    /// Rows follow the ranking_text array, so that array must not be longer than the saved lists,
    /// which hold three entries by default.
    /// </summary>
    public void Score_Update()
    {
        for( int i = 0 ; i < this.ranking_text.Length ; i++ )
        {
            this.ranking_text[i].text = " " + ( i + 1 ) + "位 " + this.save_manager.savedata.floorscores[i] + 
                "階 <size=35>(" + this.save_manager.savedata.dates[i] + ")</size>";
        }
    }

    public void Reset_Score_Event()
    {
        this.save_manager.Reset();
        this.Score_Update();
    }
}
