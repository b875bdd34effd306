/*
 * Holds the selected music id statically for the difficulty screen to read.
 */
using UnityEngine;

public class MOB_OutGame_DifficultyOptionModel
{
	private static		int			ms_MusicId;

	public static void SelectMusic( int _music_id )
	{
		ms_MusicId = _music_id;
	}


	public static int	GetSelectMusic(){	return ms_MusicId;}


}
