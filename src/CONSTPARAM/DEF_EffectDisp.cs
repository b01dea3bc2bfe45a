/*
 * Numbered display-placement modes 1 to 14 for effects, each a plain int whose trailing comment
 * says where the effect appears; nothing here ties a value to behaviour, so code that reads it
 * must interpret it.
 */
namespace CONSTPARAM
{
	// エフェクトの表示方法
	public class DEF_EffectDisp
	{
		public const int Type01_NullFixed					= 1;	// Null0の場所にエフェクトを表示。NullはBattleSceneに配置されている

		public const int Type02_FollowingNull				= 2;	// Null0の場所にエフェクトを表示。そのエフェクトはNullを追従する

		public const int Type03_NullFixed_Front				= 3;	// Null0の場所にエフェクトを表示。NullはBattleSceneに配置されている

		public const int Type04_Camera_Center				= 4;	// カメラの中央にエフェクトを表示

		public const int Type05_PlayerIcon_Center			= 5;	// BaseObject単位でエフェクトを表示。位置はアイコンツールの中央

		public const int Type06_PlayerIcon_WholeCenter		= 6;	// BaseObject全体の真ん中にエフェクトを表示。位置はアイコンツールの中央

		public const int Type07_BattleScene_Center			= 7;	// バトル画面の中央にエフェクトを表示

		public const int Type08_BattleScene_FrontCenter		= 8;	// バトル画面の中央にエフェクトを表示。プレイヤー位置への表示と同じ位置

		public const int Type09_PlayerIcon_Under			= 9;	// BaseObject単位でエフェクトを表示。位置はアイコンツールの下の方

		public const int Type10_PlayerIcon_WholeCenter		= 10;	// BaseObject全体の真ん中にエフェクトを表示。位置はアイコンツールの下の方

		/// <summary>
		/// Type11 and Type12 carry the same comments as Type01 and Type02, and Type03 also matches
		/// Type01, so only the value distinguishes these placements.
		/// </summary>
		public const int Type11_NullFixed_OnUILayer			= 11;	// Null0の場所にエフェクトを表示。NullはBattleSceneに配置されている

		public const int Type12_FollowingNull_OnUILayer		= 12;	// Null0の場所にエフェクトを表示。そのエフェクトはNullを追従する

		public const int Type13_BattleScene_Center_OnUILayer = 13;	// バトル画面の中央にエフェクトを表示

		/// <summary>
		/// Type13 and Type14 share Type07's comment word for word, so the comment text does not
		/// tell these three apart.
		/// </summary>
		public const int Type14_BattleScene_NullB_OnUILayer = 14;	// バトル画面の中央にエフェクトを表示

	}
}
