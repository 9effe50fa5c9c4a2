/*
 * Fills the nickname field with a given name, then on submit passes the typed text to the hero
 * detail view and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Hero_EditNick : MonoBehaviour
{
	public InputField InputField;
	public UI_Hero_Detail parent;

	public void Init(string nickname)
	{
		InputField.text = nickname;
		gameObject.SetActive(true);
	}


	public void OnClicked_Submit()
	{
		string nickname = InputField.text;
		parent.SubmitNickname(nickname);
		gameObject.SetActive(false);
	}


	void OnDestroy()
	{
		InputField = null;
		parent = null;
	}
}
