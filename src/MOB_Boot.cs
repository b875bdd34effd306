/*
 * Drives the boot scene: it sets up the main system, plays the logo music and runs the child
 * animation once. After a short wait it moves to the title scene with a fade when there is a
 * touch, a left click, or the animation finishing. Social sign-in starts just before that
 * transition, and mEnd makes sure the transition is requested a single time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MOB_Boot : MonoBehaviour
{
    private Animation mAnimation;
    private bool mStart = false;
    private bool mEnd = false;

	void Start()
	{
		MOB_MainSystem.Setup ();

        mAnimation = GetComponentInChildren<Animation>();
        // Every clip is set to play once, so isPlaying turns false at the end and Update can
        // advance on its own.
        foreach (AnimationState _state in mAnimation.animation)
        {
            _state.wrapMode = WrapMode.Once;
        }


        mEnd = false;

        OBMEREX_AudioManager.PlayMusic("OutGame_logo");

        mAnimation.PlayQueued("Take 001");
        mAnimation.playAutomatically = true;
		StartCoroutine(Coroutine_Start());
	
	}
    IEnumerator Coroutine_Start()
    {
        // Until this delay passes, Update ignores both input and the end of the animation.
        yield return new WaitForSeconds(0.2f);
        mStart = true;
    }

	void Update()
	{
        if (mEnd)
        {
            return;
        }
        if(mStart == false)
        {
            return;
        }    
        bool iNext = false;
		// An active touch, a left mouse press this frame, or a stopped animation each lead to the
		// same transition.
		if (Input.touchCount > 0)
        {
			iNext = true;
		}
		if (Input.GetMouseButtonDown (0))
        {
			iNext = true;
		}

        if (mAnimation.isPlaying == false)
        {
            iNext = true;
        }
        if (iNext)
        {
			mEnd = true;

            //ソーシャルログイン
			OBMEREX_SingletonMonoBehaviour<OBMEREX_SocialManager>.Instance.Authenticate();
            OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel (MOB_SceneManager.SCENE_ID.TITLE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE);
        }
    }
}
