/*
 * Shows the end-of-song result screen: a strip of mob names scrolls past, then per-category
 * scores, a total and a comment appear. Setup builds one label per two names, Initialize clears
 * the labels and hides the object, EntryMobName fills the labels, and Play lays them out, computes
 * the scores and starts the frame tween. Update then steps through the timed states FrameIn,
 * MobNameScroll and ScoreAnnounce; an outside call to OnScoreDisplay moves it to EndDelay, and
 * from there it reaches End. Callers poll IsPlaying and IsEnd, and every state change restamps the
 * timer that the timed steps read.
 */
using UnityEngine;
using System.Collections.Generic;

public class MOB_InGameResult : MonoBehaviour
{
    [SerializeField]
    private float m_endDelay = 2.5f;

    [SerializeField]
    private Camera m_camera;

    [SerializeField]
    private UIRoot m_uiRoot;

    [SerializeField]
    private UITweener m_mobNameScrollBGTweener;

    [SerializeField]
    private Transform m_mobNameScrollPivot;

    [SerializeField]
    private Transform m_mobNameRoot;

    [SerializeField]
    private UILabel m_mobNameLabelTemplate;

    /// <summary>
    /// Set by Play; the number of seconds the name strip takes to cover its full scroll size.
    /// </summary>
    private float m_mobNameScrollDuration;

    /// <summary>
    /// Pivot x when scrolling starts: half the screen width, so the strip begins at the right edge.
    /// </summary>
    private float m_mobNameScrollStartX;

    /// <summary>
    /// Total travel: the laid-out text width plus one screen width, so the end of the strip reaches
    /// the left edge when progress is 1.
    /// </summary>
    private float m_mobNameScrollSize;

    private List<UILabel> m_mobNameLabelList;

    /// <summary>
    /// Names entered since Initialize. Entry n goes to label n / 2, as its first line when n is
    /// even and its second line when n is odd.
    /// </summary>
    private int m_mobNameEntryCount;

    [SerializeField]
    private UILabel[] m_scoreLabelList;

    [SerializeField]
    private UILabel m_totalScoreLabel;

    [SerializeField]
    private UITweener m_scoreAnnounceTweener;

    [SerializeField]
    private UILabel m_resultCommentLabel;

    /// <summary>
    /// One band of the comment lookup. Play takes the first entry whose border is at or above the
    /// total, then builds a message key from keyword plus a two-digit random number from 01 to max.
    /// </summary>
    [System.Serializable]
    public class ResultCommentTable
    {
        public string keyword;

        public int max;

        public int border;
    }

    [SerializeField]
    private ResultCommentTable[] m_resultCommentTable;

    [SerializeField]
    private MOB_AudioTrigger m_starAudioTrigger;

    /// <summary>
    /// Maps an accuracy rate to a category score; each curve in ScoreFuncTable goes from 0 at rate
    /// 0 to 20 at rate 1.
    /// </summary>
    private delegate int ScoreFunc(float a_accuracyRate);

    /// <summary>
    /// The curves differ in shape, and entry j feeds score label j. At rate 0.5 they give 5, 15,
    /// 15, 18 and 2, so five labels total 55. Rounding down for the first and last curves and up
    /// for the others moves each score by less than one point.
    /// </summary>
    private static readonly ScoreFunc[] ScoreFuncTable = new ScoreFunc[]
    {
        delegate(float a_accuracyRate)
        {
            return Mathf.FloorToInt(Mathf.Pow(a_accuracyRate, 2.0f) * 20.0f);
        },
        delegate(float a_accuracyRate)
        {
            return Mathf.CeilToInt((1.0f - Mathf.Pow(1.0f - a_accuracyRate, 2.0f)) * 20.0f);
        },
        delegate(float a_accuracyRate)
        {
            return Mathf.CeilToInt(Mathf.Sin(a_accuracyRate * (Mathf.PI / 2.0f)) * 20.0f);
        },
        delegate(float a_accuracyRate)
        {
            return Mathf.CeilToInt((1.0f - Mathf.Pow(1.0f - a_accuracyRate, 3.0f)) * 20.0f);
        },
        delegate(float a_accuracyRate)
        {
            return Mathf.FloorToInt(Mathf.Pow(a_accuracyRate, 3.0f) * 20.0f);
        }
    };

    private State _state;

    /// <summary>
    /// Assigning m_state also stamps m_stateStartTime, so GetStateTimer measures the seconds spent
    /// in the current state; assigning the same state again restarts the timer.
    /// </summary>
    private State m_state
    {
        get
        {
            return this._state;
        }
        set
        {
            this._state = value;
            this.m_stateStartTime = Time.time;
        }
    }

    private float m_stateStartTime;

    private float GetStateTimer()
    {
        return Time.time - this.m_stateStartTime;
    }

    /// <summary>
    /// Destroys any labels left from an earlier Setup, then clones the template under
    /// m_mobNameRoot, one label per two names: a_mobNameMax 5 gives Mathf.CeilToInt(2.5) = 3
    /// labels. This must run before Initialize, which walks this list.
    /// </summary>
    public void Setup(int a_mobNameMax)
    {
        if (this.m_mobNameLabelList != null)
        {
            for (int i = 0; i < this.m_mobNameLabelList.Count; i++)
            {
                if (this.m_mobNameLabelList[i] == null)
                {
                }
                else
                {
                    UnityEngine.Object.Destroy(this.m_mobNameLabelList[i].gameObject);
                }
            }
        }

        int labelCount = Mathf.CeilToInt(a_mobNameMax / 2f);
        this.m_mobNameLabelList = new List<UILabel>(labelCount / 2);
        for (int i = 0; i < labelCount; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(this.m_mobNameLabelTemplate.gameObject) as GameObject;
            go.transform.parent = this.m_mobNameRoot;
            // Setting parent keeps the clone's world placement, so local position and scale are
            // reset to put it at the root's origin.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            this.m_mobNameLabelList.Add(go.GetComponent<UILabel>());
        }
    }

    /// <summary>
    /// Returns to Init, clears each label's text, position and active flag, and hides the whole
    /// object. EntryMobName appends to the text, so it depends on this reset to start from empty.
    /// </summary>
    public void Initialize()
    {
        this.m_state = State.Init;
        this.m_mobNameEntryCount = 0;
        for (int i = 0; i < this.m_mobNameLabelList.Count; i++)
        {
            if (this.m_mobNameLabelList[i] == null)
            {
            }
            else
            {
                this.m_mobNameLabelList[i].text = string.Empty;
                this.m_mobNameLabelList[i].transform.localPosition = Vector3.zero;
                this.m_mobNameLabelList[i].gameObject.SetActive(false);
            }
        }

        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Packs two names per label: with three entries, label 0 holds "A\nB" and label 1 holds "C".
    /// Activating a label on even entries is what marks it for layout in Play.
    /// </summary>
    public void EntryMobName(string a_mobName)
    {
        int labelIndex = this.m_mobNameEntryCount / 2;
        UILabel label = this.m_mobNameLabelList[labelIndex];
        if (this.m_mobNameEntryCount % 2 == 0)
        {
            label.gameObject.SetActive(true);
            label.text += a_mobName;
        }
        else
        {
            label.text = label.text + "\n" + a_mobName;
        }

        this.m_mobNameEntryCount++;
    }

    /// <summary>
    /// Shows the screen, restarts the frame tween, places the active labels in a row, computes the
    /// scores from a_accuracyRate and returns their total. The scrolling itself happens in Update.
    /// </summary>
    public int Play(float a_accuracyRate, float a_mobNameScrollDuration)
    {
        this.m_state = State.FrameIn;
        base.gameObject.SetActive(true);
        this.m_mobNameScrollDuration = a_mobNameScrollDuration;
        this.m_mobNameScrollBGTweener.ResetToBeginning();
        this.m_mobNameScrollBGTweener.PlayForward();
        float textWidth = 0f;
        for (int i = 0; i < this.m_mobNameLabelList.Count; i++)
        {
            UILabel label = this.m_mobNameLabelList[i];
            if (!label.gameObject.activeSelf)
            {
            }
            else
            {
                // Labels run left to right from the pivot with a 25-unit gap. MakePixelPerfect
                // runs before width is read, so the width reflects the label's text.
                label.transform.localPosition = new Vector3(textWidth, 0f, 0f);
                label.MakePixelPerfect();
                textWidth += label.width + 25f;
            }
        }

        // Adds whatever x the pivot holds at this moment, before the pivot is moved to the start x
        // below.
        textWidth += this.m_mobNameScrollPivot.localPosition.x;
        // Visible width in UI units, taken from the root's active height and the camera aspect. A
        // height of 720 at 16:9 gives 1280, so the strip starts at x 640.
        float screenWidth = this.m_uiRoot.activeHeight * this.m_camera.aspect;
        this.m_mobNameScrollStartX = screenWidth / 2f;
        this.m_mobNameScrollSize = textWidth + screenWidth;
        Vector3 localPosition = this.m_mobNameScrollPivot.transform.localPosition;
        localPosition.x = this.m_mobNameScrollStartX;
        this.m_mobNameScrollPivot.localPosition = localPosition;
        int totalScore = 0;
        for (int j = 0; j < this.m_scoreLabelList.Length; j++)
        {
            // Score label j is scored by entry j of ScoreFuncTable, so labels are matched to
            // curves by index.
            int score = MOB_InGameResult.ScoreFuncTable[j](a_accuracyRate);
            totalScore += score;
            this.m_scoreLabelList[j].text = score.ToString();
        }

        // A total of 70 or more picks the higher star sound; a total of 69 picks the other one.
        this.m_starAudioTrigger.audioId = ((totalScore >= 70) ? "InGame_Result_70over" : "InGame_Result_70under");
        string message = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage(MOB_ParamMessageManager.SHEET.IN_GAME, "_TXT_IN_GAME_SCORE");
        // The [SCORE] placeholder in the localized message is replaced with the total.
        this.m_totalScoreLabel.text = message.Replace("[SCORE]", totalScore.ToString());
        if (this.m_resultCommentTable != null)
        {
            for (int j = 0; j < this.m_resultCommentTable.Length; j++)
            {
                MOB_InGameResult.ResultCommentTable comment = this.m_resultCommentTable[j];
                // The first match wins, so entries are read in array order. A total of 55 against
                // borders 40 and 80, in that order, lands on the 80 entry. If no border reaches
                // the total, the comment label keeps its previous text.
                if (totalScore <= comment.border)
                {
                    // For max 3 the suffix is 01, 02 or 03, because Random.Range with ints
                    // excludes its upper bound.
                    string messageKey = comment.keyword + UnityEngine.Random.Range(1, comment.max + 1).ToString("D2");
                    this.m_resultCommentLabel.text = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage(MOB_ParamMessageManager.SHEET.IN_GAME, messageKey);
                    break;
                }
            }
        }

        return totalScore;
    }

    /// <summary>
    /// Returns true from Play until End; both Init and End count as idle.
    /// </summary>
    public bool IsPlaying()
    {
        return this.m_state != State.Init && this.m_state != State.End;
    }

    public bool IsEnd()
    {
        return this.m_state == State.End;
    }

    /// <summary>
    /// Only hides the object; the state stays as it was.
    /// </summary>
    public void Stop()
    {
        base.gameObject.SetActive(false);
    }

    public UIFont GetFont()
    {
        return this.m_mobNameLabelTemplate.bitmapFont;
    }

    /// <summary>
    /// Starts the EndDelay countdown. The flow waits in ScoreAnnounce until this is called.
    /// </summary>
    public void OnScoreDisplay()
    {
        this.m_state = State.EndDelay;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // FrameIn ends when the background tween disables itself on finishing. The scroll block
        // below then runs in the same frame with a timer near zero.
        if (this.m_state == State.FrameIn && !this.m_mobNameScrollBGTweener.enabled)
        {
            this.m_state = State.MobNameScroll;
        }

        if (this.m_state == State.MobNameScroll)
        {
            // Progress is the fraction of m_mobNameScrollDuration spent in this state. At 0.5 with
            // a size of 3000, the pivot sits 1500 left of the start x.
            float progress = this.GetStateTimer() / this.m_mobNameScrollDuration;
            if (progress >= 1.0f)
            {
                progress = 1.0f;
                this.m_scoreAnnounceTweener.PlayForward();
                // When the scroll finishes, the score tween starts and the camera returns to its
                // local origin.
                this.m_camera.transform.localPosition = Vector3.zero;
                this.m_state = State.ScoreAnnounce;
            }
            else
            {
                float scrollDistance = this.m_mobNameScrollSize * progress;
                Vector3 localPosition = this.m_mobNameScrollPivot.localPosition;
                localPosition.x = this.m_mobNameScrollStartX - scrollDistance;
                this.m_mobNameScrollPivot.localPosition = localPosition;
            }
        }

        // The star trigger's delay is added to the wait so that End follows the star sound: 2.5
        // plus 1.0 gives 3.5 seconds.
        if (this.m_state == State.EndDelay && this.GetStateTimer() >= this.m_endDelay + this.m_starAudioTrigger.delay)
        {
            this.m_state = State.End;
        }
    }

    private enum State
    {
        Init,
        FrameIn,
        MobNameScroll,
        ScoreAnnounce,
        EndDelay,
        End
    }
}
