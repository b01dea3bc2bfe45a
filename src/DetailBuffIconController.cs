/*
 * Drives a buff icon that reacts to hover in one of two modes. Player mode, set up by
 * SetPlayerBuff, fills a child Back panel with the icon and passive description and shows that
 * panel while the pointer is over the icon. Enemy mode, set by SetEnemyBuff, instead sends the
 * stored ability to the battle screen's enemy buff text on enter and disables that text on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Codex;

public class DetailBuffIconController : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler, IEventSystemHandler
{
	private Image Icon;

	private Image CopyIcon;

	private Text text;

	private Image Back;

	public bool isPlayer;

	private global::Datapool.Staticdata.Ability IconId;

	/// <summary>
	/// Expects children at Back, Back/Flavor and Back/Icon under this object. The same buff icon is
	/// drawn on both the icon and the panel copy.
	/// </summary>
	public void SetPlayerBuff(global::Datapool.Staticdata.Ability abi)
	{
		this.Icon = base.GetComponent<Image>();
		this.Back = this.transform.FindChild("Back").GetComponent<Image>();
		this.text = this.transform.FindChild("Back/Flavor").GetComponent<Text>();
		this.CopyIcon = this.transform.FindChild("Back/Icon").GetComponent<Image>();
		CodexUtil.CreateBuffIcon(this.Icon, abi.buff_icon);
		CodexUtil.CreateBuffIcon(this.CopyIcon, abi.buff_icon);
		this.text.text = abi.PassiveDescription();
		this.isPlayer = true;
	}

	public void SetEnemyBuff(global::Datapool.Staticdata.Ability abi)
	{
		this.Icon = base.GetComponent<Image>();
		CodexUtil.CreateBuffIcon(this.Icon, abi.buff_icon);
		// IconId is set only in enemy mode; it is the value the pointer-enter handler sends.
		this.IconId = abi;
		this.isPlayer = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (this.isPlayer)
		{
			// Back is looked up here as well, because isPlayer is public and can be set without
			// SetPlayerBuff having run.
			if (this.Back == null)
			{
				this.Back = this.transform.FindChild("Back").GetComponent<Image>();
			}
			this.Back.gameObject.SetActive(true);
		}
		else
		{
			BattlePlayer.Instance.Controller2D.enemyBuffText.SetBuffData(this.IconId);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (this.isPlayer)
		{
			if (this.Back == null)
			{
				this.Back = this.transform.FindChild("Back").GetComponent<Image>();
			}
			this.Back.gameObject.SetActive(false);
		}
		else
		{
			BattlePlayer.Instance.Controller2D.enemyBuffText.Disable();
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
