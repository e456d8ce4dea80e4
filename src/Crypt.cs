/*
 * Turns save text into a Base64 string and back: Encrypt encodes the text as UTF-8, encrypts it
 * with AES in CBC mode under the fixed 16-byte key (so AES-128) and IV, then Base64-encodes it;
 * Decrypt undoes these steps in reverse order.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// セーブデータの暗号化と復号を行うクラス
/// AESで暗号化し、結果はBase64の文字列にする
/// </summary>
public class Crypt
{
    // 暗号化の鍵と初期化ベクトル(それぞれ16バイト = 128bit)
    private static readonly byte[] key = Encoding.UTF8.GetBytes( "RhythmDigSaveKey" );
    private static readonly byte[] iv  = Encoding.UTF8.GetBytes( "RhythmDigSave_IV" );

    public static string Encrypt( string plain_text )
    {
        using( Aes aes = Aes.Create() )
        {
            aes.Key = key;
            byte[] encrypted = aes.EncryptCbc( Encoding.UTF8.GetBytes( plain_text ) , iv ); // 暗号化
            return Convert.ToBase64String( encrypted );
        }
    }

    public static string Decrypt( string encrypted_text )
    {
        using( Aes aes = Aes.Create() )
        {
            aes.Key = key;
            // Text that is not valid Base64 throws a FormatException here.
            byte[] decrypted = aes.DecryptCbc( Convert.FromBase64String( encrypted_text ) , iv ); // 復号
            return Encoding.UTF8.GetString( decrypted );
        }
    }
}
