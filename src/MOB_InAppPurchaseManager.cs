/*
 * Manages Google Play in-app purchases for shop items that unlock content. Start builds one
 * ProductData per shop table row using its Android product id, and enabling the component
 * subscribes to GoogleIABManager events and starts billing initialisation. The state machine moves
 * through INIT, then GET_LIST (the inventory query), then READY; RequestPurchase enters PURCHASE,
 * and RESTORE re-queries the inventory. Event handlers mark products unlocked from owned purchases
 * and valid from returned SKU info, and they show popups with messages from the system sheet.
 * Products are only ever marked unlocked here, never re-locked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class MOB_InAppPurchaseManager : OBMEREX_SingletonMonoBehaviour<MOB_InAppPurchaseManager> 
{
	/// <summary>
	/// One shop product: unlocked means an owned purchase was seen for it, and valid means the
	/// store returned SKU info for it in the last successful inventory query.
	/// </summary>
	public class ProductData
	{
		public string product_id;
		public string price;
		public int unlock_content_id;
		public bool unlocked;
		public bool valid;
	}
	/// <summary>
	/// Stage of the billing flow; only READY makes IsReady return true.
	/// </summary>
	private enum STATE
	{
		WAIT_LISNER,
		INIT,
		GET_LIST,
		READY,
		RESTORE,
		PURCHASE,
	}

    private STATE   mState = STATE.WAIT_LISNER;
    private List<ProductData> mProductList = new List<ProductData>();
	/// <summary>
	/// Starts true and is set by the billing support events; while it is false, RequestPurchase
	/// shows a not-supported popup.
	/// </summary>
	private bool mCanPayment = true;


	protected override	void					OnDebugGUI()
	{
		int _h = 22;
		int _boxH = 64;

		GUILayout.Box (string.Empty, GUILayout.Height (_boxH));

		GUI.color = Color.white;
		GUILayout.Box("State["+mState.ToString()+"]", GUILayout.Height(_h));

		foreach(ProductData _param in mProductList)
		{
			GUILayout.BeginHorizontal();
			// Each product is shown in its LitJson serialised form.
			string _txt = JsonMapper.ToJson(_param);

			GUILayout.Box(_txt,GUILayout.Height(_h));
			GUILayout.EndHorizontal();
		}

	}


    protected override void Initialize()
    {
	}
	void Start ()
	{
		// 課金テーブルのプロダクトIDを設定.

		List<MOB_List_Shop> _listShop = OBMEREX_SingletonMonoBehaviour<MOB_ParamManager>.Instance.GetShop ();


		// Creates one entry per shop row in table order, with the jpn column supplying the price
		// string.
		for (int _i = 0; _i < _listShop.Count; _i++) 
		{
			ProductData	_addParam = new ProductData ();

			_addParam.product_id = _listShop [_i].product_id_android;
			_addParam.price = _listShop [_i].jpn;
			_addParam.unlock_content_id = _listShop [_i].unlock_content_id;
			_addParam.unlocked = false;
			_addParam.valid = false;
		
			mProductList.Add (_addParam);
		}
	}
	/// <summary>
	/// Stores the state and starts the matching billing call. INIT and GET_LIST complete through
	/// the GoogleIABManager events, while READY and PURCHASE only record the state.
	/// </summary>
	private void SetState(STATE state)
	{
		mState = state;
		switch (mState) 
		{
		case STATE.INIT:
			string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
			GoogleIAB.init(key);
			break;

		case STATE.GET_LIST:
			string[] productIds = GetProductIds();
			GoogleIAB.queryInventory(productIds);
			break;

		// RESTORE is left at once for GET_LIST, so a restore is simply an inventory query whose
		// owned purchases mark products unlocked.
		case STATE.RESTORE:
			SetState(STATE.GET_LIST);
			break;

		case STATE.READY:
			break;

		case STATE.PURCHASE:
			break;
		}
	}
	private string ReverseKey(string s)
	{
		char[] charArray = s.ToCharArray();
		System.Array.Reverse(charArray);
		return new string(charArray);
	}

    private static readonly string passwordChars =  "0123456789abcdefghijklmnopqrstuvwxyz";
 

    /// <summary>
    /// Returns product ids in list order, including any null or duplicate ids coming from the
    /// table.
    /// </summary>
    private string[] GetProductIds()
	{
		List<string> _ids = new List<string> ();

		foreach(ProductData _param in mProductList)
		{
			_ids.Add (_param.product_id);
		}
		return _ids.ToArray();
	}

	/// <summary>
	/// Resets only valid; unlocked flags are kept.
	/// </summary>
	private void ClearProductList()
	{
		mProductList.ForEach ((c)=>{
			c.valid = false;
		});
	}
	/// <summary>
	/// Returns the live list, so callers see later flag changes and can also alter it.
	/// </summary>
	public List<ProductData> GetProductList()
	{
		return mProductList;
	}

	/// <summary>
	/// 課金用プロダクトデータ　取得.
	/// </summary>
	/// <param name="product_id">Product identifier.</param>
	private ProductData GetProductData(string product_id)
	{
		// Returns the first match, or null when the id is not in the shop table.
		ProductData _data = mProductList.Find ((c)=>{
			return c.product_id ==product_id;
		});

		return _data;
	}
	private void LOG(string txt)
	{
		Debug.Log ("       @@@@@@@@@@@@@@@@"+ txt);
	}

	/// <summary>
	/// 購入完了状態にする.
	/// </summary>
	/// <param name="product_id">Product identifier.</param>
	private void OnPurchased(string product_id)
	{
		// An id that is absent from the shop table gives null here, and setting unlocked then
		// throws NullReferenceException.
		ProductData _data = GetProductData (product_id);
		_data.unlocked = true;

		SetState (STATE.READY);
		Popup_Purchased ();
	}
	private void Popup_CannotPayment()
	{
		string _key  = "_TXT_SYS_Pop_NotSupport_Android";
		PopupCommon (_key);
	}
	private void Popup_Purchased()
	{
		PopupCommon ("_TXT_SYS_Pop_Purchased");
	}
	private void Popup_AlreadyPurchased()
	{
		PopupCommon("_TXT_SYS_Pop_AlreadyPurchased");
	}
	private void Popup_ErrorProductInfo()
	{
		PopupCommon("_TXT_SYS_Pop_ErrorProductInfo");
	}
	private void Popup_ErrorPurchase()
	{
		PopupCommon("_TXT_SYS_Pop_ErrorPurchase");
	}
	private void PopupCommon( string key )
	{
		// The key selects a message in the SYSTEM sheet; the popup is the single-button type with
		// no callbacks.
		string _txt = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage (MOB_ParamMessageManager.SHEET.SYSTEM, key);
		OBMEREX_SingletonMonoBehaviour<MOB_PopupManager>.Instance.Open( _txt, MOB_PopupManager.PopupType.SINGLE, null, null, null );
	}

	public bool CanPayment()
	{
		return mCanPayment;
	}
	public bool IsReady()
	{
		return mState ==STATE.READY?true:false;
	}
	public void RequestRestore()
	{
		SetState (STATE.RESTORE);
	}
	public void RequestPurchase( int unlock_content_id )
	{
		// When billing is unsupported, the request is refused with a popup before any product
		// lookup.
		if (!CanPayment ()) 
		{
			Popup_CannotPayment ();
			return;
		}

		ProductData _data = mProductList.Find ((c)=>{
			return c.unlock_content_id == unlock_content_id;
		});

		if(_data==null)
		{
			// No shop row unlocks this content id, so an error is logged and the state is left
			// unchanged.
			Debug.LogError("RequestPurchase() data = null . unlock_content_id = "+unlock_content_id);
			return;
		}

		SetState (STATE.PURCHASE);

		string productId = _data.product_id;

        
		// Ten characters from GeneratePassword are sent as the developer payload.
		string developerPayload = GeneratePassword(10);
		LOG (" depelopperPayload  length = " + developerPayload.Length);
		GoogleIAB.purchaseProduct(productId, developerPayload);
	}

	private void OnEnable()
	{
		OnEnableAndroid ();
		// On first enable this runs before Start, so INIT is requested while the product list is
		// still empty; GET_LIST, which reads the list, is entered only from the billing support
		// events.
		SetState (STATE.INIT);
	}
	private void OnDisable()
	{
		OnDisableAndroid ();
	}

    private void OnEnableAndroid()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

    private void OnDisableAndroid()
    {
		// Removes the same handlers, so a disabled manager receives no further store callbacks.
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// デベロッパーペイロード作成.
    /// </summary>
    /// <returns>The password.</returns>
    /// <param name="length">Length.</param>
    public string GeneratePassword(int length)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(length);
        System.Security.Cryptography.RNGCryptoServiceProvider r = new System.Security.Cryptography.RNGCryptoServiceProvider();
        byte[] buffer = new byte[4];

        for (int i = 0; i < length; i++)
        {
            r.GetBytes(buffer);
            // Each character uses four random bytes read as an unsigned integer and reduced modulo
            // the 36 allowed characters; for example, 1000 % 36 = 28 selects 's'.
            int position = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)passwordChars.Length);
            char c = passwordChars[position];
            builder.Append(c);
        }

        return builder.ToString();
    }


	#region Google
	/// <summary>
	/// Billing is available, so payments are allowed and the inventory is queried.
	/// </summary>
	private void billingSupportedEvent()
	{
		LOG("billingSupportedEvent");

		mCanPayment = true;
		SetState (STATE.GET_LIST);
        GoogleIAB.setAutoVerifySignatures(true);
	}
	
	/// <summary>
	/// The inventory is queried even without billing support, while mCanPayment being false blocks
	/// later purchase requests.
	/// </summary>
	void billingNotSupportedEvent( string error )
	{
		LOG("billingNotSupportedEvent: " + error);
		mCanPayment = false;
		SetState(STATE.GET_LIST);


	}


	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{

		LOG("queryInventorySucceededEvent");
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );

		//購入済み商品
		for (int _i0 = 0; _i0 < purchases.Count; _i0++) 
		{
			// An owned purchase marks its matching product unlocked only in the Purchased state;
			// canceled or refunded purchases, and ids absent from the shop table, change nothing.
			GooglePurchase _purchase = purchases[_i0];

			//purchaseState
			// The purchase state of the order. Possible values are 0 (purchased), 1 (canceled), or 2 (refunded).
			if (_purchase.purchaseState ==GooglePurchase.GooglePurchaseState.Purchased) 
			{
				//購入済み
				ProductData	_prod	= GetProductData(_purchase.productId);
				if( _prod != null )
				{
					_prod.unlocked	=	true;
				}
			}		

			LOG("purchaseSucceededEvent: " + _purchase);
			LOG("  : purchase.purchaseToken=" + _purchase.purchaseToken);
			LOG("  : purchase.signature=" + _purchase.signature);
			LOG("  : purchase.originalJson=" + _purchase.originalJson);

		}
		// valid is rebuilt from scratch: it is cleared here and then set for each SKU the store
		// returned, so products the store omits become invalid.
		ClearProductList ();

		for (int _i = 0; _i < skus.Count; _i++) 
		{
			GoogleSkuInfo _sku = skus[_i];

			//購入状態更新.
			ProductData	_prod	= GetProductData(_sku.productId);
			if( _prod == null )
			{
				continue;
			}
			_prod.valid	=	true;
		}
		// READY is reached after both a successful and a failed query.
		SetState(STATE.READY);

	}
	
	void queryInventoryFailedEvent( string error )
	{
		LOG("queryInventoryFailedEvent: " + error);
		// A failed query leaves the earlier valid and unlocked flags as they were, and shows the
		// product-info error popup.
		SetState(STATE.READY);
		Popup_ErrorProductInfo ();
	}

	 /// <summary>
	 /// Only logged here; unlocking waits for purchaseSucceededEvent.
	 /// </summary>
	 void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        LOG("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData);
        LOG("purchaseCompleteAwaitingVerificationEvent. signature: " + signature);
     }

	private void purchaseSucceededEvent( GooglePurchase purchase )
	{
		LOG("purchaseSucceededEvent: " + purchase);

		//購入成功時.
		if ( purchase.purchaseState ==GooglePurchase.GooglePurchaseState.Purchased) 
		{
			// Only results in the Purchased state unlock the product and return to READY; other
			// states change nothing here.
			OnPurchased (purchase.productId);
		}
	}
	
	void purchaseFailedEvent( string error )
	{
		LOG("purchaseFailedEvent: " + error);
		// State returns to READY before the error text is matched. A message containing 'User
		// canceled.' shows no popup, 'Item Already Owned' shows the already-purchased popup, and
		// anything else shows the generic purchase error.
		this.SetState (STATE.READY);

		// ユーザキャンセル時
		if( error.IndexOf("User canceled.") >= 0) 
		{
		} 
		// 購入済みエラー時
		else if( error.IndexOf("Item Already Owned") >= 0)
		{
			this.Popup_AlreadyPurchased ();
		}
		else
		{
			
			this.Popup_ErrorPurchase ();
		}

	}
	

	/// <summary>
	/// Consume results are only logged.
	/// </summary>
	private void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		LOG("consumePurchaseSucceededEvent: " + purchase);
	}
	
	void consumePurchaseFailedEvent( string error )
	{
		LOG("consumePurchaseFailedEvent: " + error);
	}
	#endregion Google

}
