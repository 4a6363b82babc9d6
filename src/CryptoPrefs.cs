using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Stores every value as an encrypted string under the MD5 hash of its key, so reads must go
/// through this class with the same key name.
/// </summary>
public class CryptoPrefs
{
	private static string sKEY = "YOUR_32_CHARACTER_ENCRYPTION_KEY";
	private static string sIV = "4rZymeMfa/Ppeq89qY4gyA==";
	
	/// <summary>
	/// 加密后的字符串用base64编码下，使用的时候对应的还原回去就완
	/// 
	/// Base64算法内部是将三个字符分成四份，再把该24位分成四组，轉成10進位在索引表中轉成字符
	/// 
	/// 例：
	/// 字符串	欧阳峰 
	/// 原始编码UTF-8	e6 ac a7 e9 98 b3 e5 b3 80 
	/// 这9个字节正好是三的倍数，按照base64算法正好拆分成3段 
	/// e6 ac a7 | e9 98 b3| e5 b3 80
	/// 对应的二进位制（8位一个字符）
	/// 11100110 10101100 10100111 | 11101001 10011000 10110011 | 11100101 10110011 10000000
	/// 三个8位的字符一共24位，再对这24位每六个一个组 4个组刚好 001110 011010 110010 100111 | 111010 011001 100010 110011 | 111001 011011 001110 000000
	/// 按顺序对应索引表
	/// 标识		 码值														标识		 码值
	/// 'A'，	(byte)0x41	元素来自Base64Alphabet，占2个字节				    'P'，	(byte)0x50
	/// 'B'，	(byte)0x42													    'Q'，	(byte)0x51
	/// 'C'，	(byte)0x43												      	'R'，	(byte)0x52
	/// 'D'，	(byte)0x44													    'S'，	(byte)0x53
	/// 'E'，	(byte)0x45													    'T'，	(byte)0x54
	/// 'F'，	(byte)0x46													    'U'，	(byte)0x55
	/// 'G'，	(byte)0x47													    'V'，	(byte)0x56
	/// 'H'，	(byte)0x48													    'W'，	(byte)0x57
	/// 'I'，	(byte)0x49													    'X'，	(byte)0x58
	/// 'J'，	(byte)0x4a													    'Y'，	(byte)0x59
	/// 'K'，	(byte)0x4b													    'Z'，	(byte)0x5a
	/// 'L'，	(byte)0x4c													    'a'，	(byte)0x61
	/// 'M'，	(byte)0x4d													    'b'，	(byte)0x62
	/// 'N'，	(byte)0x4e													    'c'，	(byte)0x63
	/// 
	/// 标识	码值		 	标识	码值			   标识	码值				标识	码值
	/// 'd'，	(byte)0x64	    'n'，	(byte)0x6e     'x'，	(byte)0x78   	'3'，	(byte)0x33
	/// 'e'，	(byte)0x65	    'o'，	(byte)0x6f     'y'，	(byte)0x79   	'4'，	(byte)0x34
	/// 'f'，	(byte)0x66	    'p'，	(byte)0x70     'z'，	(byte)0x7a	    '5'，	(byte)0x35
	/// 'g'，	(byte)0x67	    'q'，	(byte)0x71     '0'，	(byte)0x30	    '6'，	(byte)0x36
	/// 'h'，	(byte)0x68	    'r'，	(byte)0x72     '1'，	(byte)0x31	    '7'，	(byte)0x37
	/// 'i'，	(byte)0x69	    's'，	(byte)0x73     '2'，	(byte)0x32	    '8'，	(byte)0x38
	/// 'j'，	(byte)0x6a	    't'，	(byte)0x74     '+'，	(byte)0x2b	    '9'，	(byte)0x39
	/// 'k'，	(byte)0x6b	    'u'，	(byte)0x75     '/'，	(byte)0x2f
	/// 'l'，	(byte)0x6c	    'v'，	(byte)0x76     '='，	(byte)0x3d
	/// 'm'，	(byte)0x6d	    'w'，	(byte)0x77     '\0' ，(byte)0x00 
	/// 
	/// </summary>
	/// <returns>The encryp.</returns>
	/// <param name="rawString">Raw string.</param>
	private static string Encrypt(string rawString){
		RijndaelManaged rijndaelKey = new RijndaelManaged();
		// Zero padding fills the plaintext to a 16-byte multiple; Decrypt strips trailing zero
		// characters, so values ending in '\0' lose them.
		rijndaelKey .Padding = PaddingMode.Zeros;
		rijndaelKey.Mode = CipherMode.CBC;
		rijndaelKey.KeySize = (128);
		rijndaelKey.BlockSize = (128);
			
		byte[] keyArray = Encoding.UTF8.GetBytes (sKEY); // 密钥
		// The IV must decode to 16 bytes to match the block size; Encrypt and Decrypt must share
		// key, IV and settings.
		byte[] ivArray = Convert.FromBase64String (sIV);
			
		ICryptoTransform cTransform = rijndaelKey.CreateEncryptor (keyArray, ivArray);
			
		MemoryStream memStream = new MemoryStream ();
		CryptoStream cStream = new CryptoStream (memStream, cTransform, CryptoStreamMode.Write);
		byte[] toBeEncryptedArray = Encoding.UTF8.GetBytes (rawString);
		
		cStream.Write (toBeEncryptedArray, 0, toBeEncryptedArray.Length);
		cStream.FlushFinalBlock ();
		
		// Base64 because PlayerPrefs holds strings; "12345" is 5 bytes, padded to 16, stored as 24
		// characters.
		return Convert.ToBase64String(memStream.ToArray());
	}
	
	private static string Decrypt(string encString) {
		RijndaelManaged rijndaelKey = new RijndaelManaged();
		rijndaelKey .Padding = PaddingMode.Zeros;
		rijndaelKey .Mode = CipherMode.CBC;
		rijndaelKey.KeySize = (128);
		rijndaelKey.BlockSize = (128);
		
		byte[] keyArray = Encoding.UTF8.GetBytes (sKEY); // 密钥
		byte[] ivArray = Convert.FromBase64String (sIV);
		
		ICryptoTransform cTransform = rijndaelKey.CreateDecryptor (keyArray, ivArray);
		
		byte[] encryptedArray = Convert.FromBase64String (encString);
		// Ciphertext is never shorter than the plaintext, so this buffer fits; unused tail bytes
		// stay zero and are trimmed.
		byte[] resultArray = new byte[encryptedArray.Length];
		MemoryStream mStream = new MemoryStream (encryptedArray);
		CryptoStream cStream = new CryptoStream (mStream, cTransform, CryptoStreamMode.Read);
		cStream.Read (resultArray, 0, resultArray.Length);
		return Encoding.UTF8.GetString(resultArray).TrimEnd('\0');
	}
	
	/// <summary>
	/// 假如按照值存储，可被轻易修改
	/// 所以将对key即索引后的值存储
	/// </summary>
	/// <returns>The hash.</returns>
	/// <param name="key">Key.</param>
	private static string GetHash (string key)
	{
		MD5 md5 = new MD5CryptoServiceProvider ();
		byte[] hash = md5.ComputeHash (Encoding.UTF8.GetBytes (key));
		StringBuilder hashString = new StringBuilder ();
		for (int i = 0; i < hash.Length; i++) {
			// 16 hash bytes become 32 lowercase hex characters, each byte as two digits (0x0a
			// gives "0a").
			hashString.Append (hash [i].ToString ("x2"));
		}
		return hashString.ToString ();
	}		
	
	public static void SetInt(string key, int val){
		PlayerPrefs.SetString(GetHash(key), Encrypt(val.ToString()));
	}
	
	public static int GetInt(string key, int defaultValue = 0){
		// The default is passed as text so a missing key parses back to it.
		string tmp = GetString(key, defaultValue.ToString());
		int ret = defaultValue;
		int.TryParse(tmp, out ret);
		return ret;
	}

	public static void SetLong(string key, long val){
		PlayerPrefs.SetString(GetHash(key), Encrypt(val.ToString()));
	}
	
	public static long GetLong(string key, long defaultValue = 0){
		string tmp = GetString(key, defaultValue.ToString());
		long ret = defaultValue;
		long.TryParse(tmp, out ret);
		return ret;
	}
	
	public static void SetFloat(string key, float val){
		PlayerPrefs.SetString(GetHash(key), Encrypt(val.ToString()));
	}
	
	public static float GetFloat(string key, float defaultValue = 0){
		string tmp = GetString(key, defaultValue.ToString());
		float ret = defaultValue;
		float.TryParse(tmp, out ret);
		return ret;
	}
	
	public static void SetDouble(string key, double val){
		PlayerPrefs.SetString(GetHash(key), Encrypt(val.ToString()));
	}
	
	public static double GetDouble(string key, double defaultValue = 0){
		string tmp = GetString(key, defaultValue.ToString());
		double ret = defaultValue;
		double.TryParse(tmp, out ret);
		return ret;
	}
	
	public static void SetString(string key, string val){
		PlayerPrefs.SetString(GetHash(key), Encrypt(val));
	}
	
	public static string GetString(string key, string defaultValue = ""){
		string ret = defaultValue;
		string tmp = PlayerPrefs.GetString (GetHash (key), defaultValue.ToString());
		// PlayerPrefs returns the default for a missing key; if the stored text equals the default
		// it is returned without decrypting.
		if (!ret.Equals (tmp)) {
			ret = Decrypt (tmp);
		}
		return ret;
	}
	
	public static void SetBool(string key, bool val){
		// Stored as "1" or "0"; GetBool treats anything but 1 as false.
		int tmp = 0;
		if (val) {
			tmp = 1;
		}
		PlayerPrefs.SetString(GetHash(key), Encrypt(tmp.ToString()));
	}
	
	public static bool GetBool(string key, bool defaultValue = false){
		string tmpString = GetString(key, (defaultValue ? 1 : 0).ToString());
		int tmpInt = defaultValue ? 1 : 0;
		int.TryParse(tmpString, out tmpInt);
		if(tmpInt == 1)
			return true;
		return false;
	}

	/// <summary>
	/// The plain key is hashed here too, so PlayerPrefs only ever sees hashed names.
	/// </summary>
	public static bool HasKey(string key){
		return PlayerPrefs.HasKey (GetHash (key));
	}

	public static void DeleteKey(string key){
		PlayerPrefs.DeleteKey (GetHash (key));
	}

	public static void DeleteAll() {
		// Clears all PlayerPrefs, including entries not written through this class.
		PlayerPrefs.DeleteAll();
	}
	
	public static void Save() {
		PlayerPrefs.Save();
	}
	
}
