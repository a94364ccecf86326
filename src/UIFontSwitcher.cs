/*
 * On Start, broadcasts this object's UILabel as "InitUiLabel" to any registered listeners.
 */
using UnityEngine;

public class UIFontSwitcher : MonoBehaviour
{
	void Start()
	{
		UILabel label = gameObject.GetComponent<UILabel>();

		Messenger.Broadcast<UILabel>("InitUiLabel", label);

	}

}
