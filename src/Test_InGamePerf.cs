/*
 * Stress-tests in-game visuals. Start spawns a 9-by-3 grid of note mobs, each with an attached
 * effect, plus a pool of 8 more effects. Update bobs the mobs, scrolls the backgrounds, fires a
 * pooled effect every 20 frames and restarts animated notes every 90 frames. It also shows a
 * frames-per-second count on a label.
 */
using UnityEngine;
using System.Collections.Generic;

//インゲーム動きチェック用
public class Test_InGamePerf : MonoBehaviour {

	public GameObject[] m_mobPrefabList;
	public GameObject m_effectPrefab;
	public GameObject m_effectPrefab2;

	public AudioClip m_se;

	private MOB_InGameObjectPool<MOB_InGameEffect> m_effectPool;
	const int xMax = 9;
	const int yMax = 3;

	List<GameObject> m_mobList= new List<GameObject>();

    public GameObject[] m_bgList;

    public UILabel m_fpsLabel;
	float m_lastUpdateTime;
	int m_lastUpdateFrame;
	int m_fps;

	// Use this for initialization
	void Awake()
	{
		MOB_MainSystem.Setup();

	}

	void Start () {
		int i = 0;
		for(int y = 0;y < yMax;y++)
		{
			for(int x = 0;x < xMax;x++)
			{
				MOB_InGameNoteMob mob = (Instantiate(m_mobPrefabList[i%m_mobPrefabList.Length]) as GameObject).GetComponent<MOB_InGameNoteMob>();
				m_mobList.Add(mob.gameObject);

				GameObject g = (Instantiate(m_effectPrefab) as GameObject);
				g.transform.parent = mob.transform;

				// Column x maps to -384..384 in 96-unit steps, row y maps to -256, -128 or 0, and
				// each mob sits 100 units deeper than the one before.
				mob.transform.position = new Vector3((x - 4)*96,(y - 1 - 1)*128,-4000 + i*100);
				mob.Hit();

				i++;
			}
		}

		m_effectPool = new MOB_InGameObjectPool<MOB_InGameEffect>();
		m_effectPool.Create(m_effectPrefab2,8,false);
		m_lastUpdateTime = Time.realtimeSinceStartup;
    }

	// Update is called once per frame
	void Update () {

		if(Time.frameCount % 20 == 0)
		{
			m_effectPool.PopComponent().Play(new Vector3(Random.Range(-200f,200f),Random.Range(-100f,100f),-100));

		}


		for(int i = 0;i < m_mobList.Count;i++)
		{
			Vector3 p = m_mobList[i].transform.localPosition;
			float r = Mathf.Sin(Mathf.PI * Time.time)*32;
            // Rebuilds the row height from the index, matching Start's row-major layout, plus a
            // shared 32-unit bob with a 2-second period.
            p.y = (i / xMax - 1 - 1) * 128 + r;
            m_mobList[i].transform.localPosition = p;
        }


        for (int i = 0; i < m_bgList.Length; i++)
        {
            Vector3 p = m_bgList[i].transform.localPosition;
            // Three 640-wide backgrounds scroll left at 512 units per second and wrap over 1920;
            // at time 0 they sit at -640, 0 and 640.
            p.x = -960 + (640 * i + 320 - Time.time * 512 % 1920 + 1920) % 1920;
            m_bgList[i].transform.localPosition = p;
        }
        if (Time.frameCount % 90 == 0)
        {
            MOB_InGameManager gm = MOB_InGameManager.GetInstance();
            foreach (MOB_InGameNoteProps noteProp in gm.GetNotePropsList())
            {
                if (noteProp.m_animator == null)
                {
                    continue;
                }

                // Deactivating and then reactivating resets each animated note.
                noteProp.gameObject.SetActive(false);
                noteProp.gameObject.SetActive(true);
            }


		}

		float t = Time.realtimeSinceStartup - m_lastUpdateTime;
		if(t >= 1.0f)
		{
			// Counts the frames in the last window of at least one real second.
			m_fps = Time.frameCount - m_lastUpdateFrame;
			m_lastUpdateFrame = Time.frameCount;
			m_lastUpdateTime = Time.realtimeSinceStartup;
		}
		m_fpsLabel.text = "FPS:" + m_fps;
	}
}
