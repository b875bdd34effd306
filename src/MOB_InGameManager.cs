/*
 * Runs one play session of the rhythm game as a single shared instance whose state machine
 * advances only when Update is called each frame. SetupGame loads the stage scene, then the base
 * scene additively, then builds the note queues, join lists and per-kind mob collections; callers
 * poll IsSetupEnd, call StartGame, and later poll IsGameEnd. Scene objects register themselves
 * through the Entry and Remove methods, and each intro copies the registered note lists into FIFO
 * queues so judging only ever examines the head of each queue. While playable, each frame moves
 * the player, judges mob notes by time window and height and hand notes by time window and tap
 * position, and shows or hides props by raycasting against the mask collider. Hits raise a capped
 * combo that scales the mask and fill per-kind collections from which mobs join formation slots;
 * OnOutroStart moves everyone to goal locators, the result display computes the score, and the
 * score is registered before GameEnd.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// インゲーム進行管理クラス
/// </summary>
[Serializable]
public class MOB_InGameManager
{
    /// <summary>
    /// ヒットタイミング開始時間
    /// </summary>
    public const float HitTimingStart = 0.1f;
    /// <summary>
    /// ヒットタイミング終了時間
    /// </summary>
    public const float HitTimingEnd = 1f / 30f;
    /// <summary>
    /// タップタイミング開始時間
    /// </summary>
    public const float TapTimingStart = 1f / 3f;
    /// <summary>
    /// タップタイミング終了時間
    /// </summary>
    public const float TapTimingEnd = 1f / 6f;
    /// <summary>
    /// 高さ判定範囲
    /// </summary>
    private const float HeightRange = 64f;
    /// <summary>
    /// 高さ最高判定範囲
    /// </summary>
    private const float HeightBestRange = HeightRange / 2f;
    /// <summary>
    /// タップ幅判定範囲
    /// </summary>
    private const float TapWidthRange = HeightRange * 2f;
    /// <summary>
    /// タップ高さ判定範囲
    /// </summary>
    private const float TapHeightRange = HeightRange * 4f;
    /// <summary>
    /// コンボ数最大値
    /// </summary>
    private const int ComboMax = 64;
    /// <summary>
    /// グッドヒットの加算ポイント
    /// </summary>
    private const float GoodHitPoint = 0.5f;
    /// <summary>
    /// エクセレントヒットの加算ポイント
    /// </summary>
    private const float ExcelentHitPoint = 1.0f;
    /// <summary>
    /// 状態
    /// </summary>
    private State _state;
    /// <summary>
    /// Every state change goes through this setter, so assigning m_state also stamps
    /// m_stateStartTime with the current frame time, which GetStateTime measures from.
    /// </summary>
    private State m_state
    {
        get { return _state; }
        set
        {
            _state = value;
            m_stateStartTime = UnityEngine.Time.time;
        }
    }
    /// <summary>
    /// 状態開始時間
    /// </summary>
    private float m_stateStartTime;
    /// <summary>
    /// ステートの時間を取得する
    /// </summary>
    private float GetStateTime()
    {
        return UnityEngine.Time.time - m_stateStartTime;
    }

    /// <summary>
    /// 音楽ID
    /// </summary>
    private int m_musicId;

    /// <summary>
    /// 難易度
    /// </summary>
    private MOB_GAME_DEFINE.MUSIC_DIFFICULTY m_difficulty;

    /// <summary>
    /// プレイヤーID
    /// </summary>
    private int m_playerId;

    /// <summary>
    /// ステージ読み込みリクエスト
    /// </summary>
    private UnityEngine.AsyncOperation m_stageLoadRequest;

    /// <summary>
    /// ベース読み込みリクエスト
    /// </summary>
    private UnityEngine.AsyncOperation m_baseLoadRequest;

    /// <summary>
    /// ノートキュー
    /// </summary>
    private Queue<MOB_InGameNoteMob> m_noteQueue;

    /// <summary>
    /// タップノートキュー
    /// </summary>
    private Queue<MOB_InGameNoteHand> m_tapQueue;

    /// <summary>
    /// モブ収集情報リスト
    /// </summary>
    private MobCollection[] m_mobCollectionList;

    /// <summary>
    /// 参加しているモブ
    /// </summary>
    private List<MOB_InGameNoteMob> m_joinMobList;

    /// <summary>
    /// 参加している特別モブ
    /// </summary>
    private List<MOB_InGameNoteMob> m_joinSpecialMobList;

    /// <summary>
    /// モブ名参照回数テーブル
    /// </summary>
    private Dictionary<string, int> m_mobNameReferenceCountTable;

    /// <summary>
    /// グッドヒット数
    /// </summary>
    private int m_goodHitCount = 0;

    /// <summary>
    /// エクセレントヒット数
    /// </summary>
    private int m_excelentHitCount = 0;

    /// <summary>
    /// コンボ数
    /// </summary>
    private int m_comboCount = 0;

    /// <summary>
    /// リザルトスコア
    /// </summary>
    private int m_score = 0;

    /// <summary>
    /// アウトロ開始時間
    /// </summary>
    private float m_outroStartTime;

    /// <summary>
    /// リザルト表示
    /// </summary>
    private MOB_InGameResult m_result;

    /// <summary>
    /// 終了ポーズ済みか
    /// </summary>
    private bool m_isFinishPose = false;

    /// <summary>
    /// ステージ
    /// </summary>
    private MOB_InGameStage m_stage;

    /// <summary>
    /// ベース
    /// </summary>
    private MOB_InGameBase m_base;

    /// <summary>
    /// プレイヤー
    /// </summary>
    private MOB_InGamePlayer m_player;

    /// <summary>
    /// ゴール
    /// </summary>
    private MOB_InGameGoal m_goal;

    /// <summary>
    /// プレイヤー移動か
    /// </summary>
    private bool m_isMovePlayer;

    /// <summary>
    /// プレイヤー移動高さ
    /// </summary>
    private float m_playerMoveY;

    /// <summary>
    /// ノートモブリスト
    /// </summary>
    private LinkedList<MOB_InGameNoteMob> m_noteMobList = new LinkedList<MOB_InGameNoteMob>();

    /// <summary>
    /// ノートハンドリスト
    /// </summary>
    private LinkedList<MOB_InGameNoteHand> m_noteHandList = new LinkedList<MOB_InGameNoteHand>();

    /// <summary>
    /// ノートプロップスリスト
    /// </summary>
    private LinkedList<MOB_InGameNoteProps> m_notePropsList = new LinkedList<MOB_InGameNoteProps>();

    /// <summary>
    /// タップされたか
    /// </summary>
    private bool m_isTap = false;

    /// <summary>
    /// タップ座標
    /// </summary>
    private UnityEngine.Vector3 m_tapPosition = UnityEngine.Vector3.zero;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private MOB_InGameManager()
    {
    }

    #region List_Accessor

    /// <summary>
    /// ステージを登録する
    /// </summary>
    /// <param name="a_stage">ステージ</param>
    public void EntryStage(MOB_InGameStage a_stage)
    {
        // Only one stage is held; a later entry silently replaces the earlier one.
        m_stage = a_stage;
    }

    /// <summary>
    /// ステージを登録解除する
    /// </summary>
    /// <param name="a_stage">ステージ</param>
    public void RemoveStage(MOB_InGameStage a_stage)
    {
        // The slot is cleared only when the caller is the instance currently held, so an older
        // stage removed after a replacement cannot null out its successor; the base, player and
        // goal slots follow the same rule.
        if (a_stage == m_stage)
        {
            m_stage = null;
        }
    }

    /// <summary>
    /// ベースを登録する
    /// </summary>
    /// <param name="a_base">ベース</param>
    public void EntryBase(MOB_InGameBase a_base)
    {
        m_base = a_base;
    }

    /// <summary>
    /// ベースを登録解除する
    /// </summary>
    /// <param name="a_base">ベース</param>
    public void RemoveBase(MOB_InGameBase a_base)
    {
        if (a_base == m_base)
        {
            m_base = null;
        }
    }

    /// <summary>
    /// プレイヤーを登録する
    /// </summary>
    /// <param name="a_player">プレイヤー</param>
    public void EntryPlayer(MOB_InGamePlayer a_player)
    {
        m_player = a_player;
    }

    /// <summary>
    /// プレイヤーを登録解除する
    /// </summary>
    /// <param name="a_player">プレイヤー</param>
    public void RemovePlayer(MOB_InGamePlayer a_player)
    {
        if (a_player == m_player)
        {
            m_player = null;
        }
    }

    /// <summary>
    /// ノートモブを登録する
    /// </summary>
    /// <param name="a_noteMob">ノートモブ</param>
    public void EntryNoteMob(MOB_InGameNoteMob a_noteMob)
    {
        // Registration order is kept, and ResetNote copies this list into the judging queue in the
        // same order, so the first registered note is judged first.
        this.m_noteMobList.AddLast(a_noteMob);
    }

    /// <summary>
    /// ノートモブを登録解除する
    /// </summary>
    /// <param name="a_noteMob">ノートモブ</param>
    public void RemoveNoteMob(MOB_InGameNoteMob a_noteMob)
    {
        // Only the list changes; a queue already built by ResetNote still holds the note until it
        // is dequeued. LinkedList.Remove returns false rather than throwing when the note is
        // absent.
        this.m_noteMobList.Remove(a_noteMob);
    }

    /// <summary>
    /// ノートハンドを登録する
    /// </summary>
    /// <param name="a_noteHand">ノートハンド</param>
    public void EntryNoteHand(MOB_InGameNoteHand a_noteHand)
    {
        // Hand notes follow the same rule as mob notes: registration order becomes tap-judging
        // order at the next ResetNote.
        this.m_noteHandList.AddLast(a_noteHand);
    }

    /// <summary>
    /// ノートハンドを登録解除する
    /// </summary>
    /// <param name="a_noteHand">ノートハンド</param>
    public void RemoveNoteHand(MOB_InGameNoteHand a_noteHand)
    {
        this.m_noteHandList.Remove(a_noteHand);
    }

    /// <summary>
    /// ノートプロップスを登録する
    /// </summary>
    /// <param name="a_noteProps">ノートプロップス</param>
    public void EntryNoteProps(MOB_InGameNoteProps a_noteProps)
    {
        // Props are not queued; JudgeActivatedProps walks this list every playable frame.
        this.m_notePropsList.AddLast(a_noteProps);
    }

    /// <summary>
    /// ノートプロップスを登録解除する
    /// </summary>
    /// <param name="a_noteProps">ノートプロップス</param>
    public void RemoveNoteProps(MOB_InGameNoteProps a_noteProps)
    {
        this.m_notePropsList.Remove(a_noteProps);
    }

    /// <summary>
    /// ノートプロップスリストを取得する
    /// </summary>
    /// <return>ノートプロップスリスト</return>
    public LinkedList<MOB_InGameNoteProps> GetNotePropsList()
    {
        // Returns the live list itself, so callers see later registrations and any change they
        // make affects prop judging.
        return this.m_notePropsList;
    }

    /// <summary>
    /// ゴールを登録する
    /// </summary>
    /// <param name="a_goal">ゴール</param>
    public void EntryGoal(MOB_InGameGoal a_goal)
    {
        this.m_goal = a_goal;
    }

    /// <summary>
    /// ゴールを登録解除する
    /// </summary>
    /// <param name="a_goal">ゴール</param>
    public void RemoveGoal(MOB_InGameGoal a_goal)
    {
        if (a_goal == this.m_goal)
        {
            this.m_goal = null;
        }
    }

    #endregion

    /// <summary>
    /// シングルトンのゲームのインスタンス
    /// </summary>
    private static MOB_InGameManager s_instance = null;

    /// <summary>
    /// インスタンスを取得する
    /// </summary>
    /// <returns>インスタンス</returns>
    public static MOB_InGameManager GetInstance()
    {
        // Created on first call with state Init, which Update ignores, so nothing runs until
        // SetupGame starts the load sequence.
        if (s_instance == null)
        {
            s_instance = new MOB_InGameManager();
        }

        return s_instance;
    }

    #region デバッグ用

    /// <summary>
    /// デバッグが有効か
    /// </summary>
    public bool isDebugEnable { get; set; }

    #endregion

    /// <summary>
    /// 総ノート数を取得する
    /// </summary>
    /// <returns>総ノート数</returns>
    public int GetTotalNoteNum()
    {
        // Counts registered mob and hand notes together; this total is the denominator of the
        // achievement rate and the target for the full-combo check.
        return m_noteMobList.Count + m_noteHandList.Count;
    }

    /// <summary>
    /// ノートをリセットする
    /// </summary>
    private void ResetNote()
    {
        // ノートキューをリセット
        m_noteQueue.Clear();
        // Needs the queues and collections created by UpdateStateGameSetup; before that they are
        // null. Clearing first lets StartGame rebuild from scratch on every intro.
        foreach (MOB_InGameNoteMob note in m_noteMobList)
        {
            m_noteQueue.Enqueue(note);
        }

        // タップノートキューをリセット
        m_tapQueue.Clear();
        foreach (MOB_InGameNoteHand tapNote in m_noteHandList)
        {
            m_tapQueue.Enqueue(tapNote);
        }

        // モブ収集情報をリセット
        for (int i = 0; i < m_mobCollectionList.Length; ++i)
        {
            // count goes back to zero as well as the queue, because the every-fifth-hit join rule
            // reads count.
            m_mobCollectionList[i].queue.Clear();
            m_mobCollectionList[i].count = 0;
        }

        // 参加モブリストをリセット
        m_joinMobList.Clear();

        // 特別モブ参加リストをリセット
        m_joinSpecialMobList.Clear();

        // モブ名参照回数テーブルをリセット
        m_mobNameReferenceCountTable.Clear();

        // プロップス
        for (var node = m_notePropsList.First; node != null; node = node.Next)
        {
            // Each prop is returned to its initial state so a replay starts with none shown.
            node.Value.Initialize();
        }
    }

    /// <summary>
    /// 再生時間を取得する
    /// </summary>
    /// <returns>再生時間</returns>
    public float GetPlayTime()
    {
        // Every timing window and the outro delay are measured in this stage play time, not in
        // frame time.
        return m_stage.GetPlayTime();
    }

    /// <summary>
    /// ノートオブジェクトのZ座標を計算する
    /// </summary>
    /// <param name="a_y">Y座標</param>
    /// <returns>Z座標</returns>
    public float CalcNoteObjectPositionZ(float a_y)
    {
        return m_stage.CalcNoteObjectPositionZ(a_y);
    }

    /// <summary>
    /// プレイヤーを移動させる
    /// </summary>
    /// <param name="a_moveY">移動Y座標</param>
    public void MovePlayer(float a_moveY)
    {
        // Only records the request; UpdatePlayerPosition applies it on the next playable frame and
        // clears the flag, so with several calls in one frame the last one wins.
        m_isMovePlayer = true;
        m_playerMoveY = a_moveY;
    }

    /// <summary>
    /// タップを行う
    /// </summary>
    /// <param name="a_tapPosition">タップ座標</param>
    public void Tap(UnityEngine.Vector3 a_tapPosition)
    {
        // Only records the tap; the next JudgeNote consumes it and clears the flag whether or not
        // a hand note used it, and with several taps in one frame the last position wins.
        m_isTap = true;
        m_tapPosition = a_tapPosition;
    }

    #region ノート関連

    /// <summary>
    /// 残りノート数を取得する
    /// </summary>
    /// <returns>残りノート数</returns>
    private int GetRemainNoteCount()
    {
        return m_noteQueue.Count;
    }

    /// <summary>
    /// 現在のノートを取得する
    /// </summary>
    /// <returns>現在のノート</returns>
    private MOB_InGameNoteMob GetCurrentNote()
    {
        // Returns null on an empty queue, which is how the judging loop stops once all mob notes
        // are settled.
        return m_noteQueue.Count > 0 ? m_noteQueue.Peek() : null;
    }

    /// <summary>
    /// ノートを進ませる
    /// </summary>
    /// <param name="a_isSuccess">成功したか</param>
    private void AdvanceNote(bool a_isSuccess)
    {
        // Dequeue throws on an empty queue; every caller reaches here only after GetCurrentNote
        // returned a note.
        MOB_InGameNoteMob note = m_noteQueue.Dequeue();

        if (a_isSuccess)
        {
            // The note kind indexes m_mobCollectionList, so it must be below the stage's mob kind
            // count.
            MobCollection collection = m_mobCollectionList[note.GetNoteObjectKind()];
            collection.queue.Enqueue(note);
            // count grows on every hit even though JoinMob later dequeues entries, so it is the
            // total hits of this kind since reset, not the queue length.
            ++collection.count;
        }
    }

    #endregion

    #region タップノート関連

    /// <summary>
    /// 残りタップノート数を取得する
    /// </summary>
    /// <returns>残りタップノート数</returns>
    private int GetRemainTapNoteCount()
    {
        return m_tapQueue.Count;
    }

    /// <summary>
    /// 現在のタップノートを取得する
    /// </summary>
    /// <returns>現在のタップノート</returns>
    private MOB_InGameNoteHand GetCurrentTapNote()
    {
        return m_tapQueue.Count > 0 ? m_tapQueue.Peek() : null;
    }

    /// <summary>
    /// タップノートを進ませる
    /// </summary>
    private void AdvanceTapNote()
    {
        // Drops the head hand note; the hit or miss has already been recorded by the caller.
        m_tapQueue.Dequeue();
    }

    #endregion

    /// <summary>
    /// プレイヤーの座標を更新する
    /// </summary>
    private void UpdatePlayerPosition()
    {
        // Vector3 is a struct, so this is a local copy that is edited and written back at the end.
        UnityEngine.Vector3 position = m_player.position;

        if (m_isMovePlayer)
        {
            // An explicit move sets y to the requested value less 80, clamped by the stage; a
            // request of 300 aims at 220 before clamping. Z is then derived from y.
            position.y = m_stage.ClampNoteObjectPositionY(m_playerMoveY - 80f);
            position.z = m_stage.CalcPlayerPositionZ(position.y);

            m_isMovePlayer = false;
        }
        else
        {
            // Without a request the player drifts toward the stage height for 0.5. Lerp with t
            // equal to deltaTime closes that fraction of the gap each frame, about one sixtieth at
            // 60 fps, so the return is gradual.
            float playerPositionY = m_stage.CalcPlayerPositionY(0.5f);
            position.y = UnityEngine.Mathf.Lerp(position.y, playerPositionY, UnityEngine.Time.deltaTime);
            position.z = m_stage.CalcPlayerPositionZ(position.y);
        }

        // The mask and the formation are placed at the same point, so both track the player every
        // frame.
        m_player.position = position;
        m_base.SetMaskPosition(position);
        m_stage.GetFormation().SetPosition(position);
    }

    /// <summary>
    /// コンボをリセットする
    /// </summary>
    private void ResetCombo()
    {
        // Rescaling immediately makes a broken combo shrink the mask to zero in the same frame.
        m_comboCount = 0;
        UpdateMaskScale();
    }

    /// <summary>
    /// コンボを追加する
    /// </summary>
    private void AddCombo()
    {
        // The combo stops at 64, so the mask scale never exceeds 1.
        m_comboCount = UnityEngine.Mathf.Min(m_comboCount + 1, ComboMax);
        UpdateMaskScale();
    }

    /// <summary>
    /// マスクの大きさを更新する
    /// </summary>
    private void UpdateMaskScale()
    {
        // Float division gives the mask scale; a combo of 16 gives 0.25, the cap of 64 gives 1.
        float scale = (float)m_comboCount / ComboMax;
        m_base.UpdateMaskScale(scale);
    }

    #region ノート判定処理

    /// <summary>
    /// ノートの判定を行う
    /// </summary>
    private void JudgeNote()
    {
        // The player position is sampled once, so every mob note settled this frame is judged
        // against the same height. Each loop repeats while the call advanced its queue, so several
        // notes whose windows closed are settled in one frame. The tap flag is cleared afterwards
        // so a tap counts only in the frame it arrived.
        UnityEngine.Vector3 position = m_player.position;

        // 現在のノートを判定
        while (_JudgeNote(position))
        {
        }

        // 現在のタップノートを判定
        while (_JudgeNoteTap())
        {
        }

        // タップをリセットする
        m_isTap = false;
    }

    /// <summary>
    /// ノートの判定を行う
    /// </summary>
    /// <param name="a_playerPosition">プレイヤー座標</param>
    /// <returns>対象が進んだか</returns>
    private bool _JudgeNote(UnityEngine.Vector3 a_playerPosition)
    {
        // Returns true only when the head note was removed, telling JudgeNote to examine the next
        // one.
        MOB_InGameNoteMob note = GetCurrentNote();
        if (note == null)
        {
            return false;
        }

        // The window runs from 0.1 s before the note time to 1/30 s after it, inclusive at the
        // end; a note at 10 s is judged from 9.9 s to about 10.033 s.
        float time = m_stage.GetPlayTime();
        float noteTime = note.GetNoteTime();
        float noteTimeStart = noteTime - HitTimingStart;
        float noteTimeEnd = noteTime + HitTimingEnd;

        // 開始判断前
        if (time < noteTimeStart)
        {
            // Returning false ends the loop, so notes behind the head are not looked at this
            // frame.
            return false;
        }

        // 判定
        if (time <= noteTimeEnd)
        {
            // Inside the window the result rests on height; if the player is out of range the note
            // stays at the head and is tried again on later frames until the window closes.
            return _JudgeNoteMob(note, a_playerPosition);
        }
        // 失敗
        else
        {
            // Once the window has passed the note counts as missed: it goes to no collection and
            // the combo resets. Returning true lets the loop settle the next note.
            this.AdvanceNote(false);
            this.ResetCombo();
        }

        return true;
    }

    /// <summary>
    /// ノートモブの判定を行う
    /// </summary>
    /// <param name="a_note">対象ノート</param>
    /// <param name="a_playerPosition">プレイヤー座標</param>
    /// <returns>対象が進んだか</returns>
    private bool _JudgeNoteMob(MOB_InGameNoteMob a_note, UnityEngine.Vector3 a_playerPosition)
    {
        // 高さの判定
        float targetY = a_note.GetPosition().y;
        // The player must be within 64 of the note's y, bounds inclusive, to hit at all.
        float minY = targetY - HeightRange;
        float maxY = targetY + HeightRange;
        float playerY = a_playerPosition.y;
        // Out of range nothing is recorded and the note remains queued, so a late move inside the
        // window can still hit it.
        if (playerY < minY || maxY < playerY)
        {
            // 失敗処理は行わない
            return false;
        }

        // エフェクトの再生
        float minYBest = targetY - HeightBestRange;
        float maxYBest = targetY + HeightBestRange;
        // For a target y of 100, 68..132 is excellent and 36..164 (within HeightRange) is good.
        bool isBest = (minYBest <= playerY && playerY <= maxYBest);
        {
            // The two counters feed the achievement rate at the outro, excellent weighing 1.0 and
            // good 0.5.
            if (isBest)
            {
                // 最高の当たり 
                m_base.PlayHitExcelentEffect(a_playerPosition);
                m_base.PlayExcelentMobEffect(a_note.transform);
                ++m_excelentHitCount;
            }
            else
            {
                // 惜しい当たり
                m_base.PlayHitGoodEffect(a_playerPosition);
                m_base.PlayGoodMobEffect(a_note.transform);
                ++m_goodHitCount;
            }

            a_note.Hit();
        }

        // 進める
        this.AdvanceNote(true);

        // コンボを追加する
        this.AddCombo();

        // SEの再生
        {
            // The hit sound is delayed by the time still left until the note time, never negative;
            // a hit 0.05 s early plays the sound 0.05 s later, on the beat.
            float delay = UnityEngine.Mathf.Max(a_note.GetNoteTime() - GetPlayTime(), 0f);
            m_stage.GetAudioPlayer().PlayMobHitSE(delay);
        }

        // モブ回収
        {
            // AdvanceNote above has already enqueued this note into its kind's collection, so
            // JoinMob takes the oldest hit mob of this kind still waiting, not necessarily this
            // one.
            MobCollection mobCollection = m_mobCollectionList[a_note.GetNoteObjectKind()];
            MOB_InGameFormation formation = m_stage.GetFormation();

            // 特別モブ
            if (a_note.IsSpecial())
            {
                // A special mob tries to join on every hit while special places remain, and places
                // are filled in order because the index is the current list count.
                if (m_joinSpecialMobList.Count < formation.GetSpecialPlaceNum())
                {
                    UnityEngine.Transform placeTransform = formation.GetSPPlace(m_joinSpecialMobList.Count);
                    this.JoinMob(mobCollection, placeTransform, m_joinSpecialMobList);
                }
            }
            else
            {
                // A regular mob tries to join only when its kind's hit count is a multiple of 5
                // and places remain. With hits of one kind, the 1st to 4th join nobody and the 5th
                // brings in the mob of the 1st hit.
                if ((m_mobCollectionList[a_note.GetNoteObjectKind()].count % 5 == 0) && m_joinMobList.Count < formation.GetPlaceNum())
                {
                    UnityEngine.Transform placeTransform = formation.GetPlace(m_joinMobList.Count);
                    this.JoinMob(mobCollection, placeTransform, m_joinMobList);
                }
            }
        }

        // A hit always advances the queue, so the caller keeps judging.
        return true;
    }

    /// <summary>
    /// タップノートの判定を行う
    /// </summary>
    /// <returns>対象が進んだか</returns>
    private bool _JudgeNoteTap()
    {
        // The tap window runs from 1/3 s before the note time to 1/6 s after; a note at 10 s
        // accepts taps from about 9.667 s to about 10.167 s.
        MOB_InGameNoteHand tapNote = GetCurrentTapNote();
        if (tapNote == null)
        {
            return false;
        }

        float time = m_stage.GetPlayTime();
        float noteTime = tapNote.GetNoteTime();
        float noteTimeStart = noteTime - TapTimingStart;
        float noteTimeEnd = noteTime + TapTimingEnd;

        // 開始判断前
        if (time < noteTimeStart)
        {
            return false;
        }

        // 判定
        if (time <= noteTimeEnd)
        {
            // Inside the window without a tap the note waits. A tap is used by at most one hand
            // note per frame because the flag is cleared before checking position.
            if (!m_isTap)
            {
                return false;
            }

            // タップを終わらせる
            m_isTap = false;

            // 範囲判定
            {
                // The accepted area is x within 128 of the note and y from the note's y up to 256
                // above it, bounds inclusive; for a note at (0, 100) that is x from -128 to 128
                // and y from 100 to 356.
                UnityEngine.Vector3 position = tapNote.GetPosition();
                
                float playerXMin = position.x - TapWidthRange;
                float playerXMax = position.x + TapWidthRange;
                float playerYMin = position.y;
                float playerYMax = position.y + TapHeightRange;

                bool fail = false;
                
                // Either axis out of range fails the tap, so a tap must satisfy both.
                if (playerXMin > this.m_tapPosition.x ||playerXMax < this.m_tapPosition.x)
                {
                    fail = true;
                }

                if (playerYMin > this.m_tapPosition.y || playerYMax < this.m_tapPosition.y)
                {
                    fail = true;
                }

                // A tap inside the area always counts as excellent; hand notes have no good grade.
                if (!fail)
                {
                    // 最高の当たり
                    m_base.PlayHitExcelentEffect(this.m_tapPosition);
                    m_base.PlayExcelentMobEffect(tapNote.transform);
                    tapNote.Hit();
                    ++m_excelentHitCount;

                    // コンボを追加する
                    this.AddCombo();

                    // 進める
                    this.AdvanceTapNote();

                    // SEの再生
                    {
                        // Tap sounds play at once, unlike mob hits which wait for the note time.
                        m_stage.GetAudioPlayer().PlayHandTapSE(0f);
                    }
                }
                else
                {
                    // A tap in the window but outside the area is a miss: the note is told, the
                    // combo resets and the note is dropped.
                    tapNote.Miss();
                    // リセットする
                    this.ResetCombo();

                    // 進める
                    this.AdvanceTapNote();
                }
            }
        }
        // 失敗
        else
        {
            // リセットする
            this.ResetCombo();

            // 進める
            this.AdvanceTapNote();
        }

        // Every branch that reaches here removed the head hand note, so the loop continues with
        // the next one.
        return true;
    }

    #endregion

    /// <summary>
    /// モブの参加処理を行う
    /// </summary>
    /// <param name="a_mobCollection">モブ収集情報</param>
    /// <param name="a_place">参加場所</param>
    private void JoinMob(MobCollection a_mobCollection, UnityEngine.Transform a_place, List<MOB_InGameNoteMob> a_joinList)
    {
        // With nothing collected for the kind no one joins, and the place stays free for a later
        // hit.
        if (a_mobCollection.queue.Count == 0)
        {
            return;
        }

        // The dequeued mob is placed at the slot, listed as joined, and given the follow effect.
        MOB_InGameNoteMob joinMob = a_mobCollection.queue.Dequeue();
        joinMob.Join(a_place);
        a_joinList.Add(joinMob);

        m_base.PlayFollowMobEffect(joinMob.transform);

        // A per-keyword count picks which name variant this join shows, so repeated joins of the
        // same keyword show different names.
        string nameKeyword = joinMob.GetNameKeyword();
        int nameReferenceCount = 0;

        // 参照回数テーブルに入っていない場合は登録する
        if (!this.m_mobNameReferenceCountTable.TryGetValue(nameKeyword, out nameReferenceCount))
        {
            // A keyword seen for the first time is stored at 0, and TryGetValue has already set
            // nameReferenceCount to 0, so the first join uses index 1.
            this.m_mobNameReferenceCountTable.Add(nameKeyword, 0);
        }

        // 参照回数を増やす
        ++this.m_mobNameReferenceCountTable[nameKeyword];

        // ルートメッセージを取得する
        int nameRootKeyIndex = nameReferenceCount % joinMob.GetNameMax() + 1;
        // The index is the count before this join modulo GetNameMax, plus one, so it is 1-based
        // and cycles; with a max of 3, successive joins of one keyword use 1, 2, 3, 1.
        string nameKey = joinMob.GetNameKey(nameRootKeyIndex);
        // The key is resolved in the IN_GAME message sheet, and the resulting text is added to the
        // result display's name list.
        string nameMessage = MOB_ParamMessageManager.Instance.GetMessage(MOB_ParamMessageManager.SHEET.IN_GAME, nameKey);
        m_result.EntryMobName(nameMessage);
    }

    #region プロップス機能

    /// <summary>
    /// 発動しているプロップスを判定する
    /// </summary>
    private void JudgeActivatedProps()
    {
        // スクリーン領域を取得する
        UnityEngine.Camera mainCamera = m_base.GetMainCamera();
        // Half the visible width of an orthographic camera is its size times its aspect; size 360
        // at 16:9 gives 640.
        float screenHalfWidth = mainCamera.orthographicSize * mainCamera.aspect;

        // レイキャストの準備
        UnityEngine.Collider maskCollider = m_base.GetMaskCollider();
        // Rays start one unit in front of the mask in z and point along +z, so a ray hits only
        // when the prop's x and y lie over the mask.
        float originZ = maskCollider.transform.position.z - 1.0f;
        float playTime = GetPlayTime();

        for (var node = m_notePropsList.First; node != null; node = node.Next)
        {
            var noteProps = node.Value;

            if (!noteProps.IsActive())
            {
                continue;
            }

            var positon = noteProps.GetPosition();

            // A prop horizontally off screen is skipped entirely and keeps whatever shown or
            // hidden state it had.
            if (positon.x < -screenHalfWidth || screenHalfWidth < positon.x)
            {
                continue;
            }

            var ray = new UnityEngine.Ray(new UnityEngine.Vector3(positon.x, positon.y, originZ), UnityEngine.Vector3.forward);
            UnityEngine.RaycastHit hitInfo;

            // Collider.Raycast tests only the mask collider, so other colliders in the scene
            // cannot block or trigger a prop.
            if (maskCollider.Raycast(ray, out hitInfo, float.MaxValue))
            {
                // The current play time is passed on each frame the prop stays over the mask.
                noteProps.Show(playTime);
            }
            else
            {
                noteProps.Hide();
            }
        }
    }

    #endregion

    #region ゲーム進行物

    /// <summary>
    /// サイクル処理
    /// </summary>
    public void Update()
    {
        // Init, GameSetupEnd and GameEnd have no case, so Update does nothing while waiting in
        // them.
        switch (m_state)
        {
            case State.StageLoad:
                this.UpdateStateStageLoad();
                break;

            case State.BaseLoad:
                this.UpdateStateBaseLoad();
                break;

            case State.GameSetup:
                this.UpdateStateGameSetup();
                break;

            case State.GameIntro:
                this.UpdateStateGameIntro();
                break;

            case State.GamePlayable:
                this.UpdateStateGamePlayable();
                break;

            case State.GameOutro:
                this.UpdateStateGameOutro();
                break;
        }
    }

    /// <summary>
    /// ゲームをセットアップする
    /// </summary>
    /// <param name="a_musicId">音楽ID</param>
    /// <param name="a_difficultyLevel">難易度</param>
    /// <param name="a_playerId">プレイヤーID</param>
    public void SetupGame(int a_musicId, MOB_GAME_DEFINE.MUSIC_DIFFICULTY a_difficultyLevel, int a_playerId)
    {
        m_musicId = a_musicId;
        m_difficulty = a_difficultyLevel;
        m_playerId = a_playerId;

        // Storing the ids must precede StartStateStageLoad, which looks up the music by m_musicId.
        StartStateStageLoad();
    }

    /// <summary>
    /// セットアップが終了しているか
    /// </summary>
    /// <returns>セットアップの終了判定</returns>
    public bool IsSetupEnd()
    {
        // GameSetupEnd is reached one frame after the base scene finishes loading, when
        // UpdateStateGameSetup has built the queues and collections.
        return m_state == State.GameSetupEnd;
    }

    /// <summary>
    /// ゲームを開始する
    /// </summary>
    public void StartGame()
    {
        // Expected after IsSetupEnd is true; each call resets notes, counters and combo, so the
        // same loaded stage can be replayed.
        StartStateGameIntro();
    }

    /// <summary>
    /// Outroを開始する
    /// </summary>
    /// <param name="a_scrollStopTime">スクロール停止時間</param>
    public void OnOutroStart(float a_scrollStopTime)
    {
        // Without a registered goal the outro is never entered and the game stays playable.
        if (m_goal == null)
        {
            return;
        }
        // プレイヤーの終了位置処理
        m_player.Arrange(this.m_goal.GetPlayerLocator(), a_scrollStopTime);

        // モブの終了位置処理
        for (int i = 0; i < this.m_joinMobList.Count; ++i)
        {
            // A missing locator leaves that mob where it stands; only mobs with a locator are
            // arranged.
            UnityEngine.Transform locator = this.m_goal.GetMobLocator(i);
            if (locator != null)
            {
                this.m_joinMobList[i].Arrange(locator, a_scrollStopTime);
            }
        }
        // 特別モブの終了位置処理
        for (int i = 0; i < this.m_joinSpecialMobList.Count; ++i)
        {
            UnityEngine.Transform locator = this.m_goal.GetSpecialMobLocator(i);
            if (locator != null)
            {
                this.m_joinSpecialMobList[i].Arrange(locator, a_scrollStopTime);
            }
        }

        // The mask switches to result mode before the state changes, so the first outro frame
        // already uses it.
        m_base.SetMaskResultMode();
        StartStateGameOutro();
    }

    /// <summary>
    /// ゲームが終了しているか
    /// </summary>
    /// <returns>ゲームの終了判定</returns>
    public bool IsGameEnd()
    {
        // Callers poll this after the outro; it turns true only once the score has been
        // registered.
        return m_state == State.GameEnd;
    }

    /// <summary>
    /// ゲームを終了する
    /// </summary>
    public void ExitGame()
    {
        // ゲーム中オブジェクトを破壊する
        UnityEngine.Object.Destroy(m_base.gameObject);
        // After the reset below the queues, collections and join lists are null, so SetupGame must
        // run again before StartGame.
        UnityEngine.Object.Destroy(m_stage.gameObject);
        UnityEngine.Object.Destroy(m_player.gameObject);

        // リセットする
        {
            m_musicId = 0;
            m_difficulty = MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY;
            m_playerId = 0;
            m_stageLoadRequest = null;
            m_baseLoadRequest = null;

            m_noteQueue = null;
            m_tapQueue = null;
            m_mobCollectionList = null;
            m_joinMobList = null;
            m_joinSpecialMobList = null;
            m_mobNameReferenceCountTable = null;
        }
    }

    #region 状態：初期化

    /// <summary>
    /// 状態をステージロードに設定する
    /// </summary>
    private void StartStateStageLoad()
    {
        m_state = State.StageLoad;

        // ステージの取得
        MOB_List_Music music = MOB_ParamManager.Instance.GetMusic().Find(tmp => tmp.music_id == m_musicId);
        // The music id must exist in the parameter list, or music is null here. The non-additive
        // load replaces the current scene with the one named by the music's audio_asset_id.
        m_stageLoadRequest = UnityEngine.Application.LoadLevelAsync(music.audio_asset_id);
    }

    /// <summary>
    /// 状態：ステージロードのサイクル
    /// </summary>
    private void UpdateStateStageLoad()
    {
        // Polled once per frame until the load finishes; the stage scene is expected to register
        // its stage before the base scene is needed.
        if (!m_stageLoadRequest.isDone)
        {
            return;
        }

        StartStateBaseLoad();
    }

    /// <summary>
    /// 状態をベースロードに設定する
    /// </summary>
    private void StartStateBaseLoad()
    {
        m_state = State.BaseLoad;
        // The additive load keeps the stage scene loaded alongside the base scene.
        m_baseLoadRequest = UnityEngine.Application.LoadLevelAdditiveAsync("InGame_Base");
    }

    /// <summary>
    /// 状態：ベースロードのサイクル
    /// </summary>
    private void UpdateStateBaseLoad()
    {
        if (!m_baseLoadRequest.isDone)
        {
            return;
        }

        StartStateGameSetup();
    }

    /// <summary>
    /// 状態をゲームセットアップに設定する
    /// </summary>
    private void StartStateGameSetup()
    {
        m_state = State.GameSetup;

        // 文字フォントの準備
        {
            // Every IN_GAME message and all ten digits are joined into one string so the font can
            // prepare those glyphs at size 24 before play.
            string loadChars = null;
            var messageTable = MOB_ParamMessageManager.Instance.GetMessageTable(MOB_ParamMessageManager.SHEET.IN_GAME);
            foreach (string message in messageTable.Values)
            {
                loadChars += message;
            }
            loadChars += "0123456789";

            NGUIText.fontSize = 24;
            NGUIText.fontStyle = UnityEngine.FontStyle.Normal;
            NGUIText.Update();
            NGUIText.Prepare(loadChars);
        }
        
        // ステージのセットアップ
        m_stage.Setup(m_difficulty);

        // リザルト情報の取得
        m_result = m_base.GetResult();

        // 編隊情報の初期化
        var formation = m_stage.GetFormation();
        // The result display is sized for every formation place, regular and special together.
        int mobNum = formation.GetPlaceNum() + formation.GetSpecialPlaceNum();
        m_result.Setup(mobNum);

        // プレイヤーのインスタンス化
        UnityEngine.GameObject playerObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("InGame/InGamePlayer01")) as UnityEngine.GameObject;
        {
            // The new player instance is set up here; the game reads it through m_player, which is
            // filled by EntryPlayer.
            MOB_InGamePlayer player = playerObject.GetComponent<MOB_InGamePlayer>();
            player.Setup();
        }
    }

    /// <summary>
    /// 状態：ゲームセットアップのサイクル
    /// </summary>
    private void UpdateStateGameSetup()
    {
        // キュー系の初期化
        {
            // Capacities match the registered note counts, so filling the queues in ResetNote
            // needs no growth.
            m_noteQueue = new Queue<MOB_InGameNoteMob>(m_noteMobList.Count);
            m_tapQueue = new Queue<MOB_InGameNoteHand>(m_noteHandList.Count);
        }

        // 編隊情報の初期化
        var formation = m_stage.GetFormation();

        // 参加リストの初期化
        {
            m_joinMobList = new List<MOB_InGameNoteMob>(formation.GetPlaceNum());
            m_joinSpecialMobList = new List<MOB_InGameNoteMob>(formation.GetSpecialPlaceNum());
            m_mobNameReferenceCountTable = new Dictionary<string, int>();
        }

        // モブ収集情報の初期化
        {
            // モブの種類情報の取得
            int[] mobKindCountList = new int[m_stage.GetNoteMobKindCount()];
            List<MOB_List_Note> noteList = m_stage.GetNoteList();
            for (int i = 0; i < noteList.Count; ++i)
            {
                // Each note's mobType is tallied, so mobType must be below GetNoteMobKindCount;
                // two notes of type 0 and one of type 2 give counts {2, 0, 1}.
                ++mobKindCountList[noteList[i].mobType];
            }

            // モブ収集情報の初期化
            m_mobCollectionList = new MobCollection[m_stage.GetNoteMobKindCount()];
            for (int i = 0; i < m_mobCollectionList.Length; ++i)
            {
                // Each kind's queue is sized to its note count, enough to hold every hit of that
                // kind.
                m_mobCollectionList[i] = new MobCollection()
                {
                    queue = new Queue<MOB_InGameNoteMob>(mobKindCountList[i])
                };
            }
        }

        // 終了
        m_state = State.GameSetupEnd;
    }

    #endregion

    #region 状態：ゲーム開始前

    /// <summary>
    /// 状態をゲーム開始イントロに設定する
    /// </summary>
    private void StartStateGameIntro()
    {
        // The stage is stopped before notes and the stage are reset, so no play time advances
        // while the intro rebuilds state.
        m_state = State.GameIntro;

        // ステージを停止する
        m_stage.Stop();

        // ノート情報をリセットする
        ResetNote();

        // プレイヤー座標を初期位置に設定する
        m_player.position = m_stage.GetPlayerStartPosition();
        // The player is placed at the stage start before initialization and before the first
        // position update.
        m_player.Initizalie();

        // ステージを初期化する
        m_stage.Initialize();

        // カメラを有効にする
        m_base.SetCameraEnable(true);

        // マスク
        m_base.SetMaskNormalMode();

        // リザルトを初期化する
        m_result.Initialize();

        // 加算情報をリセットする
        m_goodHitCount = 0;
        // Hit counters and combo are cleared together; ResetCombo also sets the mask back to zero
        // scale.
        m_excelentHitCount = 0;
        this.ResetCombo();

        // カメラを移動する
        m_base.SetCameraPosition(new UnityEngine.Vector3(640f, 0, 0));
        // The camera starts 640 to the right and moves back to the origin with a duration of 2;
        // UpdateStateGameIntro stays empty because this callback chain is what moves the game on.
        m_base.MoveCamera(UnityEngine.Vector3.zero, 2f, GameIntro_OnCameraMoveEnd);
    }

    private void GameIntro_OnCameraMoveEnd()
    {
        // The start effect plays at the player once the camera arrives, and its completion starts
        // play.
        m_base.PlayStartEffect(m_player.position, GameIntro_OnStartEffectFinished);
    }

    private void GameIntro_OnStartEffectFinished(MOB_InGameEffect a_effect)
    {
        // Play begins only after the start effect finishes, so no note is judged during the intro.
        StartStateGamePlayable();
    }

    /// <summary>
    /// 状態：ゲーム開始イントロのサイクル
    /// </summary>
    private void UpdateStateGameIntro()
    {

    }

    #endregion

    #region 状態：プレイ中

    /// <summary>
    /// 状態をゲームプレイ中に設定する
    /// </summary>
    private void StartStateGamePlayable()
    {
        // Marks the base playable and then starts the stage, so its play time begins to run.
        m_state = State.GamePlayable;
        m_base.SetPlayable(true);

        // ステージを動かす
        m_stage.Play();
    }

    /// <summary>
    /// 状態：ゲームプレイ中のサイクル
    /// </summary>
    private void UpdateStateGamePlayable()
    {
        // メモリ解放
        if (UnityEngine.Time.frameCount % 30 == 0)
        {
            // A forced garbage collection runs on every 30th frame during play.
            System.GC.Collect();
        }

        // プレイヤー座標を更新する
        this.UpdatePlayerPosition();

        // ノートの判定
        this.JudgeNote();
        
        // プロップス機能の反応を見る
        this.JudgeActivatedProps();
    }

    #endregion

    #region 状態：プレイ終了後

    /// <summary>
    /// 状態をゲーム終了アウトロに設定する
    /// </summary>
    private void StartStateGameOutro()
    {
        // The outro start is stored in stage play time, the clock the one-second result delay is
        // measured against.
        m_state = State.GameOutro;
        m_outroStartTime = m_stage.GetPlayTime();
        m_isFinishPose = false;
    }

    /// <summary>
    /// 状態：ゲーム終了アウトロのサイクル
    /// </summary>
    private void UpdateStateGameOutro()
    {
        // The mask keeps following the player while it moves to its goal locator.
        m_base.SetMaskPosition(m_player.position);

        // The finish pose and its sound are triggered once, on the first outro frame where the
        // stage reports it has ended.
        if (!m_isFinishPose && m_stage.IsEnd())
        {
            // 終了ポーズの開始
            m_player.FinishPose();
            for (int i = 0; i < m_joinMobList.Count; ++i)
            {
                m_joinMobList[i].FinishPose();
            }
            for (int i = 0; i < m_joinSpecialMobList.Count; ++i)
            {
                m_joinSpecialMobList[i].FinishPose();
            }

            // SEの再生
            {
                m_stage.GetAudioPlayer().PlayFinishPoseSE();
            }

            m_isFinishPose = true;
        }

        // リザルトが無くなったら終了する
        if (m_result.IsEnd())
        {
            // When the result display has finished, the score is registered and the state becomes
            // GameEnd.
            StartStateGameEnd();
        }
        else
        {
            // プレイ開始
            if (!m_result.IsPlaying())
            {
                // 開始時間からちょっと立ったら
                float playTime = m_stage.GetPlayTime();
                // The result starts only after at least one second of play time past the outro
                // start and only while it is not already playing.
                float elapsedTime = playTime - m_outroStartTime;
                if (elapsedTime >= 1f)
                {
                    float rate = 0f;
                    // The rate weights good hits by 0.5 and excellent by 1.0 over all notes; 100
                    // notes with 60 excellent and 20 good give (20 × 0.5 + 60) / 100 = 0.7. With
                    // no notes the rate stays 0.
                    int totalNoteNum =GetTotalNoteNum();
                    if (totalNoteNum > 0)
                    {
                        // 達成率を計算する
                        rate = (m_goodHitCount * GoodHitPoint + m_excelentHitCount * ExcelentHitPoint) / totalNoteNum;
                    }

                    // 結果を計算する
                    m_result = m_base.GetResult();
                    // The scroll duration passed to the result is the remaining BGM length minus 2 s.
                    float scrollDuration = m_stage.GetAudioPlayer().GetBGMLength() - playTime - 2f;
                    // The score returned by the result display is what StartStateGameEnd saves.
                    m_score = m_result.Play(rate, scrollDuration);
                }
            }
        }
    }

    #endregion

    #region 状態：プレイ終了

    /// <summary>
    /// 状態をゲーム終了に設定する
    /// </summary>
    private void StartStateGameEnd()
    {
        // スコア登録
        {
            // Full combo here means every note was hit as good or excellent, judged from hit
            // counts, not from the capped combo counter.
            int hitCount = m_goodHitCount + m_excelentHitCount;
            bool isFullCombo = (hitCount == GetTotalNoteNum());
            // With debug enabled the score is not saved.
            if (!isDebugEnable)
            {
                MOB_UserData.Instance.RegistScore(m_musicId, m_difficulty, m_score, hitCount, true, isFullCombo);
            }
        }

        m_state = State.GameEnd;
    }

    /// <summary>
    /// 状態をゲーム終了前に設定する
    /// </summary>
    private void StartStateGameExit()
    {
    }

    #endregion

    #endregion

    /// <summary>
    /// モブ収集情報を表現するクラス
    /// </summary>
    private class MobCollection
    {
        /// <summary>
        /// queue holds hit mobs of one kind still waiting to join; count is that kind's total hits
        /// since the last reset.
        /// </summary>
        public Queue<MOB_InGameNoteMob> queue;
        public int count;
    }

    /// <summary>
    /// 状態
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Init is the default value, so a fresh instance starts idle.
        /// </summary>
        Init,
        StageLoad,
        BaseLoad,
        GameSetup,
        GameSetupEnd,
        GameIntro,
        GamePlayable,
        GameOutro,
        GameEnd,
    }
}
