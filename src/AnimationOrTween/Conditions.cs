/*
 * Enums for enabling objects before play and disabling them after playback.
 */
using UnityEngine;
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}	
}
