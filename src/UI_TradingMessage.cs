/*
 * Dialog that shows a given trading message and closes its own dialog type when its button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallevex.Repository;

public class UI_TradingMessage : MonoBehaviour
{
	[SerializeField]
	private Text tradingMessage;

	public void Init(string text)
	{
		tradingMessage.text = text;
	}

	public void OnButtonClick()
	{
		UIManager.CloseDialog(WindowTypes.Dialog_TradingMessage);
	}
}
