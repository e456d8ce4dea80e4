/*
 * Serializable ranking record made of ranking_num parallel lists of dates and floor scores, with
 * index 0 as first place. A new record is filled with placeholder dates and zero scores.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    public int ranking_num = 3;
    public List<string> dates = new List<string>();
    public List<int> floorscores = new List<int>();

    public SaveData() // デフォルトコンストラクタ
    {
        for( int i = 0 ; i < this.ranking_num ; i++ )
        {
            this.dates.Add("0000/00/00 00:00");
            this.floorscores.Add(0);
        }
    }

    /// <summary>
    /// Carries one finished run into Save_Manager's ranking check.
    /// </summary>
    public class PlayScore
    {
        public int floorscore   = 0;
        public string date      = "0000/00/00 00:00";
    }
}
