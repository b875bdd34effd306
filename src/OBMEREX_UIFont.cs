/*
 * Declares a UIFont subclass that adds nothing to it.
 */
using UnityEngine;





public class OBMEREX_UIFont : UIFont
{
	
	
}
