/*
 * Keeps the ranking in a JSON file under the streaming assets folder, encrypted with Crypt on save
 * and decrypted on load. The constructor chooses the path and writes a default file only when the
 * folder itself is missing. It then loads, so savedata holds the file's contents when a file
 * exists and the default ranking otherwise.
 */
using System.IO;
using UnityEngine;


public class Save_Manager
{
    string filePath;
    Crypt crypt;

    public SaveData savedata = new SaveData();

    public Save_Manager()
    {
        this.filePath = Application.streamingAssetsPath + "/.savedata.json"; // ファイル先決め

        if( ! Directory.Exists( Application.streamingAssetsPath ) ) // ディレクトリ有無確認
        {
            // ディレクトリの作成
            Directory.CreateDirectory( Application.streamingAssetsPath );
            // Saving right after creating the folder lets the following Load find a file. If the
            // folder exists but the file does not, nothing is written and the defaults stay in
            // memory.
            this.Save();
        }

        this.Load();
    }

    public void Save()
    {
        // JsonUtility.ToJson(オブジェクト) でJson形式に。
        string jsonstr = JsonUtility.ToJson( this.savedata );
        jsonstr = Crypt.Encrypt( jsonstr );

        StreamWriter writer = new StreamWriter( filePath ); // 指定したパスで StreamWriter を作る
        writer.Write( jsonstr ); // StreamWriterオブジェクトのメソッド Write で書き込み
        writer.Flush(); // バッファをクリアする。
        writer.Close(); // ファイルをクローズしてリソースを解放する。
    }

    public void Load()
    {
        if( File.Exists( filePath ) ) // このパスにファイルがあったら
        {
            StreamReader reader = new StreamReader( filePath ); // 指定したパスで StreamReader を作る
            string jsonstr = reader.ReadToEnd(); // StreamReaderオブジェクトのメソッド ReadToEnd で全部取ってくる。
            jsonstr = Crypt.Decrypt( jsonstr );
            reader.Close(); // ファイルをクローズしてリソースを解放する。
            this.savedata = JsonUtility.FromJson<SaveData>( jsonstr );
        }
        else
        {
            Debug.Log( filePath + "ファイルが見つかりませんでした" );
        }
    }

    /// <summary>
    /// Does nothing when no save file exists.
    /// </summary>
    public void Reset() // セーブデータを初期化
    {
        if( File.Exists( filePath ) ) // このパスにファイルがあったら
        {
            this.savedata = new SaveData();
            this.Save();
        }
    }

    /// <summary>
    /// Returns the 1-based rank the new score takes, or 0 if it does not rank. From the first slot
    /// the score beats or ties, it swaps in and carries each displaced entry down, and the last
    /// entry falls off. Example: scores 10, 8, 5 and a new 8 give rank 2 and the list 10, 8, 8; the
    /// old 8 moves to third and the 5 is dropped.
    /// </summary>
    public int Check_PlayScore_Overwrite( SaveData.PlayScore playscore ) // 返り値はランキングの順位
    {
        // Reloading first means the score is compared against the stored file, not an older
        // in-memory copy.
        this.Load();

        int  tmp_floorscore;
        int  ranking = 0;
        bool check   = true;

        for( int i = 0 ; i < this.savedata.ranking_num ; i++ )
        {
            if( playscore.floorscore >= this.savedata.floorscores[i] )
            {
                if( check )
                {
                    ranking = i + 1;
                    check = false;
                }
                tmp_floorscore = this.savedata.floorscores[i];
                this.savedata.floorscores[i] = playscore.floorscore;
                playscore.floorscore = tmp_floorscore;

                string tmp_date = this.savedata.dates[i];
                this.savedata.dates[i] = playscore.date;
                playscore.date = tmp_date;
            }
        }

        this.Save();
        return ranking;
    }
}
