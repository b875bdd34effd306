using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A state machine where a requested state takes effect at the start of the next Update, not at the
/// call.
/// </summary>
public class OBMEREX_StateModule
{

	StateData mNowState;
	StateData mNextState;

	List< StateData > mStateDataList = new List<StateData>();


	/// <summary>
	/// Add a state data.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="update">Update.</param>
	public void AddStateData( int state , int priority , delegateBeginState begin, delegateUpdateState update , delegateEndState end ) { _AddStateData(state, priority, begin, update, end); }




	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void Update( float deltaTime ) { _Update(deltaTime); }


	/// <summary>
	/// Sets the next state.
	/// </summary>
	/// <returns><c>true</c>, if next state was set, <c>false</c> otherwise.</returns>
	/// <param name="state">State.</param>
	public bool SetNextState( int state ) { return _SetNextState( state ); }
	
	/// <summary>
	/// Gets the timer.
	/// </summary>
	/// <returns>The timer.</returns>
	public float GetTimer() { return _GetTimer(); }

	/// <summary>
	/// Gets the state.
	/// </summary>
	/// <returns>The state.</returns>
	public int GetState() { return _GetState(); }

	/// <summary>
	/// Gets the state of the next.
	/// </summary>
	/// <returns>The next state.</returns>
	public int GetNextState() { return _GetNextState(); }

	/// <summary>
	/// Hass the next state.
	/// </summary>
	/// <returns><c>true</c>, if next state was hased, <c>false</c> otherwise.</returns>
	public bool HasNextState() { return ( mNextState != null ); }

	// ---------------

	void _AddStateData( int state , int priority , delegateBeginState begin, delegateUpdateState update , delegateEndState end )
	{
		// Duplicate state ids are not rejected; SetNextState finds the first one added.
		StateData state_data = new StateData ( state , priority , begin , update , end );
		mStateDataList.Add( state_data );
	}



	void _Update( float deltaTime )
	{
		// The pending change runs before the update, so the new state's Begin comes before its
		// first Update in the same frame.
		ChangeState();
		if( mNowState == null ) return;
		mNowState.Update( deltaTime );
	}



	/// <summary>
	/// Returns false for an unknown id. A pending request is replaced only by equal or higher
	/// priority, e.g. pending priority 2 blocks a request of priority 1 but not of 2 or 3.
	/// </summary>
	bool _SetNextState(int state)
	{
		StateData data = mStateDataList.Find( c => c.GetState() == state );
		if( data == null )
		{
			Debug.LogWarning( "EnemyState not found. = "+state );
			return false;
		}

		if( mNextState != null )
		{
			if( mNextState.Priority() > data.Priority() ) return false;
		}

		mNextState = data;
		return true;
	}


	float _GetTimer()
	{
		if( mNowState == null ) return 0f;
		return mNowState.GetTimer();
	}

	int _GetState()
	{
		// Zero means no current state, so a state id of 0 cannot be told apart from none.
		if( mNowState == null ) return 0;
		return mNowState.GetState();
	}

	int _GetNextState()
	{
		if( mNextState == null ) return 0;
		return mNextState.GetState();
	}


	// Private ---

	void ChangeState()
	{
		if( mNextState == null ) return;
		
		// With no current state, Begin receives -1 as the previous state.
		int pre_state     =   ( mNowState!=null ) ? mNowState.GetState() :  -1;
		int next_state = mNextState.GetState();
		
		// End runs before Begin and receives the incoming id; re-entering the same state still
		// runs End then Begin and resets the timer.
		if( mNowState != null )
		{
			// End Event
			mNowState.End( next_state );
		}
		
		// 新規StateData設定
		mNowState = mNextState;
		
		// Begin Event
		mNowState.Begin( pre_state );
		
		// 遷移完了
		mNextState = null;
	}



	class StateData
	{
		int mState;
		int mPriority;
		delegateBeginState mFuncBeginState;
		delegateUpdateState mFuncUpdateState;
		delegateEndState mFuncEndState;
		float mTimer;

		public StateData( int state , int priority , delegateBeginState begin , delegateUpdateState update , delegateEndState end )
		{
			mState = state;
			mPriority = priority;
			mFuncBeginState = begin;
			mFuncUpdateState = update;
			mFuncEndState = end;
		}

		public void Begin( int pre_state )
		{
			if( mFuncBeginState != null ) mFuncBeginState(pre_state);
			// The timer is reset after the Begin callback, so GetTimer read inside Begin still
			// returns the old value.
			mTimer = 0f;
		}
		
		public void Update( float deltaTime )
		{
			if( mFuncUpdateState  != null ) mFuncUpdateState();
			// The callback runs before the timer advances, so on the first update after Begin it
			// reads zero.
			mTimer += deltaTime;
		}
		
		public void End( int next_state )
		{
			if( mFuncEndState  != null ) mFuncEndState(next_state);
		}

		public int GetState() { return mState; }

		public int Priority() { return mPriority; }

		public float GetTimer() { return mTimer; }
		
	}


	// -------------------

	public delegate void delegateBeginState( int pre_state );
	public delegate void delegateEndState( int next_state );
	public delegate void delegateUpdateState();

}
