/*
 * A glossary row that shows a title and expands or collapses its message on each click.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Codex
{
public class SmallHelpCell : MonoBehaviour
{
	[SerializeField] Button helpButton;
	[SerializeField] Text helpTitle;
	[SerializeField] Text message;
	[SerializeField] GameObject OpenObject;
	[SerializeField] Image helpImage;
	[SerializeField] List<Sprite> spriteList = new List<Sprite>();

	private OtherHelpScreen parentScreenData;
	private int helpID;
	private bool isOpen = false;

	public void SetCellData(string title, string messageData)
	{
		helpTitle.text = title;
		message.text = messageData + "\n";

		// Each click flips isOpen, showing OpenObject with spriteList[1] or hiding it with
		// spriteList[0], so the list needs at least two sprites; every call adds a further
		// handler, so after two calls one click toggles twice.
		helpButton.OnClickAsObservable()
			.Subscribe(_ =>
				{
					if (isOpen)
					{
						OpenObject.SetActive(false);
						helpImage.sprite = spriteList[0];
						isOpen = false;
					}
					else
					{
						OpenObject.SetActive(true);
						helpImage.sprite = spriteList[1];
						isOpen = true;
					}
				})
			.AddTo(gameObject);
	}
}
}
