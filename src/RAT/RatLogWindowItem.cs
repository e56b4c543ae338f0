/*
 * Fills one backlog entry from a VnmlPlayer.TextLog: speaker name and text, with the name row
 * hidden when the speaker is empty. It then stretches the entry to the viewport's width and shows
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
	#region RatLogWindowItem
	/// <summary>
	/// rat log window.
	/// </summary>
	public class RatLogWindowItem : MonoBehaviour
	{
		[SerializeField] private GameObject viewPort;
		[SerializeField] private GameObject tellerRoot;
		[SerializeField] private Text teller;
		[SerializeField] private Text text;

		public void BuildView(VnmlPlayer.TextLog _textLog)
		{
			if (tellerRoot != null)
				tellerRoot.SetActive(!string.IsNullOrEmpty(_textLog.teller));
			if (teller != null)
				teller.text = _textLog.teller;
			if (text != null)
				text.text = _textLog.text;
			// 表示のためのリサイズ

			// 横幅を ViewPort に追従
			RectTransform rt_item = this.gameObject.GetComponent<RectTransform>();
			// Only the width follows the viewport, and the height in sizeDelta is kept; viewPort
			// must be assigned, while the text fields are optional.
			Vector2 itemSize = rt_item.sizeDelta;
			RectTransform rt_viewport = viewPort.GetComponent<RectTransform>();
			itemSize.x = rt_viewport.rect.width;
			rt_item.sizeDelta = itemSize;

			this.gameObject.SetActive(true);
		}
	}
	#endregion RatLogWindowItem
}
