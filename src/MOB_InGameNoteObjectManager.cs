/*
 * Creates and scrolls the notes of a chart. AddNote instantiates one prefab per note, chosen by
 * the note's mobType, under this object. SetPlayTime stores the clock and repositions every note.
 * Notes read the clock back through GetPlayTime and place themselves with the X, Y and frame
 * helpers. GetNextHandPosition hands out hand locator positions in turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// ノートオブジェクトマネージャー
[AddComponentMenu("InGame/NoteObjectManager")]
public class MOB_InGameNoteObjectManager : MonoBehaviour
{
	/// ノートオブジェクトプレハブリスト
    [SerializeField]
    private MOB_InGameNoteObject[] m_noteObjPrefabList;
	/// スクロールオフセット
    [SerializeField]
    private float m_scrollOffset;
	/// スクロール速度
    [SerializeField]
    private float m_scrollSpeed;
	/// 最小の高さ
    [SerializeField]
    private float m_heightMin;
	/// 最大の高さ
    [SerializeField]
    private float m_heightMax;
	/// 手ロケーターリスト
    [SerializeField]
    private Transform[] m_handLocatorList;
	/// ノートオブジェクト配列
    private List<MOB_InGameNoteObject> m_noteObjList;
	/// 再生時間
    private float m_playTime;	
	///  次の手ロケーターのインデックス
    private int m_nextHandLocatorIndex;
	/// 描画範囲の左端
    [SerializeField]
    private float m_noteClipLeft = -1024.0f;
	/// 描画範囲の右端
    [SerializeField]
    private float m_noteClipRight = 1024.0f;
	/// ミュージックバー時間
    [SerializeField]
    private float m_musicBarTime = 2.0f;

	/// スクロールオフセット
	public float scrollOffset
	{
		set { m_scrollOffset = value; }
		get { return m_scrollOffset; }
	}

	/// スクロール速度
	public float scrollSpeed
	{
		set { m_scrollSpeed = value; }
		get { return m_scrollSpeed; }
	}

	/// 最小の高さ
	public float heightMin
	{
		set { m_heightMin = value; }
		get { return m_heightMin; }
	}

	/// 最大の高さ
	public float heightMax
	{
		set { m_heightMax = value; }
		get { return m_heightMax; }
	}

	/// ノートオブジェクトプレハブ数
	public int GetNoteObjectPrefabCount()
	{
		return m_noteObjPrefabList.Length;
	}

	/// ノートオブジェクトプレハブ取得
	public MOB_InGameNoteObject GetNoteObjectPrefab(int a_index)
	{
		return m_noteObjPrefabList[a_index];
	}

	/// ノートオブジェクト数
	public int GetNoteObjectCount()
	{
		return m_noteObjList.Count;
	}

	/// ノートオブジェクト取得
	public MOB_InGameNoteObject GetNoteObject(int a_index)
	{
		return m_noteObjList[a_index];
	}

	/// ミュージックバー時間取得
	public float GetMusicBarTime()
	{
		return m_musicBarTime;
	}

	/// ノート追加
	public void AddNote(List<MOB_List_Note> a_noteList)
	{
		// Replaces the note list, so this overload must run before the single-note overload, which
		// reads the list's count. Notes from an earlier call are no longer tracked here.
		m_noteObjList = new List<MOB_InGameNoteObject>(a_noteList.Count);
		for (int i = 0; i < a_noteList.Count; ++i)
		{
			AddNote(a_noteList[i]);
		}
	}

	/// ノート追加
	public MOB_InGameNoteObject AddNote(MOB_List_Note a_note)
	{
		// A mobType outside the prefab list, or one that points at an empty slot, skips the note
		// and returns null; the list overload ignores that result.
		if ((a_note.mobType < 0) || (m_noteObjPrefabList.Length <= a_note.mobType))
		{
			return null;
		}
		if (m_noteObjPrefabList[a_note.mobType] == null)
		{
			return null;
		}
		MOB_InGameNoteObject noteObj = (Instantiate(m_noteObjPrefabList[a_note.mobType].gameObject) as GameObject).GetComponent<MOB_InGameNoteObject>();
		// Named by the list count, e.g. the fourth added note is Note0003_ plus the clone's name;
		// skipped notes use up no number.
		noteObj.name = "Note" + m_noteObjList.Count.ToString("D4") + "_" + noteObj.gameObject.name;
		noteObj.transform.parent = this.transform;
		noteObj.Setup(this, a_note.time, a_note.height, a_note.mobType);
		// Setup must come first, because Initialize positions the note from its time and height
		// against the current play time.
		noteObj.Initialize();
		m_noteObjList.Add(noteObj);
		return noteObj;
	}

	/// ノートの初期化
	public void InitializeNote() {
		for (int i = 0; i < m_noteObjList.Count; ++i) {
			m_noteObjList[i].Initialize();
		}
	}

	/// 再生時間設定
	public void SetPlayTime(float a_playTime)
	{
		// Stored before the loop, because each note's UpdatePosition reads it back through
		// GetPlayTime.
		m_playTime = a_playTime;
		for (int i = 0; i < m_noteObjList.Count; ++i)
		{
			m_noteObjList[i].UpdatePosition();
		}	
	}

	/// 再生時間取得
	public float GetPlayTime()
	{
		return m_playTime;
	}

	/// x位置計算
	public float CalcNoteObjectPositionX(float a_noteTime)
	{
		// Example: offset 100, speed 200, a note at 5 s and play time 3 s give 100 + 2 * 200 =
		// 500. At the note's own time, x equals the offset.
		return m_scrollOffset + ((a_noteTime - GetPlayTime()) * m_scrollSpeed);
	}

	/// y位置計算
	public float CalcNoteObjectPositionY(float a_height)
	{
		// Mathf.Lerp clamps the height to 0..1, so 0 maps to heightMin and 1 to heightMax.
		return Mathf.Lerp(m_heightMin, m_heightMax, a_height);
	}

	/// 描画範囲内位置か
	public bool IsInFrame(float a_x)
	{
		// Both bounds are inclusive.
		return (m_noteClipLeft <= a_x) && (a_x <= m_noteClipRight);
	}

	/// 次の手の位置取得
	public Vector3 GetNextHandPosition()
	{
		Vector3 pos = Vector3.zero;
		if ((m_handLocatorList != null) && (m_handLocatorList.Length > 0))
		{
			pos = m_handLocatorList[m_nextHandLocatorIndex].position;
			// Cycles through the locators: with three, successive calls use 0, 1, 2, 0 and so on.
			// With no locators the result is the zero vector and the index stays put.
			m_nextHandLocatorIndex = (m_nextHandLocatorIndex + 1) % m_handLocatorList.Length;
		}
        return pos;
	}

	/// Start() : Unity event function
	private void Start()
	{
	}

	/// Update() : Unity event function
	private void Update()
	{
	}
}
