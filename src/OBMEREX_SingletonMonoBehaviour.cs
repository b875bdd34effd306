using UnityEngine;


/// <summary>
/// シングルトンの基底クラス.
/// Instance is the live object registered for T, null when none lives or it was destroyed. A class
/// that derives from a singleton (MOB_SocialManager from OBMEREX_SocialManager) is registered under
/// the T its base names, so OBMEREX_SingletonMonoBehaviour&lt;OBMEREX_SocialManager&gt;.Instance
/// is the MOB_SocialManager. The object is kept across scene loads.
/// </summary>
public class OBMEREX_SingletonMonoBehaviour<T> : MonoBehaviour, ISingletonMonoBehaviour where T : MonoBehaviour
{

	static T	s_Instance;

	bool		m_EnableDebugGUI = false;


	/// <summary>
	/// The live instance, or null.
	/// </summary>
	public static T Instance
	{
		get
		{
			// A destroyed object compares equal to null; the stale reference is dropped.
			if( s_Instance == null ) s_Instance = null;
			return s_Instance;
		}
	}

	/// <summary>
	/// True for the object registered as the instance.
	/// </summary>
	public bool isSingletonObject
	{
		get { return ( Instance != null && ReferenceEquals( Instance, this ) ); }
	}


	/// <summary>
	/// Turns this singleton's debug page on or off.
	/// </summary>
	/// <param name="flag">True to draw the page.</param>
	public void SetEnableDebugGUI( bool flag ) { m_EnableDebugGUI = flag; }

	/// <summary>
	/// Is the debug page drawn.
	/// </summary>
	public bool IsEnableDebugGUI() { return m_EnableDebugGUI; }


	//---------------------------------------------------.
	/// <summary>
	/// Called once from Awake, after the object is registered.
	/// </summary>
	protected virtual void Initialize()
	{
	}

	//---------------------------------------------------.
	/// <summary>
	/// Draws the debug page while enabled through SetEnableDebugGUI.
	/// </summary>
	protected virtual void OnDebugGUI()
	{
	}


	// ---------------

	/// <summary>
	/// Registers the object, keeps it across loads and runs Initialize.
	/// </summary>
	protected void Awake()
	{
		// A second copy gives way to the live one.
		if( Instance != null && !ReferenceEquals( Instance, this ) )
		{
			Debug.LogWarning( "Singleton already exists : " + typeof( T ).Name + " / " + gameObject.name );
			Destroy( gameObject );
			return;
		}

		s_Instance = this as T;

		// The system singletons live for the whole run.
		DontDestroyOnLoad( transform.root.gameObject );

		Initialize();
	}

	/// <summary>
	/// Draws the debug page.
	/// </summary>
	protected void OnGUI()
	{
		if( !m_EnableDebugGUI ) return;
		OnDebugGUI();
	}

}
