/*
 * Title screen view with no members of its own; all of its behaviour comes from
 * MOB_OutGameBaseView.
 */
using UnityEngine;

public class MOB_OutGame_TitleView : MOB_OutGameBaseView
{
}
