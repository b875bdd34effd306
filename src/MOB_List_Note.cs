/*
 * Serializable note holding time, height and mobType, collected as a list inside a
 * ScriptableObject asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
		
[Serializable]
public class MOB_List_Note {
	public float		time;
	public float		height;
	public int			mobType;
}
public class MOB_List_NoteData : ScriptableObject {
	public List< MOB_List_Note > list;
}
