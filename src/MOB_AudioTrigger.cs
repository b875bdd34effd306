/*
 * Plays either its configured audio id or a given one through OBMEREX_AudioManager.Play, using the
 * inspector-set delay and ignoring null or empty ids.
 */
using UnityEngine;



public class MOB_AudioTrigger : MonoBehaviour
{
	public string audioId;
	public float delay;


	public void Play()
	{
		Play( audioId );
	}

	public void Play( string a_audioId )
	{
		if (!string.IsNullOrEmpty (a_audioId))
		{
			OBMEREX_AudioManager.Play( a_audioId, 1f, delay, 0f );
		}
	}
}
