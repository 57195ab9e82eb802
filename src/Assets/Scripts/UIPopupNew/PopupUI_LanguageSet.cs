/*
 * A popup with no members of its own, so all of its behavior comes from Singleton_PrefabUI.
 */
using UnityEngine;

public class PopupUI_LanguageSet : Singleton_PrefabUI<PopupUI_LanguageSet>
{
}
