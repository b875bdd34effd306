using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;


/// <summary>
/// 暗号化したPlayerPrefs.
/// A value is kept under a hash of its key, as base64 of a random IV, the AES-256-CBC cipher text
/// and an HMAC-SHA256 of both; the AES and HMAC keys are derived from keys. keys must be set
/// before the first call.
/// </summary>
public static class OBMEREX_EncryptedPlayerPrefs
{

	/// <summary>
	/// 暗号キー.
	/// </summary>
	public static string[] keys;


	/// <summary>
	/// Is a value stored under key.
	/// </summary>
	public static bool HasKey( string key ) { return PlayerPrefs.HasKey( HashKey( key ) ); }

	/// <summary>
	/// Stores value under key, encrypted.
	/// </summary>
	public static void SetString( string key, string value )
	{
		PlayerPrefs.SetString( HashKey( key ), Encrypt( value ?? string.Empty ) );
	}

	/// <summary>
	/// The decrypted value of key; string.Empty when there is none, or it was altered.
	/// </summary>
	public static string GetString( string key )
	{
		string stored = PlayerPrefs.GetString( HashKey( key ) );
		if( string.IsNullOrEmpty( stored ) ) return string.Empty;
		return Decrypt( stored );
	}


	// ---------------

	static byte[] DeriveKey( string purpose )
	{
		using( SHA256 sha = SHA256.Create() )
		{
			return sha.ComputeHash( Encoding.UTF8.GetBytes( purpose + "|" + string.Join( "|", keys ) ) );
		}
	}

	static string HashKey( string key )
	{
		using( HMACSHA256 hmac = new HMACSHA256( DeriveKey( "name" ) ) )
		{
			return Convert.ToHexString( hmac.ComputeHash( Encoding.UTF8.GetBytes( key ) ) );
		}
	}

	static string Encrypt( string value )
	{
		using( Aes aes = Aes.Create() )
		{
			aes.Key = DeriveKey( "aes" );
			aes.GenerateIV();
			byte[] plain	= Encoding.UTF8.GetBytes( value );
			byte[] cipher	= aes.EncryptCbc( plain, aes.IV );

			byte[] data		= new byte[ aes.IV.Length + cipher.Length ];
			Buffer.BlockCopy( aes.IV, 0, data, 0, aes.IV.Length );
			Buffer.BlockCopy( cipher, 0, data, aes.IV.Length, cipher.Length );

			byte[] mac		= Mac( data, data.Length );
			byte[] result	= new byte[ data.Length + mac.Length ];
			Buffer.BlockCopy( data, 0, result, 0, data.Length );
			Buffer.BlockCopy( mac, 0, result, data.Length, mac.Length );
			return Convert.ToBase64String( result );
		}
	}

	static string Decrypt( string stored )
	{
		try
		{
			byte[] result	= Convert.FromBase64String( stored );
			int length		= result.Length - 32;
			if( length < 32 ) return string.Empty;

			// 改ざんチェック.
			byte[] mac = Mac( result, length );
			if( !CryptographicOperations.FixedTimeEquals( mac, new ReadOnlySpan<byte>( result, length, 32 ) ) ) return string.Empty;

			using( Aes aes = Aes.Create() )
			{
				aes.Key = DeriveKey( "aes" );
				byte[] iv		= new byte[ 16 ];
				Buffer.BlockCopy( result, 0, iv, 0, 16 );
				byte[] cipher	= new byte[ length - 16 ];
				Buffer.BlockCopy( result, 16, cipher, 0, cipher.Length );
				return Encoding.UTF8.GetString( aes.DecryptCbc( cipher, iv ) );
			}
		}
		catch( Exception )
		{
			return string.Empty;
		}
	}

	static byte[] Mac( byte[] data, int length )
	{
		using( HMACSHA256 hmac = new HMACSHA256( DeriveKey( "mac" ) ) )
		{
			return hmac.ComputeHash( data, 0, length );
		}
	}

}
