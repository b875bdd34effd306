/*
 * Holds the in-game scene's cameras, mask, effects and result panel, and turns touch input into
 * player moves and taps for the manager. Awake registers this component with MOB_InGameManager,
 * disables the cameras, blocks input and fills one object pool per effect prefab; OnDestroy
 * unregisters it. While SetPlayable(true) is in force, Update reads each touch, converts it to
 * world space through the first camera, and calls MovePlayer and Tap on the manager. One finger at
 * a time is held as the one that moves the player, so a second finger can tap without pulling the
 * player.
 */
using UnityEngine;



public class MOB_InGameBase : MonoBehaviour
{
	#region variable



	[SerializeField]
	private Transform         m_cameraPivot;

	[SerializeField]
	private Camera[]          m_cameraList;

	[SerializeField]
	private GameObject        m_mask;

	[SerializeField]
	private Collider          m_maskCollider;

	[SerializeField]
	private Animation         m_maskAnimation;

	[SerializeField]
	private float             m_maskScaleMin;

	/// <summary>
	/// Upper end of the mask scale range: UpdateMaskScale maps rate 0 to m_maskScaleMin and rate 1
	/// to this value.
	/// </summary>
	[SerializeField]
	private float             m_maskScaleMax = 1.0f;

	[SerializeField]
	private Transform         m_effectRoot;

	[SerializeField]
	private MOB_InGameEffect  m_hitExcelentEffectPrefab;

	[SerializeField]
	private MOB_InGameEffect  m_hitGoodEffectPrefab;

	[SerializeField]
	private MOB_InGameEffect  m_excelentMobEffectPrefab;

	[SerializeField]
	private MOB_InGameEffect  m_goodMobEffectPrefab;

	[SerializeField]
	private MOB_InGameEffect  m_followMobEffectPrefab;

	[SerializeField]
	private MOB_InGameEffect  m_startEffect;

	[SerializeField]
	private MOB_InGameResult  m_result;

	private MOB_InGameManager                 m_manager;
	/// <summary>
	/// Gates UpdateInput. It is false from Awake until SetPlayable(true) is called.
	/// </summary>
	private bool                              m_isPlayable;

	//入力系
	private Vector3                           m_prevTouchPosition;

	//エフェクトプール
	MOB_InGameObjectPool<MOB_InGameEffect>    m_hitExcelentEffectPool;
	MOB_InGameObjectPool<MOB_InGameEffect>    m_hitGoodEffectPool;
	MOB_InGameObjectPool<MOB_InGameEffect>    m_excelentMobEffectPool;
	MOB_InGameObjectPool<MOB_InGameEffect>    m_goodMobEffectPool;
	MOB_InGameObjectPool<MOB_InGameEffect>    m_followMobEffectPool;

	//プレイヤーがマウスやら指で掴んでる管理変数.
	bool m_playerHandlingEnable  = false;
	/// <summary>
	/// Finger that moves the player. It only means something while m_playerHandlingEnable is true,
	/// and it is set from the first touch the input loop sees after a release.
	/// </summary>
	int  m_playerHandlingFingerId = 0;
	#endregion



	#region function



	public void SetCameraEnable( bool a_isEnable )
	{
		for ( int i = 0; i < m_cameraList.Length; i++ )
		{
			m_cameraList[i].enabled = a_isEnable;
		}
	}


	public void SetCameraPosition( Vector3 a_position )
	{
		m_cameraPivot.localPosition = a_position;
	}


	public void MoveCamera( Vector3 a_position, float a_duration, EventDelegate.Callback a_callback )
	{
		TweenPosition tween    = TweenPosition.Begin( m_cameraPivot.gameObject, a_duration, a_position );
		tween.onFinished.Add( new EventDelegate( a_callback ) );
	}


	public void SetPlayable( bool a_isPlayable )
	{
		m_isPlayable = a_isPlayable;
	}


	#endregion



	#region monobehaviour



	private void Awake()
	{
		m_manager = MOB_InGameManager.GetInstance();
		m_manager.EntryBase( this );
		SetCameraEnable( false );
		SetPlayable( false );
		// The pools are built in Awake, so the Play*Effect methods need this component to have
		// awoken first.
		m_hitExcelentEffectPool  = CreateEffect( m_hitExcelentEffectPrefab, m_effectRoot, 8 );
		m_hitGoodEffectPool      = CreateEffect( m_hitGoodEffectPrefab, m_effectRoot, 8 );
		m_excelentMobEffectPool  = CreateEffect( m_excelentMobEffectPrefab, m_effectRoot, 8 );
		m_goodMobEffectPool      = CreateEffect( m_goodMobEffectPrefab, m_effectRoot, 8 );
		m_followMobEffectPool    = CreateEffect( m_followMobEffectPrefab, m_effectRoot, 32 );
	}


	private void OnDestroy()
	{
		m_manager.RemoveBase( this );
	}


	private void Start()
	{
	}


	private void Update()
	{
		if ( m_isPlayable == true )
		{
			UpdateInput();
		}
	}


	private void UpdateInput()
	{
		//入力情報の更新.
		for ( int i = 0; i < GetTouchCount(); i++ )
		{
			InGameTouch touch = GetTouch( i );
			// The first touch seen while no finger is held becomes the player-moving finger. For
			// example, with fingers 3 and 5 down after a release, whichever sits at touch index 0
			// is taken.
			if(  m_playerHandlingEnable == false )
			{
				m_playerHandlingEnable = true;
				m_playerHandlingFingerId = touch.fingerId;
			}
			 
			switch ( touch.phase )
			{
				// Every finger's tap goes to the manager, but only the held finger also moves the
				// player, and only the world y of the touch is used for that move.
				case TouchPhase.Began:
					//押した時はプレイヤーを動かしつつタップ入力通知も行う.
					Vector3 tapPosition = GetMainCamera().ScreenToWorldPoint( touch.position );
	
					//掴んでるフィンガーIDのTapはプレイヤーも動かしに行く.
					//  ※ ２点押し問題対応
					if(  touch.fingerId == m_playerHandlingFingerId )
					{
						m_manager.MovePlayer( tapPosition.y );
					}

					m_manager.Tap( tapPosition );
					break;

				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					//スライドしてる時はプレイヤーを動かし続ける.
					//  ※ ２点押し問題対応

					if(  touch.fingerId == m_playerHandlingFingerId )
					{
						Vector3 triggerPosition = GetMainCamera().ScreenToWorldPoint( touch.position );
						m_manager.MovePlayer( triggerPosition.y );
					}

					break;

				case TouchPhase.Ended:
				// Releasing the held finger frees the slot, so a later touch in this same loop or
				// on a later frame can take it.
				case TouchPhase.Canceled:
				    //  ※ ２点押し問題対応
					if( m_playerHandlingEnable && (touch.fingerId == m_playerHandlingFingerId ))
					{
						//掴み解放.
						m_playerHandlingEnable = false;
					}

					break;
			}
		}
	}


	private int GetTouchCount()
	{
		return Input.touchCount;
	}


	/// <summary>
	/// Copies the platform touch into InGameTouch, keeping only the finger id, phase and position
	/// that the input loop reads.
	/// </summary>
	private InGameTouch GetTouch( int a_touchIndex )
	{
		Touch touch = Input.GetTouch( a_touchIndex );
		return new InGameTouch( ){
			fingerId = touch.fingerId,
			phase    = touch.phase,
			position = touch.position,
		};
	}


	/// <summary>
	/// The first entry of m_cameraList counts as the main camera and is used for every
	/// screen-to-world conversion in UpdateInput.
	/// </summary>
	public Camera GetMainCamera()
	{
		return m_cameraList[0];
	}


	public Collider GetMaskCollider()
	{
		return m_maskCollider;
	}


	public MOB_InGameResult GetResult()
	{
		return m_result;
	}


	public void SetMaskPosition( Vector3 a_position )
	{
		m_mask.transform.localPosition = a_position;
	}


	public void UpdateMaskScale( float a_scaleRate )
	{
		// Example: min 0.2, max 1.0 and rate 0.5 give scale 0.6 on all three axes. Mathf.Lerp
		// clamps the rate to 0..1.
		float scale = Mathf.Lerp( m_maskScaleMin, m_maskScaleMax, a_scaleRate );
		m_mask.transform.localScale = new Vector3( scale, scale, scale );
	}


	public void SetMaskNormalMode()
	{
		m_maskAnimation.Play( "mask_normal" );
	}


	public void SetMaskResultMode()
	{
		m_maskAnimation.Play( "mask_result" );
	}


	public void PlayStartEffect( Vector3 a_playerPosition, MOB_InGameEffect.FinishedCallback a_callback )
	{
		m_startEffect.Play( a_playerPosition, a_callback );
	}



	public void PlayHitExcelentEffect( Vector3 a_position )
	{
		this.PlayEffect( m_hitExcelentEffectPool, a_position );
	}


	public void PlayHitGoodEffect( Vector3 a_position )
	{
		this.PlayEffect( m_hitGoodEffectPool, a_position );
	}


	public void PlayExcelentMobEffect( Transform a_locator )
	{
		this.PlayEffect( m_excelentMobEffectPool, a_locator );
	}


	public void PlayGoodMobEffect( Transform a_locator )
	{
		this.PlayEffect( m_goodMobEffectPool, a_locator );
	}


	public void PlayFollowMobEffect( Transform a_locator )
	{
		this.PlayEffect( m_followMobEffectPool, a_locator );
	}


	private MOB_InGameObjectPool<MOB_InGameEffect> CreateEffect( MOB_InGameEffect a_effectPrefab, Transform a_parent, int a_poolNum )
	{
		MOB_InGameObjectPool<MOB_InGameEffect> pool = new MOB_InGameObjectPool<MOB_InGameEffect>();
		pool.Create( a_effectPrefab.gameObject, a_poolNum, false );
		pool.SetParent( a_parent );
		return pool;
	}
	
	
	/// <summary>
	/// Takes only x and y from a_position and keeps the effect's own z, so its depth is unchanged.
	/// </summary>
	private MOB_InGameEffect PlayEffect( MOB_InGameObjectPool<MOB_InGameEffect> a_pool, Vector3 a_position )
	{
		MOB_InGameEffect effect = a_pool.PopComponent();
		effect.Play( new Vector3( a_position.x, a_position.y, effect.transform.position.z ) );
		return effect;
	}


	/// <summary>
	/// Hands the locator to the effect, whose own Play decides how it is used.
	/// </summary>
	private MOB_InGameEffect PlayEffect( MOB_InGameObjectPool<MOB_InGameEffect> a_pool, Transform a_locator )
	{
		MOB_InGameEffect effect = a_pool.PopComponent();
		effect.Play( a_locator );
		return effect;
	}


	#endregion



	#region structure



	private struct InGameTouch
	{
		public int       fingerId;
		public TouchPhase phase;
		public Vector2 position;
	}


	#endregion
}
