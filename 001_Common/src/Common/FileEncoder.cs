/*
 * Encrypts and decrypts files, streams and strings with Rijndael (AES), using a key and IV derived
 * from a password by PBKDF2 in the constructor and read back through the encodeKey property. The
 * file methods wrap a FileStream in a CryptoStream from GetEncryptoStream or GetDecryptoStream and
 * copy data through it in 1024-byte chunks. The string methods use a single TransformFinalBlock
 * plus Base64. The coroutine writer reports failures through errorMessage instead of throwing.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using System.IO;

namespace Common {
	public class FileEncoder : System.IDisposable {

		// 暗号化に使用する鍵文字列
		private const string SALT_BASE = "YOUR_SALT_HERE";

		public const string PASSWORD = "YOUR_PASSWORD";

		public struct EncodeKey
		{
			public byte[] key;
			public byte[] iv;

			public EncodeKey (byte[] setKey, byte[] setIv)
			{
				key = setKey;
				iv = setIv;
			}
		}

		private EncodeKey mEncodeKey = new EncodeKey();

		// エラーメッセージ
		private string mErrorMessage;

		// スタートは使わせない != コンストラクタは使わせない
		private FileEncoder(){}

		public FileEncoder(string passWord){
			if(!string.IsNullOrEmpty(passWord))
			{
				rijndaelManager = new RijndaelManaged ();
				// With the default RijndaelManaged sizes (256-bit key, 128-bit block) this derives
				// a 32-byte key and a 16-byte IV, and the same password always gives the same
				// pair, so another instance built with that password can read the data.
				mEncodeKey = GenerateKey(passWord, rijndaelManager.KeySize, rijndaelManager.BlockSize);
			}else{
				// A null or empty password leaves mEncodeKey with null arrays, so both stream
				// getters return null.
				Dispose();
			}
		}

		public IEnumerator EncryptWriteFile(MemoryStream memStream, FileStream writeTargetFile){
			CryptoStream encryptoStream =  GetEncryptoStream(writeTargetFile);
			if(null==encryptoStream){
				mErrorMessage="FileEncoder::EncryptWriteFile:encrypt error";
				yield break;
			}

			int length=0;
			int counter=0;
			byte[] buffer = new byte[1024];
			// Reading starts at the memory stream's current position, so a stream that was just
			// written to must be rewound first or nothing is encrypted.
			while((length=memStream.Read(buffer,0,buffer.Length))>0){
				try{
					encryptoStream.Write(buffer, 0, length);
				}catch(System.Exception ex){
					Debug.Log ("FileEncoder::EncryptWriteFile:[Message]:" + ex.Message + ", [StackTrace]:" + ex.StackTrace);
					mErrorMessage=ex.Message;
					yield break;
				}
				counter++;
				// Yields one frame after every fifth chunk, so at most about 5 KiB is encrypted
				// per frame.
				if((counter%5)==0 && counter!=0){
					yield return null;
				}
			}
			buffer = null;

			// Closing writes the final padded block and also closes the target FileStream, which
			// the CryptoStream owns from here on.
			encryptoStream.Close();
			encryptoStream.Dispose();
			encryptoStream = null;
		}

		public StreamReader DecryptoReadFile(FileStream decryptoFile){
			CryptoStream decryptoCrypt = GetDecryptoStream(decryptoFile);
			if(null==decryptoCrypt){
				return null;
			}
			// Decryption happens lazily as the reader is read, and disposing the reader closes the
			// CryptoStream and the file beneath it.
			return new StreamReader(decryptoCrypt);
		}

		public void Dispose(){
			if(null!=rijndaelManager){
				rijndaelManager.Clear();
				rijndaelManager=null;
			}
			mErrorMessage=null;
		}

		// これは普通に文字列暗号化するだけじゃないかな
		public string EncryptString(string str)
		{
			var aes = new RijndaelManaged();
			aes.Key = encodeKey.key;
			aes.IV = encodeKey.iv;
			var input = Encoding.UTF8.GetBytes(str);
			
			// 暗号化オブジェクトを生成
			var encryptor = aes.CreateEncryptor();
			
			// 暗号化
			var encrypted = encryptor.TransformFinalBlock(input, 0, input.Length);
			encryptor.Dispose();
			
			// base64化
			return System.Convert.ToBase64String(encrypted);
		}

		/// <summary>
		/// Reverses EncryptString with the same key and IV; input that isn't valid Base64 throws
		/// FormatException before any decryption.
		/// </summary>
		public string DecryptString(string str)
		{
			var aes = new RijndaelManaged();
			aes.Key = encodeKey.key;
			aes.IV = encodeKey.iv;
			
			//base64からの復元
			var bytes = System.Convert.FromBase64String(str);
			
			// 複号化オブジェクトを生成
			var decryptor = aes.CreateDecryptor();
			
			// 複号化
			var decrypted = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
			decryptor.Dispose();
			return Encoding.UTF8.GetString(decrypted);
		}

		// パスワードから暗号化に必要な鍵を生成する、手動で設定してもOK
		// パスワードから暗号論的に強力な値を作る、最初の2つの引数はそのまま生成に必要なので頭の片隅に
		// どうやら.NET3.5から利用できるっぽい
		// passWord 鍵生成に使う文字列
		// 生成する鍵のbit数
		// Key or Ivを作るときのbit数？ITERの発音でITerar(r)ationだって！
		// 鍵生成に使う文字列
		// 鍵検査用のソルト(Salt nothing else) SALT_BASEを使用
		private RijndaelManaged rijndaelManager;
		private EncodeKey GenerateKey(string passWord, int keySize, int blockSize)
		{
			var saltBytes = Encoding.UTF8.GetBytes(SALT_BASE);
			var pbkdf2 = new Rfc2898DeriveBytes(passWord, saltBytes);
			
			// PBKDF2の疑似乱数アルゴリズムを使用して鍵を生成するときの反復回数
			pbkdf2.IterationCount = 1000;
			
			// 鍵とIVを作る
			saltBytes = null;
			// Key and IV come from one PBKDF2 output stream, so the IV is simply the bytes that
			// follow the key.
			return new EncodeKey(pbkdf2.GetBytes(keySize / 8), pbkdf2.GetBytes(blockSize / 8));
		}

		// スタートの関数に記載してたものをここへ
		// 暗号化したファイルを出力する
		private CryptoStream GetEncryptoStream(FileStream writeFile)
		{
			// 書き込み可能かチェック
			if( writeFile == null || writeFile.CanWrite == false
			   || encodeKey.key == null || encodeKey.key.Length == 0 
			   || encodeKey.iv == null || encodeKey.iv.Length == 0){
				return null;
			}

			rijndaelManager.Key = encodeKey.key;
			rijndaelManager.IV = encodeKey.iv;
			
			var encryptor = rijndaelManager.CreateEncryptor();
			// The manager reference is dropped once the transform exists, so one instance opens
			// only one crypto stream; build a new FileEncoder for each file.
			rijndaelManager = null;
			
			return new CryptoStream(writeFile, encryptor,
			                                  CryptoStreamMode.Write);
		}

		private CryptoStream GetDecryptoStream(FileStream decryptoFile)
		{
			if( decryptoFile == null || decryptoFile.CanRead == false
				|| encodeKey.key == null || encodeKey.key.Length == 0 
				|| encodeKey.iv == null || encodeKey.iv.Length == 0){
				return null;
			}
			
			rijndaelManager.Key = encodeKey.key;
			rijndaelManager.IV = encodeKey.iv;
			
			var decryptor = rijndaelManager.CreateDecryptor();
			rijndaelManager = null;
			return new CryptoStream( decryptoFile, decryptor,
			                                  CryptoStreamMode.Read);
		}

		// EncryptFile暗号化するバージョン
		// sourceFile 通常ファイル
		// encryptFile 出力したい暗号化ファイル
		public bool EncryptFile( FileStream sourceFile, FileStream encryptFile ){

			if(sourceFile == null || encryptFile == null)
			{
				return false;
			}

			// 暗号化処理を実行する
			var crypto = GetEncryptoStream( encryptFile );

			// ファイルの読み込みと出力
			int length = 0;
			var buffer = new byte[1024];
			// Copies synchronously to the end of the source, and closing the CryptoStream below
			// flushes the padding and closes encryptFile as well.
			while ((length = sourceFile.Read(buffer, 0, buffer.Length)) > 0)
			{
				crypto.Write(buffer, 0, length);
			}

			buffer = null;
			encryptFile = null;

			// 保存
			crypto.Close();
			crypto.Dispose();
			crypto = null;

			return true;
		}

		// スタートの関数に記載してたものをここへ
		// 暗号化したファイルを複合する
		// encryptoFile n暗号化ファイル
		// decryptoFile 複号化された通常ファイル
		// 複合化できたら真を返す、それ以外は偽
		public bool DecryptoFile( FileStream encryptoFile, FileStream decryptoFile ){
			if(null == encryptoFile || null == decryptoFile){
				return false;
			}

			// 複号化処理を作成
			var crypto = GetDecryptoStream( encryptoFile );

			// 複号ファイル保存
			int length = 0;
			var buffer = new byte[1024];
			while ((length = crypto.Read(buffer, 0, buffer.Length)) > 0)
			{
				decryptoFile.Write(buffer, 0, length);
			}

			buffer = null;
			// Closing the CryptoStream closes encryptoFile, but decryptoFile stays open and the
			// caller must flush and close it.
			crypto.Close();
			crypto.Dispose();
			crypto = null;
			decryptoFile = null;

			return true;
		}

		// エラーメッセージ
		public string errorMessage{
			get{ return mErrorMessage;}
		}

		public EncodeKey encodeKey{
			get{ return mEncodeKey;}
		}
	}
}
