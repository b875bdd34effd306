using UnityEngine;

#region  interface シングルトンを定義するかどうか

//! シングルトンの判定に使用、使わなくても問題ない
internal interface ISingletonMonoBehaviour {
	bool isSingletonObject { get; }
}
#endregion

namespace GooglePlayGames.BasicApi{
	/// <summary>
	/// Implementors of this interface are responsible for encrypting and decrypting data.
	/// </summary>
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
	
	public interface  OnStateLoadedListener{
		
		void OnStateLoaded(bool success, int slot, byte[] data);

	    /// <summary>
	    /// Returns the bytes to keep when a slot's local and server data differ.
	    /// </summary>
	    byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);
	
	    void OnStateSaved(bool success, int slot);
	}
}
namespace MOB_GAME_DEFINE
{
	//! 難易度 
	public enum MUSIC_DIFFICULTY
	{
		/// <summary>
		/// Values 0 to 3 serve as save-data slots; MAX is their count.
		/// </summary>
		EASY = 0 ,
		NORMAL = 1 ,
		HARD = 2 ,
		VERY_HARD = 3,
		MAX = 4
	}
}
