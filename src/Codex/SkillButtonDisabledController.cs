/*
 * A skill button variant that, after the base SetParameter has filled and possibly disabled it,
 * also shows a seal mark when the awake entry is sealed; the mark is only ever switched on here.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using jalraren.battle.v20150427;

namespace Codex
{
	public class SkillButtonDisabledController : SkillButtonController
	{
		[SerializeField]
		Image 							sealMark;

		public override void SetParameter( abilityAwake awake , MpEnergyController mpCon , int haveMp, int index, bool myTurn, bool disable )
		{
			base.SetParameter( awake, mpCon, haveMp, index, myTurn, disable );

			if( awake.is_sealed )
			{
				sealMark.enabled = true;
			}
		}
	} // end of SkillButtonDisabledController
} // end of namespace Codex
