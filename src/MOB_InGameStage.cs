/*
 * Runs one song's stage. Setup picks the note chart for a difficulty, creates the BGM player, and
 * fills three note object managers with the chart's mob notes, a row of random background tiles,
 * and one prop at the scroll stop time. Initialize rewinds the managers, Play and Stop drive the
 * BGM, and each Update passes the BGM play time, capped at a scroll end, to all three managers.
 * Update also calls the manager's OnOutroStart once per play when play time passes the outro
 * start. Awake and OnDestroy register and remove the stage with MOB_InGameManager.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("InGame/Stage")]
public class MOB_InGameStage : MonoBehaviour
{
    [SerializeField]
    private MOB_List_NoteData[] m_noteDataList;

    [SerializeField]
    private float m_bgWidth = 640f;

    [SerializeField]
    private Transform m_groundTop;

    [SerializeField]
    private Transform m_groundBottom;

    [SerializeField]
    private MOB_InGameFormation m_formation;

    [SerializeField]
    private MOB_InGameNoteObjectManager m_mobManager;

    [SerializeField]
    private MOB_InGameNoteObjectManager m_bgManager;

    [SerializeField]
    private MOB_InGameNoteObjectManager m_propsManager;

    /// <summary>
    /// BGM seconds at which the outro notice fires; zero means three seconds before the BGM ends,
    /// filled in by Setup.
    /// </summary>
    [SerializeField]
    private float m_outroStartTime;

    /// <summary>
    /// Play time at which scrolling stops and the prop note sits; zero means the BGM length.
    /// </summary>
    [SerializeField]
    private float m_scrollStopTime;

    private MOB_InGameManager m_manager;

    private MOB_InGameAudioPlayer m_audio;

    private MOB_List_NoteData m_playNoteData;

    private float m_noteObjectPositionYMin;

    private float m_noteObjectPositionYMax;

    private bool m_isPlaying;

    private bool m_isOutroStart;

    public void Setup(MOB_GAME_DEFINE.MUSIC_DIFFICULTY a_difficulty)
    {
        this.m_noteObjectPositionYMin = this.m_groundBottom.position.y;
        this.m_noteObjectPositionYMax = this.m_groundTop.position.y;
        this.m_audio = new GameObject("AudioPlayer").AddComponent<MOB_InGameAudioPlayer>();
        this.m_audio.transform.parent = base.transform;
        // The audio player is created first because these two defaults read its BGM length.
        if (this.m_outroStartTime == 0f)
        {
            this.m_outroStartTime = this.m_audio.GetStageBGMLength() - 3f;
        }

        if (this.m_scrollStopTime == 0f)
        {
            this.m_scrollStopTime = this.m_audio.GetStageBGMLength();
        }

        Vector3 limitMin = new Vector3(-1024f, this.m_groundBottom.position.y, -512f);
        Vector3 limitMax = new Vector3(1024f, this.m_groundTop.position.y, 512f);
        this.m_formation.SetMoveLimit(limitMin, limitMax);
        this.m_mobManager.heightMin = this.m_groundBottom.position.y;
        this.m_mobManager.heightMax = this.m_groundTop.position.y;
        // A difficulty past the last chart falls back to the last one: index 3 with two charts
        // uses chart 1.
        int noteDataIndex = Mathf.Min((int)a_difficulty, this.m_noteDataList.Length - 1);
        this.m_playNoteData = this.m_noteDataList[noteDataIndex];
        this.m_mobManager.AddNote(this.m_playNoteData.list);
        // The margin tiles span 1024 units, the formation's x range; with a width of 640 that is 2
        // tiles. With speed 100 and a 60 second BGM, bgCount is ceil(6000 / 640) = 10, plus 2
        // margin tiles, plus 1, giving 13.
        int bgMarginCount = Mathf.CeilToInt(512f * 2.0f / this.m_bgWidth);
        int bgCount = Mathf.CeilToInt(this.m_bgManager.scrollSpeed * this.m_audio.GetStageBGMLength() / this.m_bgWidth) + bgMarginCount + 1;
        List<MOB_List_Note> bgNoteList = new List<MOB_List_Note>(bgCount);
        for (int i = 0; i < bgCount; i++)
        {
            MOB_List_Note bgNote = new MOB_List_Note();
            // Times start bgMarginCount/2 tiles early so the screen is filled at time zero.
            bgNote.time = (i - bgMarginCount / 2) * this.m_bgWidth / this.m_bgManager.scrollSpeed;
            // Each tile gets a random prefab from the background manager's set.
            bgNote.mobType = UnityEngine.Random.Range(0, this.m_bgManager.GetNoteObjectPrefabCount());
            bgNote.height = 0.5f;
            bgNoteList.Add(bgNote);
        }

        this.m_bgManager.AddNote(bgNoteList);
        this.m_propsManager.heightMin = this.m_groundBottom.position.y;
        this.m_propsManager.heightMax = this.m_groundTop.position.y;
        List<MOB_List_Note> propsNoteList = new List<MOB_List_Note>(1);
        // A single prop note placed at the scroll stop time.
        MOB_List_Note item = new MOB_List_Note
        {
            time = this.m_scrollStopTime,
            height = 0.5f
        };
        propsNoteList.Add(item);
        this.m_propsManager.AddNote(propsNoteList);
    }

    public void Initialize()
    {
        this.m_mobManager.SetPlayTime(0f);
        this.m_mobManager.InitializeNote();
        this.m_bgManager.SetPlayTime(0f);
        this.m_bgManager.InitializeNote();
        this.m_propsManager.SetPlayTime(0f);
        this.m_propsManager.InitializeNote();
    }

    public float GetNoteObjectPositionYMin()
    {
        return this.m_noteObjectPositionYMin;
    }

    public float GetNoteObjectPositionYMax()
    {
        return this.m_noteObjectPositionYMax;
    }

    public float ClampNoteObjectPositionY(float a_height)
    {
        return Mathf.Clamp(a_height, this.m_noteObjectPositionYMin, this.m_noteObjectPositionYMax);
    }

    public List<MOB_List_Note> GetNoteList()
    {
        return this.m_playNoteData.list;
    }

    public int GetNoteMobKindCount()
    {
        return this.m_mobManager.GetNoteObjectPrefabCount();
    }

    public void Play()
    {
        this.PlayBGM();
    }

    public void Stop()
    {
        this.StopBGM();
    }

    /// <summary>
    /// Returns true only after Play, once the BGM has stopped by itself. Stop clears m_isPlaying,
    /// so a stopped stage does not report end.
    /// </summary>
    public bool IsEnd()
    {
        return this.m_isPlaying && !this.m_audio.IsBGMPlaying();
    }

    private void PlayBGM()
    {
        this.m_audio.PlayBGM();
        this.m_isPlaying = true;
        this.m_isOutroStart = false;
    }

    private void StopBGM()
    {
        this.m_audio.StopBGM();
        this.m_isPlaying = false;
    }

    /// <summary>
    /// Returns 0 until Setup has created the audio player.
    /// </summary>
    public float GetPlayTime()
    {
        if (this.m_audio != null)
        {
            return this.m_audio.GetBGMPlayTime();
        }

        return 0f;
    }

    public MOB_InGameAudioPlayer GetAudioPlayer()
    {
        return this.m_audio;
    }

    public MOB_InGameFormation GetFormation()
    {
        return this.m_formation;
    }

    public void SetFormationPosition(Vector3 a_position)
    {
        this.m_formation.SetPosition(a_position);
    }

    /// <summary>
    /// x is the mob manager's scroll offset, y is the note height for 0.5, and z is the player
    /// depth for that y.
    /// </summary>
    public Vector3 GetPlayerStartPosition()
    {
        Vector3 position = default(Vector3);
        position.x = this.m_mobManager.scrollOffset;
        position.y = this.m_mobManager.CalcNoteObjectPositionY(0.5f);
        position.z = this.CalcPlayerPositionZ(position.y);
        return position;
    }

    /// <summary>
    /// Maps a value from 0 to 1 onto the ground range: 0.5 with bottom -100 and top 100 gives 0.
    /// </summary>
    public float CalcPlayerPositionY(float a_y)
    {
        return Mathf.Lerp(this.m_noteObjectPositionYMin, this.m_noteObjectPositionYMax, a_y);
    }

    /// <summary>
    /// The player's z is 70 below that of a note at the same height.
    /// </summary>
    public float CalcPlayerPositionZ(float a_y)
    {
        return this.CalcNoteObjectPositionZ(a_y) - 70f;
    }

    /// <summary>
    /// Depth steps by -140 for every 5 units below the top ground. With top 100, y 60 gives
    /// floor(40 × 0.2) = 8 and z -1120, while y 96 gives 0.
    /// </summary>
    public float CalcNoteObjectPositionZ(float a_y)
    {
        return Mathf.Floor(Mathf.Abs(a_y - this.m_noteObjectPositionYMax) * 0.2f) * -140f;
    }

    private void Awake()
    {
        this.m_manager = MOB_InGameManager.GetInstance();
        this.m_manager.EntryStage(this);
    }

    private void OnDestroy()
    {
        this.m_manager.RemoveStage(this);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (!this.m_isPlaying)
        {
            return;
        }

        // Scrolling freezes at the stop time plus the time the scroll offset takes at scroll
        // speed: stop 60, offset 200 and speed 100 give 62.
        float scrollEndTime = this.m_scrollStopTime + this.m_mobManager.scrollOffset / this.m_mobManager.scrollSpeed;
        float playTime = this.GetPlayTime();
        float scrollTime = Mathf.Min(playTime, scrollEndTime);
        this.m_mobManager.SetPlayTime(scrollTime);
        this.m_bgManager.SetPlayTime(scrollTime);
        this.m_propsManager.SetPlayTime(scrollTime);
        // PlayBGM clears this flag, so the outro notice fires once per play.
        if (!this.m_isOutroStart && playTime >= this.m_outroStartTime)
        {
            this.m_isOutroStart = true;
            this.m_manager.OnOutroStart(this.m_scrollStopTime);
        }
    }
}
