/*
 * Base for out-game screen controllers: a five-state machine with CLOSED, LOADING, OPENING, READY
 * and CLOSEING, run by OBMEREX_StateModule and stepped each frame from Update. Subclasses override
 * the virtual hooks, while the private wrappers add the transitions. LOADING moves to OPENING once
 * IsLoading is false; entering OPENING activates the direct children; OPENING moves to READY once
 * IsEndOpenAnimation is true. Open and Close request LOADING and CLOSEING, and leaving CLOSEING
 * needs a call to Closed.
 */
using UnityEngine;

public class MOB_OutGameBaseController : MonoBehaviour
{
	// ステートマシン
	private OBMEREX_StateModule	mStateModule;

	// State
	enum STATE
	{
		CLOSED = 0,
		LOADING,
		OPENING,
		READY,
		CLOSEING,
	}
	// -----------------------------------------------------
	// 公共メソッド
	public void	Open()  	{	_Open();	}
	public void	Close()		{	_Close(); }
	public void	Closed()	{	_Closed();	}

	/// <summary>
	/// Negates the close hook, so it reads false with the default hook.
	/// </summary>
	public bool	IsCloseAnimating()	{	return !IsEndCloseAnimation(); }
	public bool	IsClosed()			{	return ( GetState() == STATE.CLOSED );	}	

	public bool	IsReady()			{	return ( GetState() == STATE.READY );	}
	// -----------------------------------------------------


	private void	_Open()
	{
		// After LOADING is requested, the module is updated at once. If its next state is then
		// OPENING, as when IsLoading is false, it is updated a second time within this call
		// instead of waiting for the next frame.
		this.SetState( STATE.LOADING );

		mStateModule.Update( Time.deltaTime );
		if ( mStateModule.GetNextState() == (int) STATE.OPENING )
			mStateModule.Update( Time.deltaTime );

	}

	private void	_Close()
	{
		this.SetState( STATE.CLOSEING );
	}

	private void	_Closed()
	{
		this.SetState( STATE.CLOSED );
	}

	/// <summary>
	/// Records the requested state with the module as its next state; GetState reads the current
	/// state.
	/// </summary>
	private void	SetState( MOB_OutGameBaseController.STATE st )
	{
		mStateModule.SetNextState( (int) st );
	}

	private MOB_OutGameBaseController.STATE	GetState()
	{
		return (MOB_OutGameBaseController.STATE) mStateModule.GetState();
	}

	// MonoBehaviourメソッド
	private void Awake()
	{
		MOB_MainSystem.Setup();
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.Notify_LoadOutGame( this );

		mStateModule = new OBMEREX_StateModule();
		// Each state is registered with its id and its three wrapper callbacks; the second
		// argument is 0 for all five.
		mStateModule.AddStateData( (int) STATE.CLOSED,		0, __BeginState_CLOSED,		__UpdateState_CLOSED,	__EndState_CLOSED );
		mStateModule.AddStateData( (int) STATE.LOADING,		0, __BeginState_LOADING,	__UpdateState_LOADING,	__EndState_LOADING );
		mStateModule.AddStateData( (int) STATE.OPENING,		0, __BeginState_OPENING,	__UpdateState_OPENING,	__EndState_OPENING );
		mStateModule.AddStateData( (int) STATE.READY,		0, __BeginState_READY,		__UpdateState_READY,	__EndState_READY );
		mStateModule.AddStateData( (int) STATE.CLOSEING,	0, __BeginState_CLOSEING,	__UpdateState_CLOSEING,	__EndState_CLOSEING );

		// A debug boot starts loading at once; a normal boot starts closed and waits for Open.
		if( OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.IsDebugBoot() ){
			mStateModule.SetNextState( (int) STATE.LOADING );
			mStateModule.Update( Time.deltaTime );
		} else {
			mStateModule.SetNextState( (int) STATE.CLOSED );
			mStateModule.Update( Time.deltaTime );
		}


	}
	
	private void Update()
	{
		mStateModule.Update( Time.deltaTime );
	}

	// State 制御
	private void	__BeginState_CLOSED( int pre_state )	{	this.BeginState_CLOSED( pre_state );	}
	private void	__UpdateState_CLOSED()					{	this.UpdateState_CLOSED();				}
	private void	__EndState_CLOSED( int next_state )		{	this.EndState_CLOSED( next_state );		}

	private void	__BeginState_LOADING( int pre_state )	{	this.BeginState_LOADING( pre_state );	}
	/// <summary>
	/// The loading check runs before the subclass update, so OPENING is requested on the first
	/// frame that loading reports done.
	/// </summary>
	private void	__UpdateState_LOADING()					{
		if( !this.IsLoading() )
			this.SetState( STATE.OPENING );
		this.UpdateState_LOADING();
											}
	private void	__EndState_LOADING( int next_state )	{	this.EndState_LOADING( next_state );	}


	private void	__BeginState_OPENING( int pre_state )	{	
		// Children are activated before the subclass hook runs, so the hook sees an active
		// hierarchy.
		this.SetChildActive( true );
		this.BeginState_OPENING( pre_state );	
	}
	private void	__UpdateState_OPENING()					{
		if( this.IsEndOpenAnimation() )
			this.SetState( STATE.READY );
		this.UpdateState_OPENING();				
	}
	private void	__EndState_OPENING( int next_state )	{	this.EndState_OPENING( next_state );	}

	private void	__BeginState_READY( int pre_state )		{	
		this.BeginState_READY( pre_state );				
	}
	private void	__UpdateState_READY()					{		this.UpdateState_READY();					}
	private void	__EndState_READY( int next_state )		{	this.EndState_READY( next_state );		}


	private void	__BeginState_CLOSEING( int pre_state )	{	this.BeginState_CLOSEING( pre_state );	}
	private void	__UpdateState_CLOSEING()				{
		if( this.IsEndCloseAnimation() )	{ }
		this.UpdateState_CLOSEING();			}
	private void	__EndState_CLOSEING( int next_state )	{
															this.EndState_CLOSEING( next_state );	}


	// ------------------------------------------
	// ------------------------------------------
	protected virtual void BeginState_CLOSED( int pre_state ){}
	protected virtual void UpdateState_CLOSED( ){}
	protected virtual void EndState_CLOSED( int next_state ){}

	/// <summary>
	/// With the defaults there is no loading and animations count as finished, so a subclass that
	/// overrides nothing passes straight through to READY.
	/// </summary>
	protected virtual bool IsLoading()						{return false;}
	protected virtual void BeginState_LOADING( int pre_state ){}
	protected virtual void UpdateState_LOADING( ){}
	protected virtual void EndState_LOADING( int next_state ){}

	protected virtual bool IsEndOpenAnimation()				{ return true;}
	protected virtual void BeginState_OPENING( int pre_state ){}
	protected virtual void UpdateState_OPENING( ){}
	protected virtual void EndState_OPENING( int next_state ){}

	protected virtual void BeginState_READY( int pre_state ){}
	protected virtual void UpdateState_READY( ){}
	protected virtual void EndState_READY( int next_state ){}

	/// <summary>
	/// Also read by IsCloseAnimating; returning false makes that method report true.
	/// </summary>
	protected virtual bool	IsEndCloseAnimation()			{ return true; }
	protected virtual void BeginState_CLOSEING( int pre_state ){}
	protected virtual void UpdateState_CLOSEING( ){}
	protected virtual void EndState_CLOSEING( int next_state ){}

	// 子ノードの処理
	private void SetChildActive( bool active )
	{
		// Covers direct children only; deeper objects follow their parents' active state.
		foreach( Transform child in transform )
		{
			child.gameObject.SetActive( active );
		}
	}
}
