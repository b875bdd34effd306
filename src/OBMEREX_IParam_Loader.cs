using UnityEngine;
using LitJson;

/// <summary>
/// The indexer returns object, so callers cast each entry themselves.
/// </summary>
public interface OBMEREX_IParam_Loader {
	int Count { get; }
	
	object this[int index]{get;}

	void Read();
	
	void SetText();
	
	string GetFileName();
	
	void SetAsset(TextAsset asset);
}
