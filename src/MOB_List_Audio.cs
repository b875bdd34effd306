/*
 * Serializable audio entry whose priority the Inspector limits to 0 to 255; MOB_List_AudioData
 * keeps a list of these inside a ScriptableObject asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MOB_List_Audio {
	public String		audio_id;
	[RangeAttribute( 0, 255 )]public int	priority;
}
public class MOB_List_AudioData : ScriptableObject {
	public List< MOB_List_Audio > list;
}
