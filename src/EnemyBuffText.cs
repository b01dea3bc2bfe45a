/*
 * Fills one buff text entry: the icon, child objects and label are found by path the first time
 * they are needed and cached. SetBuffData shows the entry for an ability, and Disable hides it.
 */
using Codex;
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.UI;

public class EnemyBuffText : MonoBehaviour
{
    private Image Icon;
    private Text text;
    private Image Back;

    public void SetBuffData(Ability abi)
    {
        if (Back == null)
        {
            Back = transform.FindChild("Back").GetComponent<Image>();
        }

        if (Icon == null)
        {
            Icon = transform.FindChild("Back/Icon").GetComponent<Image>();
        }

        if (text == null)
        {
            text = transform.FindChild("Back/Flavor").GetComponent<Text>();
        }

        // A null ability leaves the entry as it was.
        if (abi != null)
        {
            CodexUtil.CreateBuffIcon(Icon, abi.buff_icon);
            text.text = StaticDataExt.PassiveDescription(abi);
            Back.gameObject.SetActive(true);
        }
    }

    public void Disable()
    {
        Back.gameObject.SetActive(false);
    }
}
