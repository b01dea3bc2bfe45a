/*
 * Gives each key name a fixed int value: ADVENTURE_A_01 is 1, and each later member is one more
 * than the member before it, up to SLOT_SELECT_TEXT_1. Names mostly follow a family prefix, an
 * optional letter group and a two-digit number. Keys added to a family later were appended near
 * the end rather than placed beside the family's first block. So neither a value range nor the
 * number in a name tells where a family starts or ends. No member has the value 0.
 */
namespace CONSTPARAM.Screen_text
{
    //画面テキストパラメータ
    public enum ENUM_ID
    {
        /// <summary>
        /// Numbering starts at 1, so 0 has no name. default(ENUM_ID), an unset field of this type
        /// and (ENUM_ID)0 all hold 0. For that value Enum.IsDefined returns false and ToString
        /// returns "0". The only other key with this stem, ADVENTURE_A_02, sits far away at 938.
        /// </summary>
        ADVENTURE_A_01 = 1,

        /// <summary>
        /// The APP_START_DIALOG_ keys A_01 to G_03 take the fifteen values 2 to 16. The family's
        /// H_01 to H_04 sit at 939 to 942, so a range test of 2 to 16 misses four of its nineteen
        /// keys. STARTDIALOG_01 to _05, at 926 to 930, share no prefix with this family.
        /// </summary>
        APP_START_DIALOG_A_01 = 2,
        /// <summary>
        /// Every member has an explicit initializer, and a new one needs one too. A member with no
        /// initializer takes the previous value plus one. Placed right after APP_START_DIALOG_A_01
        /// (2), it would become 3 and share that value with APP_START_DIALOG_B_01, and ToString
        /// would then return either name for 3.
        /// </summary>
        APP_START_DIALOG_B_01 = 3,
        APP_START_DIALOG_C_01 = 4,
        APP_START_DIALOG_C_02 = 5,
        APP_START_DIALOG_C_03 = 6,
        APP_START_DIALOG_D_01 = 7,
        APP_START_DIALOG_E_01 = 8,
        APP_START_DIALOG_E_02 = 9,
        /// <summary>
        /// APP_START_A_01 to _04 are 17 to 20, and APP_START_A_05 is 1144. A test for the prefix
        /// "APP_START_" also matches all the APP_START_DIALOG_ keys, so telling the groups apart
        /// needs "APP_START_A_" or "APP_START_B_".
        /// </summary>
        APP_START_DIALOG_F_01 = 10,
        APP_START_DIALOG_F_02 = 11,
        APP_START_DIALOG_F_03 = 12,
        APP_START_DIALOG_F_04 = 13,
        APP_START_DIALOG_G_01 = 14,
        APP_START_DIALOG_G_02 = 15,
        /// <summary>
        /// The fifteen BATTLE_AI_ keys run from 23 to 37, so BATTLE_AI_n is 22 + n for n from 1 to
        /// 15. For example, BATTLE_AI_10 is 32.
        /// </summary>
        APP_START_DIALOG_G_03 = 16,

        APP_START_A_01 = 17,
        APP_START_A_02 = 18,
        APP_START_A_03 = 19,
        APP_START_A_04 = 20,

        APP_START_B_01 = 21,

        APP_START_B_02 = 22,

        /// <summary>
        /// Moving a line does not change any value, because each value is written out. Renaming a
        /// member does change what ToString, Enum.GetName and Enum.Parse produce or accept for that
        /// number.
        /// </summary>
        BATTLE_AI_01 = 23,
        BATTLE_AI_02 = 24,
        BATTLE_AI_03 = 25,
        BATTLE_AI_04 = 26,
        BATTLE_AI_05 = 27,
        BATTLE_AI_06 = 28,
        BATTLE_AI_07 = 29,
        BATTLE_AI_08 = 30,
        BATTLE_AI_09 = 31,
        BATTLE_AI_10 = 32,
        BATTLE_AI_11 = 33,
        BATTLE_AI_12 = 34,
        BATTLE_AI_13 = 35,
        BATTLE_AI_14 = 36,
        /// <summary>
        /// Three members share the stem BATTLE_CLEAR: BATTLE_CLEAR_01 at 48, BATTLE_CLEAR_02 at 679
        /// and BATTLE_CLEAR at 943, which has no number. StartsWith("BATTLE_CLEAR") matches all
        /// three, while StartsWith("BATTLE_CLEAR_") matches only the two numbered ones.
        /// </summary>
        BATTLE_AI_15 = 37,

        BATTLE_BOSSWAVE_A_01 = 38,
        BATTLE_BOSSWAVE_A_02 = 39,
        BATTLE_BOSSWAVE_B_01 = 40,
        BATTLE_BOSSWAVE_B_02 = 41,

        BATTLE_CHAT_01 = 42,
        BATTLE_CHAT_02 = 43,
        BATTLE_CHAT_03 = 44,
        BATTLE_CHAT_04 = 45,
        BATTLE_CHAT_05 = 46,
        BATTLE_CHAT_06 = 47,

        /// <summary>
        /// The BATTLE_RESULT_DIALOG_ keys cover 62 to 67 here, and their A_02 and A_03 sit at 944
        /// and 945. Their names also begin with "BATTLE_RESULT_", so a prefix test for that string
        /// catches these dialog keys together with the lettered result keys below.
        /// </summary>
        BATTLE_CLEAR_01 = 48,

        BATTLE_DIALOG_A_01 = 49,
        BATTLE_DIALOG_A_02 = 50,
        BATTLE_DIALOG_A_03 = 51,

        /// <summary>
        /// BATTLE_RESULT_A_01 to _08 are 68 to 75, and A_09 to A_15 are 680 to 686. So
        /// BATTLE_RESULT_A_09 is 680, not 76; 76 is BATTLE_RESULT_B_01.
        /// </summary>
        BATTLE_DIALOG_B_01 = 52,
        BATTLE_DIALOG_B_02 = 53,
        BATTLE_DIALOG_B_03 = 54,

        BATTLE_DIALOG_C_01 = 55,
        BATTLE_DIALOG_C_02 = 56,
        BATTLE_DIALOG_C_03 = 57,

        /// <summary>
        /// The B group is spread over five places: B_01 to B_05 at 76 to 80, B_06 at 687, B_07 at
        /// 1106, and B_08 and B_09 at 1116 and 1117.
        /// </summary>
        BATTLE_MULTI_A_01 = 58,
        BATTLE_MULTI_A_02 = 59,
        BATTLE_MULTI_A_03 = 60,
        BATTLE_MULTI_A_04 = 61,

        BATTLE_RESULT_DIALOG_A_01 = 62,

        BATTLE_RESULT_DIALOG_B_01 = 63,
        BATTLE_RESULT_DIALOG_B_02 = 64,

        BATTLE_RESULT_DIALOG_C_01 = 65,
        BATTLE_RESULT_DIALOG_C_02 = 66,

        /// <summary>
        /// BATTLE_RESULT_D_01 to _04 are 89 to 92, and D_05 and D_06 are 946 and 947.
        /// </summary>
        BATTLE_RESULT_DIALOG_D_01 = 67,

        BATTLE_RESULT_A_01 = 68,
        BATTLE_RESULT_A_02 = 69,
        BATTLE_RESULT_A_03 = 70,
        BATTLE_RESULT_A_04 = 71,
        BATTLE_RESULT_A_05 = 72,
        /// <summary>
        /// BATTLE_RESULT_F_01 is the only F key in this block; F_02 and F_03 sit at 948 and 949.
        /// </summary>
        BATTLE_RESULT_A_06 = 73,
        BATTLE_RESULT_A_07 = 74,
        BATTLE_RESULT_A_08 = 75,

        BATTLE_RESULT_B_01 = 76,
        /// <summary>
        /// In this block BATTLE_C (104) and BATTLE_D (105) carry no number, unlike their
        /// neighbours. Code that takes the number after the last underscore gets "C" or "D" for
        /// them. BATTLE_C_02 and _03 are 1092 and 1093, and BATTLE_D_02 is 950.
        /// </summary>
        BATTLE_RESULT_B_02 = 77,
        BATTLE_RESULT_B_03 = 78,
        BATTLE_RESULT_B_04 = 79,
        BATTLE_RESULT_B_05 = 80,

        BATTLE_RESULT_C_01 = 81,
        BATTLE_RESULT_C_02 = 82,
        BATTLE_RESULT_C_03 = 83,
        /// <summary>
        /// ERROR_A_01 to ERROR_J_01 put an underscore before the number, but ERROR_K01 to ERROR_O01
        /// do not. A name pattern of letter, underscore, digits therefore matches only the first
        /// ten of these fifteen keys, 109 to 118.
        /// </summary>
        BATTLE_RESULT_C_04 = 84,
        BATTLE_RESULT_C_05 = 85,
        BATTLE_RESULT_C_06 = 86,
        BATTLE_RESULT_C_07 = 87,
        BATTLE_RESULT_C_08 = 88,

        BATTLE_RESULT_D_01 = 89,
        BATTLE_RESULT_D_02 = 90,
        BATTLE_RESULT_D_03 = 91,
        BATTLE_RESULT_D_04 = 92,

        BATTLE_RESULT_E_01 = 93,
        BATTLE_RESULT_E_02 = 94,
        BATTLE_RESULT_E_03 = 95,

        /// <summary>
        /// GACHA_DIALOG_ keys run from 124 to 143, and GACHA_DIALOG_A_05 sits at 1081. Because
        /// these names contain "DIALOG_", a Contains test for that string catches them, while
        /// StartsWith("DIALOG_") does not.
        /// </summary>
        BATTLE_RESULT_F_01 = 96,

        BATTLE_RESULT_G_01 = 97,
        BATTLE_RESULT_G_02 = 98,
        BATTLE_RESULT_G_03 = 99,
        BATTLE_RESULT_G_04 = 100,

        BATTLE_A_01 = 101,
        BATTLE_A_02 = 102,

        BATTLE_B_01 = 103,

        BATTLE_C = 104,

        BATTLE_D = 105,

        BATTLE_E_01 = 106,

        BATTLE_F_01 = 107,

        COMMON_A_01 = 108,

        ERROR_A_01 = 109,
        ERROR_B_01 = 110,
        ERROR_C_01 = 111,
        ERROR_D_01 = 112,
        ERROR_E_01 = 113,
        ERROR_F_01 = 114,
        /// <summary>
        /// GACHA_A_01 to _44 are spread over seven stretches: 152–163, 826–829, 931–937, 1105,
        /// 1111–1112, 1166–1174 and 1183–1191. So GACHA_A_44 is 1191, not 152 + 43 = 195; 195 is
        /// GUARDIAN_EVOLUTION_B_11.
        /// </summary>
        ERROR_G_01 = 115,
        ERROR_H_01 = 116,
        ERROR_I_01 = 117,
        ERROR_J_01 = 118,
        ERROR_K01 = 119,
        ERROR_L01 = 120,
        ERROR_M01 = 121,
        ERROR_N01 = 122,
        ERROR_O01 = 123,

        GACHA_DIALOG_A_01 = 124,
        GACHA_DIALOG_A_02 = 125,
        GACHA_DIALOG_A_03 = 126,
        GACHA_DIALOG_A_04 = 127,

        GACHA_DIALOG_B_01 = 128,
        GACHA_DIALOG_B_02 = 129,
        GACHA_DIALOG_B_03 = 130,

        GACHA_DIALOG_C_01 = 131,

        GACHA_DIALOG_D_01 = 132,
        GACHA_DIALOG_D_02 = 133,

        GACHA_DIALOG_E_01 = 134,
        GACHA_DIALOG_E_02 = 135,

        GACHA_DIALOG_F_01 = 136,
        GACHA_DIALOG_F_02 = 137,
        /// <summary>
        /// These two keys are spelled with the stem GUARDIAN_EBOLUTION_, so a lookup by the prefix
        /// "GUARDIAN_EVOLUTION_" skips 181 and 182 even though they sit between the creation and
        /// evolution blocks.
        /// </summary>
        GACHA_DIALOG_F_03 = 138,
        GACHA_DIALOG_F_04 = 139,

        GACHA_DIALOG_G_01 = 140,
        /// <summary>
        /// GUARDIAN_EVOLUTION_B_01 to _19 are 185 to 203, and B_20 and B_21 are 999 and 1000.
        /// GUARDIAN_EVOLUTION_A_03 is likewise far from A_01 and A_02, at 998.
        /// </summary>
        GACHA_DIALOG_G_02 = 141,

        GACHA_DIALOG_H_01 = 142,
        GACHA_DIALOG_H_02 = 143,

        GACHA_HISTORY_01 = 144,
        GACHA_HISTORY_02 = 145,
        GACHA_HISTORY_03 = 146,
        GACHA_HISTORY_04 = 147,

        GACHA_RESULT_A_01 = 148,
        GACHA_RESULT_A_02 = 149,

        GACHA_RESULT_B_01 = 150,
        GACHA_RESULT_B_02 = 151,

        GACHA_A_01 = 152,
        GACHA_A_02 = 153,
        GACHA_A_03 = 154,
        GACHA_A_04 = 155,
        GACHA_A_05 = 156,
        GACHA_A_06 = 157,
        GACHA_A_07 = 158,
        GACHA_A_08 = 159,
        GACHA_A_09 = 160,
        GACHA_A_10 = 161,
        GACHA_A_11 = 162,
        GACHA_A_12 = 163,

        GACHA_C_01 = 164,

        GACHA_J_01 = 165,

        GUARDIAN_ADDITEM_A_01 = 166,
        GUARDIAN_ADDITEM_A_02 = 167,

        GUARDIAN_ADDITEM_B_01 = 168,
        GUARDIAN_ADDITEM_B_02 = 169,
        GUARDIAN_ADDITEM_B_03 = 170,
        GUARDIAN_ADDITEM_B_04 = 171,

        GUARDIAN_ADDITEM_C_01 = 172,
        GUARDIAN_ADDITEM_C_02 = 173,

        /// <summary>
        /// GUARDIAN_GEAR_A_01 to _08 are 229 to 236, A_09 is 1001, and A_10 to A_12 are 1154 to
        /// 1156.
        /// </summary>
        GUARDIAN_CREATION_A_01 = 174,
        GUARDIAN_CREATION_A_02 = 175,
        GUARDIAN_CREATION_A_03 = 176,
        GUARDIAN_CREATION_A_04 = 177,

        GUARDIAN_CREATION_B_01 = 178,
        GUARDIAN_CREATION_B_02 = 179,
        GUARDIAN_CREATION_B_03 = 180,

        GUARDIAN_EBOLUTION_D_01 = 181,
        GUARDIAN_EBOLUTION_E_01 = 182,

        GUARDIAN_EVOLUTION_A_01 = 183,
        GUARDIAN_EVOLUTION_A_02 = 184,

        GUARDIAN_EVOLUTION_B_01 = 185,
        GUARDIAN_EVOLUTION_B_02 = 186,
        GUARDIAN_EVOLUTION_B_03 = 187,
        GUARDIAN_EVOLUTION_B_04 = 188,
        GUARDIAN_EVOLUTION_B_05 = 189,
        /// <summary>
        /// GUARDIAN_GEAR_G_01 is 249, GUARDIAN_GEAR_G with no number is 1151, and
        /// GUARDIAN_GEAR_G_03 is 1153.
        /// </summary>
        GUARDIAN_EVOLUTION_B_06 = 190,
        GUARDIAN_EVOLUTION_B_07 = 191,
        GUARDIAN_EVOLUTION_B_08 = 192,
        GUARDIAN_EVOLUTION_B_09 = 193,
        /// <summary>
        /// The sixteen GUARDIAN_ORGANIZATION_A_ keys here are 253 to 268. A_17 and A_18 are 1091
        /// and 1104, and D_15 is 831.
        /// </summary>
        GUARDIAN_EVOLUTION_B_10 = 194,
        GUARDIAN_EVOLUTION_B_11 = 195,
        GUARDIAN_EVOLUTION_B_12 = 196,
        GUARDIAN_EVOLUTION_B_13 = 197,
        GUARDIAN_EVOLUTION_B_14 = 198,
        GUARDIAN_EVOLUTION_B_15 = 199,
        GUARDIAN_EVOLUTION_B_16 = 200,
        GUARDIAN_EVOLUTION_B_17 = 201,
        GUARDIAN_EVOLUTION_B_18 = 202,
        GUARDIAN_EVOLUTION_B_19 = 203,

        GUARDIAN_EVOLUTION_C_01 = 204,
        GUARDIAN_EVOLUTION_C_02 = 205,
        GUARDIAN_EVOLUTION_C_03 = 206,
        GUARDIAN_EVOLUTION_C_04 = 207,
        GUARDIAN_EVOLUTION_C_05 = 208,
        GUARDIAN_EVOLUTION_C_06 = 209,
        GUARDIAN_EVOLUTION_C_07 = 210,
        GUARDIAN_EVOLUTION_C_08 = 211,
        GUARDIAN_EVOLUTION_C_09 = 212,

        GUARDIAN_GEARDIALOG_A_01 = 213,
        GUARDIAN_GEARDIALOG_A_02 = 214,
        GUARDIAN_GEARDIALOG_A_03 = 215,
        GUARDIAN_GEARDIALOG_A_04 = 216,
        GUARDIAN_GEARDIALOG_A_05 = 217,
        GUARDIAN_GEARDIALOG_A_06 = 218,

        GUARDIAN_GEARDIALOG_B_01 = 219,
        GUARDIAN_GEARDIALOG_B_02 = 220,

        GUARDIAN_GEARDIALOG_C_01 = 221,
        GUARDIAN_GEARDIALOG_C_02 = 222,

        GUARDIAN_GEARDIALOG_D_01 = 223,

        GUARDIAN_GEARDIALOG_E_01 = 224,
        GUARDIAN_GEARDIALOG_E_02 = 225,

        GUARDIAN_GEARDIALOG_F_01 = 226,
        GUARDIAN_GEARDIALOG_F_02 = 227,
        GUARDIAN_GEARDIALOG_F_03 = 228,

        GUARDIAN_GEAR_A_01 = 229,
        GUARDIAN_GEAR_A_02 = 230,
        GUARDIAN_GEAR_A_03 = 231,
        GUARDIAN_GEAR_A_04 = 232,
        GUARDIAN_GEAR_A_05 = 233,
        GUARDIAN_GEAR_A_06 = 234,
        GUARDIAN_GEAR_A_07 = 235,
        GUARDIAN_GEAR_A_08 = 236,

        GUARDIAN_GEAR_B_01 = 237,

        GUARDIAN_GEAR_C_01 = 238,

        GUARDIAN_GEAR_D_01 = 239,

        /// <summary>
        /// GUARDIAN_GEAR_E_01 to _06 are 240 to 245. The same letter continues at 1041 to 1046 as
        /// GUARDIAN_GEAR_E07 to E12, with no underscore before the number, so
        /// StartsWith("GUARDIAN_GEAR_E_") matches only the first six.
        /// </summary>
        GUARDIAN_GEAR_E_01 = 240,
        GUARDIAN_GEAR_E_02 = 241,
        GUARDIAN_GEAR_E_03 = 242,
        GUARDIAN_GEAR_E_04 = 243,
        GUARDIAN_GEAR_E_05 = 244,
        GUARDIAN_GEAR_E_06 = 245,

        GUARDIAN_GEAR_F_01 = 246,
        GUARDIAN_GEAR_F_02 = 247,
        GUARDIAN_GEAR_F_03 = 248,

        GUARDIAN_GEAR_G_01 = 249,

        GUARDIAN_GEAR_H_01 = 250,
        GUARDIAN_GEAR_H_02 = 251,
        GUARDIAN_GEAR_H_03 = 252,

        GUARDIAN_ORGANIZATION_A_01 = 253,
        GUARDIAN_ORGANIZATION_A_02 = 254,
        GUARDIAN_ORGANIZATION_A_03 = 255,
        GUARDIAN_ORGANIZATION_A_04 = 256,
        GUARDIAN_ORGANIZATION_A_05 = 257,
        GUARDIAN_ORGANIZATION_A_06 = 258,
        GUARDIAN_ORGANIZATION_A_07 = 259,
        GUARDIAN_ORGANIZATION_A_08 = 260,
        GUARDIAN_ORGANIZATION_A_09 = 261,
        GUARDIAN_ORGANIZATION_A_10 = 262,
        GUARDIAN_ORGANIZATION_A_11 = 263,
        GUARDIAN_ORGANIZATION_A_12 = 264,
        GUARDIAN_ORGANIZATION_A_13 = 265,
        GUARDIAN_ORGANIZATION_A_14 = 266,
        GUARDIAN_ORGANIZATION_A_15 = 267,
        GUARDIAN_ORGANIZATION_A_16 = 268,

        GUARDIAN_ORGANIZATION_B_01 = 269,
        GUARDIAN_ORGANIZATION_B_02 = 270,

        GUARDIAN_ORGANIZATION_C_01 = 271,
        GUARDIAN_ORGANIZATION_C_02 = 272,
        GUARDIAN_ORGANIZATION_C_03 = 273,
        GUARDIAN_ORGANIZATION_C_04 = 274,
        GUARDIAN_ORGANIZATION_C_05 = 275,
        GUARDIAN_ORGANIZATION_C_06 = 276,
        GUARDIAN_ORGANIZATION_C_07 = 277,
        GUARDIAN_ORGANIZATION_C_08 = 278,
        GUARDIAN_ORGANIZATION_C_09 = 279,

        GUARDIAN_ORGANIZATION_D_01 = 280,
        GUARDIAN_ORGANIZATION_D_02 = 281,
        GUARDIAN_ORGANIZATION_D_03 = 282,
        GUARDIAN_ORGANIZATION_D_04 = 283,
        GUARDIAN_ORGANIZATION_D_05 = 284,
        GUARDIAN_ORGANIZATION_D_06 = 285,
        GUARDIAN_ORGANIZATION_D_07 = 286,
        GUARDIAN_ORGANIZATION_D_08 = 287,
        GUARDIAN_ORGANIZATION_D_09 = 288,
        GUARDIAN_ORGANIZATION_D_10 = 289,
        GUARDIAN_ORGANIZATION_D_11 = 290,
        GUARDIAN_ORGANIZATION_D_12 = 291,
        GUARDIAN_ORGANIZATION_D_13 = 292,
        GUARDIAN_ORGANIZATION_D_14 = 293,

        GUARDIAN_ORGANIZATION_E_01 = 294,

        GUARDIAN_PICTUREBOOK_A_01 = 295,
        /// <summary>
        /// GUARDIAN_STATUS_D is the most scattered group in this family. Its eight keys sit at 376,
        /// 654, 655, 842, 1004, 1101, 1102 and 1107, so D_n cannot be found from D_01 by adding n −
        /// 1.
        /// </summary>
        GUARDIAN_PICTUREBOOK_A_02 = 296,
        GUARDIAN_PICTUREBOOK_A_03 = 297,

        GUARDIAN_PICTUREBOOK_B_01 = 298,
        GUARDIAN_PICTUREBOOK_B_02 = 299,
        GUARDIAN_PICTUREBOOK_B_03 = 300,

        GUARDIAN_PICTUREBOOK_C_01 = 301,
        GUARDIAN_PICTUREBOOK_C_02 = 302,
        GUARDIAN_PICTUREBOOK_C_03 = 303,
        GUARDIAN_PICTUREBOOK_C_04 = 304,
        GUARDIAN_PICTUREBOOK_C_05 = 305,
        GUARDIAN_PICTUREBOOK_C_06 = 306,
        GUARDIAN_PICTUREBOOK_C_07 = 307,

        GUARDIAN_REBIRTH_A_01 = 308,
        /// <summary>
        /// GUARDIAN_STATUS_F_01 is 392, and the next name in this block, F_03, takes 393. The value
        /// counts members, not name suffixes, so F_03 minus F_01 is 1 here. F_10 sits at 844.
        /// </summary>
        GUARDIAN_REBIRTH_A_02 = 309,

        GUARDIAN_REBIRTH_B_01 = 310,
        GUARDIAN_REBIRTH_B_02 = 311,
        GUARDIAN_REBIRTH_B_03 = 312,
        GUARDIAN_REBIRTH_B_04 = 313,
        GUARDIAN_REBIRTH_B_05 = 314,
        GUARDIAN_REBIRTH_B_06 = 315,
        GUARDIAN_REBIRTH_B_07 = 316,
        GUARDIAN_REBIRTH_B_08 = 317,
        GUARDIAN_REBIRTH_B_09 = 318,

        GUARDIAN_REBIRTH_C_01 = 319,
        GUARDIAN_REBIRTH_C_02 = 320,
        /// <summary>
        /// GUARDIAN_TOP_A_01 to _09 are 406 to 414, A_10 to A_12 are 846 to 848, and B_01 and B_02
        /// are 656 and 657.
        /// </summary>
        GUARDIAN_REBIRTH_C_03 = 321,
        GUARDIAN_REBIRTH_C_04 = 322,
        GUARDIAN_REBIRTH_C_05 = 323,
        GUARDIAN_REBIRTH_C_06 = 324,
        GUARDIAN_REBIRTH_C_07 = 325,
        GUARDIAN_REBIRTH_C_08 = 326,
        GUARDIAN_REBIRTH_C_09 = 327,
        GUARDIAN_REBIRTH_C_10 = 328,
        GUARDIAN_REBIRTH_C_11 = 329,

        GUARDIAN_REBIRTH_D_01 = 330,
        GUARDIAN_REBIRTH_D_02 = 331,
        GUARDIAN_REBIRTH_D_03 = 332,
        GUARDIAN_REBIRTH_D_04 = 333,
        GUARDIAN_REBIRTH_D_05 = 334,
        GUARDIAN_REBIRTH_D_06 = 335,
        GUARDIAN_REBIRTH_D_07 = 336,

        GUARDIAN_REBIRTH_E_01 = 337,
        GUARDIAN_REBIRTH_E_02 = 338,
        GUARDIAN_REBIRTH_E_03 = 339,
        GUARDIAN_REBIRTH_E_04 = 340,

        GUARDIAN_REBIRTH_F_01 = 341,

        GUARDIAN_REBIRTH_G_01 = 342,
        GUARDIAN_REBIRTH_G_02 = 343,
        GUARDIAN_REBIRTH_G_03 = 344,

        GUARDIAN_REBIRTH_H_01 = 345,
        GUARDIAN_REBIRTH_H_02 = 346,
        GUARDIAN_REBIRTH_H_03 = 347,
        GUARDIAN_REBIRTH_H_04 = 348,

        GUARDIAN_REBIRTH_I_01 = 349,
        GUARDIAN_REBIRTH_I_02 = 350,

        GUARDIAN_SALE_A_01 = 351,
        /// <summary>
        /// HOME_LOGINBONUS_A_05 is 448, and the names HOME_LOGINBONUS_A_05_A and _B are 924 and
        /// 925. StartsWith("HOME_LOGINBONUS_A_05") therefore matches three keys.
        /// </summary>
        GUARDIAN_SALE_A_02 = 352,
        GUARDIAN_SALE_A_03 = 353,
        GUARDIAN_SALE_A_04 = 354,

        GUARDIAN_SALE_B_01 = 355,        
        GUARDIAN_SALE_B_02 = 356,        
        GUARDIAN_SALE_B_03 = 357,        
        GUARDIAN_SALE_B_04 = 358,

        GUARDIAN_SALE_C_01 = 359,
        GUARDIAN_SALE_C_02 = 360,
        GUARDIAN_SALE_C_03 = 361,

        GUARDIAN_STATUS_A_01 = 362,
        GUARDIAN_STATUS_A_02 = 363,

        GUARDIAN_STATUS_B_01 = 364,
        GUARDIAN_STATUS_B_02 = 365,
        GUARDIAN_STATUS_B_03 = 366,
        GUARDIAN_STATUS_B_04 = 367,
        GUARDIAN_STATUS_B_05 = 368,
        GUARDIAN_STATUS_B_06 = 369,
        GUARDIAN_STATUS_B_07 = 370,
        /// <summary>
        /// MAP_AREA_DETAIL_ names also begin with "MAP_AREA_". A test for that prefix counts these
        /// four (467 to 470) together with the MAP_AREA_A_ and MAP_AREA_B_ keys.
        /// </summary>
        GUARDIAN_STATUS_B_08 = 371,
        GUARDIAN_STATUS_B_09 = 372,

        GUARDIAN_STATUS_C_01 = 373,
        /// <summary>
        /// MAP_AREA_A_01 to _06 are 471 to 476. A_07 to A_15 are 1005 to 1013, and A_16, A_17 and
        /// A_18 are 1140, 1143 and 1147. MAP_AREA_B_05 is 1157, after B_03 at 479.
        /// </summary>
        GUARDIAN_STATUS_C_02 = 374,
        GUARDIAN_STATUS_C_03 = 375,

        GUARDIAN_STATUS_D_01 = 376,

        GUARDIAN_STATUS_E_01 = 377,
        GUARDIAN_STATUS_E_02 = 378,
        GUARDIAN_STATUS_E_03 = 379,
        GUARDIAN_STATUS_E_04 = 380,
        /// <summary>
        /// MAP_DECKSELECTION has no number, and its follow-up MAP_DECKSELECTION_02 is 850.
        /// </summary>
        GUARDIAN_STATUS_E_05 = 381,
        GUARDIAN_STATUS_E_06 = 382,
        GUARDIAN_STATUS_E_07 = 383,
        GUARDIAN_STATUS_E_08 = 384,
        /// <summary>
        /// MAP_EVENTSTAGE_01 to _04 are 484 to 487, and 05 to 10 are 852 to 857. The lettered
        /// MAP_EVENTSTAGE_B_01 and _B_02 are 858 and 1014, and they also match
        /// StartsWith("MAP_EVENTSTAGE_").
        /// </summary>
        GUARDIAN_STATUS_E_09 = 385,
        GUARDIAN_STATUS_E_10 = 386,
        GUARDIAN_STATUS_E_11 = 387,
        GUARDIAN_STATUS_E_12 = 388,
        GUARDIAN_STATUS_E_13 = 389,
        GUARDIAN_STATUS_E_14 = 390,
        GUARDIAN_STATUS_E_15 = 391,

        GUARDIAN_STATUS_F_01 = 392,
        GUARDIAN_STATUS_F_03 = 393,
        GUARDIAN_STATUS_F_04 = 394,
        GUARDIAN_STATUS_F_05 = 395,
        GUARDIAN_STATUS_F_06 = 396,
        GUARDIAN_STATUS_F_07 = 397,
        /// <summary>
        /// MATCHING_HOST_CHAT_A_01 to _05 are 498 to 502, and the single B key, B_05, is 503. C_01
        /// to C_07 are 504 to 510, and A_06 to A_09 are 658 to 661.
        /// </summary>
        GUARDIAN_STATUS_F_08 = 398,
        GUARDIAN_STATUS_F_09 = 399,

        GUARDIAN_STATUS_G_01 = 400,
        GUARDIAN_STATUS_G_02 = 401,

        GUARDIAN_STATUS_H_01 = 402,
        GUARDIAN_STATUS_H_02 = 403,
        GUARDIAN_STATUS_H_03 = 404,

        GUARDIAN_STATUS_I_01 = 405,

        GUARDIAN_TOP_A_01 = 406,
        /// <summary>
        /// MATCHING_A_ keys are 511 to 526, 1083 to 1085 and 1163 to 1165. StartsWith("MATCHING_")
        /// also matches host chat, recruitment, room, search and waiting keys, so group tests need
        /// the full stem.
        /// </summary>
        GUARDIAN_TOP_A_02 = 407,
        GUARDIAN_TOP_A_03 = 408,
        GUARDIAN_TOP_A_04 = 409,
        GUARDIAN_TOP_A_05 = 410,
        GUARDIAN_TOP_A_06 = 411,
        GUARDIAN_TOP_A_07 = 412,
        GUARDIAN_TOP_A_08 = 413,
        GUARDIAN_TOP_A_09 = 414,

        HOME_01 = 415,

        HOME_02 = 416,

        HOME_03 = 417,

        HOME_04 = 418,

        HOME_05 = 419,

        HOME_06 = 420,

        HOME_07 = 421,

        HOME_08 = 422,

        /// <summary>
        /// OTHER_B_01 to _12 are 536 to 547. B_13 is 880, B_14 to B_23 are 1021 to 1030, and B_24
        /// and B_25 are 1133 and 1134.
        /// </summary>
        HOME_09 = 423,

        HOME_10 = 424,

        HOME_11 = 425,

        HOME_12 = 426,

        HOME_13 = 427,

        HOME_14 = 428,

        HOME_15 = 429,

        HOME_16 = 430,

        HOME_DIALOG_A_01 = 431,
        HOME_DIALOG_A_02 = 432,
        HOME_DIALOG_A_03 = 433,

        HOME_DIALOG_B_01 = 434,
        HOME_DIALOG_B_02 = 435,

        HOME_DIALOG_C_01 = 436,
        /// <summary>
        /// The thirty-two OTHER_F_ keys here are 560 to 591, so OTHER_F_n is 559 + n only up to n =
        /// 32. F_33 is 881, F_34 is 1137, F_35 to F_37 are 1158 to 1160, and F_38 is 1162.
        /// </summary>
        HOME_DIALOG_C_02 = 437,

        HOME_DIALOG_D_01 = 438,
        HOME_DIALOG_D_02 = 439,

        HOME_DIALOG_E_01 = 440,
        HOME_DIALOG_E_02 = 441,

        HOME_DIALOG_F_01 = 442,
        HOME_DIALOG_F_02 = 443,

        HOME_LOGINBONUS_A_01 = 444,
        HOME_LOGINBONUS_A_02 = 445,
        HOME_LOGINBONUS_A_03 = 446,
        HOME_LOGINBONUS_A_04 = 447,
        HOME_LOGINBONUS_A_05 = 448,
        HOME_LOGINBONUS_A_06 = 449,

        HOME_LOGINBONUS_B_01 = 450,

        HOME_LOGINBONUS_C_01 = 451,

        HOME_LOGINBONUS_D_01 = 452,
        HOME_LOGINBONUS_D_02 = 453,
        HOME_LOGINBONUS_D_03 = 454,
        HOME_LOGINBONUS_D_04 = 455,

        HOME_PRESENT_A_01 = 456,
        HOME_PRESENT_A_02 = 457,
        HOME_PRESENT_A_03 = 458,
        HOME_PRESENT_A_04 = 459,
        HOME_PRESENT_A_05 = 460,
        /// <summary>
        /// QUEST_A_ to QUEST_D_ take 592 to 604. StartsWith("QUEST_") also matches QUEST_DETAIL_,
        /// QUEST_DIALOG_ and QUEST_LIST_ keys (896 to 922, 1115 and 1118).
        /// </summary>
        HOME_PRESENT_A_06 = 461,

        HOME_PRESENT_B_01 = 462,
        HOME_PRESENT_B_02 = 463,
        HOME_PRESENT_B_03 = 464,
        HOME_PRESENT_B_04 = 465,
        HOME_PRESENT_B_05 = 466,

        MAP_AREA_DETAIL_01 = 467,
        MAP_AREA_DETAIL_02 = 468,
        MAP_AREA_DETAIL_03 = 469,
        MAP_AREA_DETAIL_04 = 470,

        /// <summary>
        /// SHOP_DIALOG_ groups here run from 605 to 641. More keys sit at 1040 (M_01), 1132 (N_01),
        /// and 1141 and 1142 (J_04 and J_05).
        /// </summary>
        MAP_AREA_A_01 = 471,
        MAP_AREA_A_02 = 472,
        MAP_AREA_A_03 = 473,
        MAP_AREA_A_04 = 474,
        MAP_AREA_A_05 = 475,
        MAP_AREA_A_06 = 476,

        MAP_AREA_B_01 = 477,
        MAP_AREA_B_02 = 478,
        MAP_AREA_B_03 = 479,

        MAP_DECKSELECTION = 480,

        MAP_EVENTSCHEDULE_01 = 481,
        MAP_EVENTSCHEDULE_02 = 482,
        MAP_EVENTSCHEDULE_03 = 483,

        MAP_EVENTSTAGE_01 = 484,
        MAP_EVENTSTAGE_02 = 485,
        MAP_EVENTSTAGE_03 = 486,
        MAP_EVENTSTAGE_04 = 487,

        MAP_HELPERSELECTION_01 = 488,
        MAP_HELPERSELECTION_02 = 489,
        MAP_HELPERSELECTION_03 = 490,
        MAP_HELPERSELECTION_04 = 491,

        MAP_MAIN_01 = 492,
        MAP_MAIN_02 = 493,
        MAP_MAIN_03 = 494,
        MAP_MAIN_04 = 495,

        MAP_MINING_A_01 = 496,

        MAP_MINING_B_01 = 497,

        MATCHING_HOST_CHAT_A_01 = 498,
        /// <summary>
        /// SHOP_A_01 to _07 are 642 to 648. A_08 is 923, A_09 to A_11 are 1036 to 1038, and A_12 is
        /// 1150.
        /// </summary>
        MATCHING_HOST_CHAT_A_02 = 499,
        MATCHING_HOST_CHAT_A_03 = 500,
        MATCHING_HOST_CHAT_A_04 = 501,
        MATCHING_HOST_CHAT_A_05 = 502,
        MATCHING_HOST_CHAT_B_05 = 503,
        MATCHING_HOST_CHAT_C_01 = 504,
        MATCHING_HOST_CHAT_C_02 = 505,
        MATCHING_HOST_CHAT_C_03 = 506,
        MATCHING_HOST_CHAT_C_04 = 507,
        MATCHING_HOST_CHAT_C_05 = 508,
        MATCHING_HOST_CHAT_C_06 = 509,
        MATCHING_HOST_CHAT_C_07 = 510,

        MATCHING_A_01 = 511,
        MATCHING_A_02 = 512,
        MATCHING_A_03 = 513,
        MATCHING_A_04 = 514,
        MATCHING_A_05 = 515,
        MATCHING_A_06 = 516,
        MATCHING_A_07 = 517,
        /// <summary>
        /// PROVISIONAL_ID_01 to _09 are 662 to 670, and PROVISIONAL_ID_10 is 1096.
        /// </summary>
        MATCHING_A_08 = 518,
        MATCHING_A_09 = 519,
        MATCHING_A_10 = 520,
        MATCHING_A_11 = 521,
        MATCHING_A_12 = 522,
        MATCHING_A_13 = 523,
        MATCHING_A_14 = 524,
        MATCHING_A_15 = 525,
        MATCHING_A_16 = 526,

        /// <summary>
        /// DIALOG_B_84 to _90 take 672 to 678, which is lower than DIALOG_B_01 at 726. Sorting
        /// these keys by value puts B_84 first, while sorting by name text does not.
        /// </summary>
        OTHER_A_01 = 527,
        OTHER_A_02 = 528,
        OTHER_A_03 = 529,
        OTHER_A_04 = 530,
        OTHER_A_05 = 531,
        OTHER_A_06 = 532,
        OTHER_A_07 = 533,
        OTHER_A_08 = 534,
        OTHER_A_09 = 535,

        OTHER_B_01 = 536,
        OTHER_B_02 = 537,
        OTHER_B_03 = 538,
        OTHER_B_04 = 539,
        OTHER_B_05 = 540,
        OTHER_B_06 = 541,
        OTHER_B_07 = 542,
        OTHER_B_08 = 543,
        OTHER_B_09 = 544,
        OTHER_B_10 = 545,
        OTHER_B_11 = 546,
        OTHER_B_12 = 547,

        OTHER_C_01 = 548,
        OTHER_C_02 = 549,
        OTHER_C_03 = 550,
        OTHER_C_04 = 551,
        OTHER_C_05 = 552,
        OTHER_C_06 = 553,
        OTHER_C_07 = 554,
        OTHER_C_08 = 555,

        OTHER_D_01 = 556,
        OTHER_D_02 = 557,
        OTHER_D_03 = 558,

        OTHER_E_01 = 559,

        OTHER_F_01 = 560,
        OTHER_F_02 = 561,
        OTHER_F_03 = 562,
        OTHER_F_04 = 563,
        OTHER_F_05 = 564,
        OTHER_F_06 = 565,
        OTHER_F_07 = 566,
        OTHER_F_08 = 567,
        OTHER_F_09 = 568,
        OTHER_F_10 = 569,
        OTHER_F_11 = 570,
        OTHER_F_12 = 571,
        OTHER_F_13 = 572,
        OTHER_F_14 = 573,
        OTHER_F_15 = 574,
        OTHER_F_16 = 575,
        /// <summary>
        /// DIALOG_B_01 to _49 are 726 to 774, so DIALOG_B_n is 725 + n for n from 1 to 49;
        /// DIALOG_B_49, for example, is 774. The rule stops there: DIALOG_B_50 is 775 and
        /// DIALOG_B_52 is 953.
        /// </summary>
        OTHER_F_17 = 576,
        OTHER_F_18 = 577,
        OTHER_F_19 = 578,
        OTHER_F_20 = 579,
        OTHER_F_21 = 580,
        OTHER_F_22 = 581,
        OTHER_F_23 = 582,
        OTHER_F_24 = 583,
        OTHER_F_25 = 584,
        OTHER_F_26 = 585,
        OTHER_F_27 = 586,
        OTHER_F_28 = 587,
        OTHER_F_29 = 588,
        OTHER_F_30 = 589,
        OTHER_F_31 = 590,
        OTHER_F_32 = 591,

        QUEST_A_01 = 592,
        QUEST_A_02 = 593,
        QUEST_A_03 = 594,

        QUEST_B_01 = 595,
        QUEST_B_02 = 596,
        QUEST_B_03 = 597,

        QUEST_C_01 = 598,
        QUEST_C_02 = 599,
        QUEST_C_03 = 600,
        QUEST_C_04 = 601,

        QUEST_D_01 = 602,
        QUEST_D_02 = 603,
        QUEST_D_03 = 604,

        SHOP_DIALOG_A_01 = 605,
        SHOP_DIALOG_A_02 = 606,
        SHOP_DIALOG_A_03 = 607,
        SHOP_DIALOG_A_04 = 608,
        SHOP_DIALOG_A_05 = 609,

        SHOP_DIALOG_B_01 = 610,
        SHOP_DIALOG_B_02 = 611,
        SHOP_DIALOG_B_03 = 612,
        SHOP_DIALOG_B_04 = 613,
        SHOP_DIALOG_B_05 = 614,
        SHOP_DIALOG_B_06 = 615,
        SHOP_DIALOG_B_07 = 616,
        SHOP_DIALOG_B_08 = 617,

        SHOP_DIALOG_C_01 = 618,
        /// <summary>
        /// FRIEND_DIALOG_ groups A to K fill 776 to 797. These names contain "DIALOG_" as well, so
        /// a Contains test for it catches them.
        /// </summary>
        SHOP_DIALOG_C_02 = 619,
        SHOP_DIALOG_C_03 = 620,

        SHOP_DIALOG_D_01 = 621,
        SHOP_DIALOG_D_02 = 622,

        SHOP_DIALOG_E_01 = 623,
        SHOP_DIALOG_E_02 = 624,
        SHOP_DIALOG_E_03 = 625,

        SHOP_DIALOG_F_01 = 626,
        SHOP_DIALOG_F_02 = 627,
        SHOP_DIALOG_F_03 = 628,

        SHOP_DIALOG_G_01 = 629,
        SHOP_DIALOG_G_02 = 630,
        SHOP_DIALOG_G_03 = 631,

        SHOP_DIALOG_I_01 = 632,
        SHOP_DIALOG_I_02 = 633,
        SHOP_DIALOG_I_03 = 634,

        SHOP_DIALOG_J_01 = 635,
        SHOP_DIALOG_J_02 = 636,
        SHOP_DIALOG_J_03 = 637,

        SHOP_DIALOG_K_01 = 638,
        SHOP_DIALOG_K_02 = 639,

        SHOP_DIALOG_L_01 = 640,
        SHOP_DIALOG_L_02 = 641,

        SHOP_A_01 = 642,
        SHOP_A_02 = 643,
        SHOP_A_03 = 644,
        SHOP_A_04 = 645,
        SHOP_A_05 = 646,
        SHOP_A_06 = 647,
        SHOP_A_07 = 648,

        SHOP_B_01 = 649,
        SHOP_B_02 = 650,
        SHOP_B_03 = 651,
        SHOP_B_04 = 652,
        SHOP_B_05 = 653,

        GUARDIAN_STATUS_D_02 = 654,
        /// <summary>
        /// FRIEND_G_01 is 823, and G_02 to G_09 are 986 to 993. FRIEND_A_12 is 1152 and FRIEND_B_10
        /// is 985.
        /// </summary>
        GUARDIAN_STATUS_D_03 = 655,

        GUARDIAN_TOP_B_01 = 656,
        GUARDIAN_TOP_B_02 = 657,

        MATCHING_HOST_CHAT_A_06 = 658,
        MATCHING_HOST_CHAT_A_07 = 659,
        MATCHING_HOST_CHAT_A_08 = 660,
        MATCHING_HOST_CHAT_A_09 = 661,

        PROVISIONAL_ID_01 = 662,
        PROVISIONAL_ID_02 = 663,
        PROVISIONAL_ID_03 = 664,
        PROVISIONAL_ID_04 = 665,
        PROVISIONAL_ID_05 = 666,
        PROVISIONAL_ID_06 = 667,
        PROVISIONAL_ID_07 = 668,
        PROVISIONAL_ID_08 = 669,
        PROVISIONAL_ID_09 = 670,

        GUARDIAN_PICTUREBOOK_B_04 = 671,

        DIALOG_B_84 = 672,
        DIALOG_B_85 = 673,
        DIALOG_B_86 = 674,
        DIALOG_B_87 = 675,
        DIALOG_B_88 = 676,
        DIALOG_B_89 = 677,
        DIALOG_B_90 = 678,

        BATTLE_CLEAR_02 = 679,

        BATTLE_RESULT_A_09 = 680,
        BATTLE_RESULT_A_10 = 681,
        BATTLE_RESULT_A_11 = 682,
        BATTLE_RESULT_A_12 = 683,
        BATTLE_RESULT_A_13 = 684,
        BATTLE_RESULT_A_14 = 685,
        BATTLE_RESULT_A_15 = 686,

        BATTLE_RESULT_B_06 = 687,

        BATTLE_G_01 = 688,
        BATTLE_G_02 = 689,
        BATTLE_G_03 = 690,
        BATTLE_G_04 = 691,
        BATTLE_G_05 = 692,
        BATTLE_G_06 = 693,
        BATTLE_G_07 = 694,
        BATTLE_G_08 = 695,
        BATTLE_G_09 = 696,
        BATTLE_G_10 = 697,
        BATTLE_G_11 = 698,
        BATTLE_G_12 = 699,
        BATTLE_G_13 = 700,
        BATTLE_G_14 = 701,
        BATTLE_G_15 = 702,
        BATTLE_G_16 = 703,
        BATTLE_G_17 = 704,
        BATTLE_G_18 = 705,
        /// <summary>
        /// PLAYER_SKILL_A_01 to _09 are 883 to 891, B_01 and B_02 are 892 and 893, and A_10 is
        /// 1035.
        /// </summary>
        BATTLE_G_19 = 706,
        BATTLE_G_20 = 707,
        BATTLE_G_21 = 708,
        BATTLE_G_22 = 709,
        BATTLE_G_23 = 710,
        BATTLE_G_24 = 711,
        BATTLE_G_25 = 712,
        BATTLE_G_26 = 713,
        BATTLE_G_27 = 714,
        BATTLE_G_28 = 715,

        BATTLE_H_01 = 716,
        BATTLE_H_02 = 717,
        BATTLE_H_03 = 718,

        DIALOG_A_01 = 719,
        DIALOG_A_02 = 720,
        DIALOG_A_03 = 721,
        DIALOG_A_04 = 722,
        DIALOG_A_05 = 723,
        DIALOG_A_06 = 724,
        DIALOG_A_07 = 725,

        DIALOG_B_01 = 726,
        DIALOG_B_02 = 727,
        DIALOG_B_03 = 728,
        DIALOG_B_04 = 729,
        DIALOG_B_05 = 730,
        DIALOG_B_06 = 731,
        DIALOG_B_07 = 732,
        DIALOG_B_08 = 733,
        DIALOG_B_09 = 734,
        DIALOG_B_10 = 735,
        DIALOG_B_11 = 736,
        DIALOG_B_12 = 737,
        DIALOG_B_13 = 738,
        DIALOG_B_14 = 739,
        DIALOG_B_15 = 740,
        DIALOG_B_16 = 741,
        DIALOG_B_17 = 742,
        DIALOG_B_18 = 743,
        DIALOG_B_19 = 744,
        DIALOG_B_20 = 745,
        /// <summary>
        /// These STARTDIALOG_ keys are a separate stem from APP_START_DIALOG_ and from DIALOG_. No
        /// prefix test for either of those matches them.
        /// </summary>
        DIALOG_B_21 = 746,
        DIALOG_B_22 = 747,
        DIALOG_B_23 = 748,
        DIALOG_B_24 = 749,
        DIALOG_B_25 = 750,
        DIALOG_B_26 = 751,
        DIALOG_B_27 = 752,
        DIALOG_B_28 = 753,
        DIALOG_B_29 = 754,
        DIALOG_B_30 = 755,
        DIALOG_B_31 = 756,
        DIALOG_B_32 = 757,
        /// <summary>
        /// From here to the end the list has no blank-line groups. Families interleave key by key,
        /// so the value order and the family order diverge most in this stretch.
        /// </summary>
        DIALOG_B_33 = 758,
        DIALOG_B_34 = 759,
        DIALOG_B_35 = 760,
        DIALOG_B_36 = 761,
        DIALOG_B_37 = 762,
        DIALOG_B_38 = 763,
        DIALOG_B_39 = 764,
        DIALOG_B_40 = 765,
        DIALOG_B_41 = 766,
        DIALOG_B_42 = 767,
        DIALOG_B_43 = 768,
        DIALOG_B_44 = 769,
        DIALOG_B_45 = 770,
        DIALOG_B_46 = 771,
        DIALOG_B_47 = 772,
        DIALOG_B_48 = 773,
        DIALOG_B_49 = 774,

        DIALOG_B_50 = 775,

        FRIEND_DIALOG_A_01 = 776,
        FRIEND_DIALOG_A_02 = 777,

        FRIEND_DIALOG_B_01 = 778,
        FRIEND_DIALOG_B_02 = 779,
        FRIEND_DIALOG_B_03 = 780,
        FRIEND_DIALOG_B_04 = 781,

        FRIEND_DIALOG_C_01 = 782,
        FRIEND_DIALOG_C_02 = 783,

        FRIEND_DIALOG_D_01 = 784,

        FRIEND_DIALOG_E_01 = 785,

        FRIEND_DIALOG_F_01 = 786,
        FRIEND_DIALOG_F_02 = 787,
        FRIEND_DIALOG_F_03 = 788,

        FRIEND_DIALOG_G_01 = 789,
        FRIEND_DIALOG_G_02 = 790,

        FRIEND_DIALOG_H_01 = 791,
        FRIEND_DIALOG_H_02 = 792,

        FRIEND_DIALOG_I_01 = 793,
        FRIEND_DIALOG_I_02 = 794,

        FRIEND_DIALOG_J_01 = 795,
        FRIEND_DIALOG_J_02 = 796,

        FRIEND_DIALOG_K_01 = 797,

        FRIEND_A_01 = 798,
        FRIEND_A_02 = 799,
        FRIEND_A_03 = 800,
        FRIEND_A_04 = 801,
        FRIEND_A_05 = 802,
        FRIEND_A_06 = 803,
        FRIEND_A_07 = 804,
        FRIEND_A_08 = 805,
        FRIEND_A_09 = 806,
        FRIEND_A_10 = 807,
        FRIEND_A_11 = 808,

        FRIEND_B_01 = 809,
        FRIEND_B_02 = 810,
        FRIEND_B_03 = 811,
        FRIEND_B_04 = 812,
        FRIEND_B_05 = 813,
        FRIEND_B_06 = 814,
        FRIEND_B_07 = 815,
        FRIEND_B_08 = 816,
        FRIEND_B_09 = 817,

        FRIEND_C_01 = 818,
        FRIEND_C_02 = 819,

        FRIEND_D_01 = 820,
        FRIEND_D_02 = 821,

        FRIEND_E_01 = 822,

        FRIEND_G_01 = 823,

        FRIEND_H_01 = 824,

        GACHA_01 = 825,
        GACHA_A_13 = 826,
        GACHA_A_14 = 827,
        GACHA_A_15 = 828,
        GACHA_A_16 = 829,

        GUARDIAN_GEAR_D_02 = 830,

        GUARDIAN_ORGANIZATION_D_15 = 831,

        GUARDIAN_PICTUREBOOK_C_08 = 832,

        GUARDIAN_POSSESSION_A_01 = 833,
        GUARDIAN_POSSESSION_A_02 = 834,

        GUARDIAN_REBIRTH_I_03 = 835,
        GUARDIAN_REBIRTH_I_04 = 836,

        GUARDIAN_SELECT_A_01 = 837,
        GUARDIAN_SELECT_A_02 = 838,
        GUARDIAN_SELECT_A_03 = 839,
        GUARDIAN_SELECT_A_04 = 840,
        GUARDIAN_SELECT_A_05 = 841,

        GUARDIAN_STATUS_D_04 = 842,

        GUARDIAN_STATUS_E_16 = 843,

        GUARDIAN_STATUS_F_10 = 844,

        GUARDIAN_STATUS_G_03 = 845,

        GUARDIAN_TOP_A_10 = 846,
        GUARDIAN_TOP_A_11 = 847,
        GUARDIAN_TOP_A_12 = 848,

        HOME_NOTICE_A_01 = 849,

        MAP_DECKSELECTION_02 = 850,

        MAP_EVENTSCHEDULE_04 = 851,

        MAP_EVENTSTAGE_05 = 852,
        MAP_EVENTSTAGE_06 = 853,
        MAP_EVENTSTAGE_07 = 854,
        MAP_EVENTSTAGE_08 = 855,
        MAP_EVENTSTAGE_09 = 856,
        MAP_EVENTSTAGE_10 = 857,

        MAP_EVENTSTAGE_B_01 = 858,

        MAP_HELPERSELECTION_05 = 859,
        MAP_HELPERSELECTION_06 = 860,
        MAP_HELPERSELECTION_07 = 861,
        MAP_HELPERSELECTION_08 = 862,
        MAP_HELPERSELECTION_09 = 863,

        MAP_MAIN_05 = 864,

        MATCHING_RECRUITMENT_A_01 = 865,

        MATCHING_ROOM_PASSWARD_01 = 866,
        MATCHING_ROOM_PASSWARD_02 = 867,

        MATCHING_ROOM_A_01 = 868,
        /// <summary>
        /// PUSH_DIALOG_A has no number and is 1090. Its follow-up is named PUSH_DIALOG_A02, with no
        /// underscore, and sits at 1119.
        /// </summary>
        MATCHING_ROOM_A_02 = 869,
        MATCHING_ROOM_A_03 = 870,

        MATCHING_SEARCH_A_01 = 871,
        MATCHING_SEARCH_A_02 = 872,
        MATCHING_SEARCH_A_03 = 873,

        MATCHING_SEARCH_B_01 = 874,
        MATCHING_SEARCH_B_02 = 875,

        MATCHING_WAITING_A_01 = 876,
        MATCHING_WAITING_A_02 = 877,

        MATCHING_WAITING_B_01 = 878,

        OTHER_A_10 = 879,
        OTHER_B_13 = 880,

        OTHER_F_33 = 881,
        OTHER_I_01 = 882,

        PLAYER_SKILL_A_01 = 883,
        PLAYER_SKILL_A_02 = 884,
        PLAYER_SKILL_A_03 = 885,
        PLAYER_SKILL_A_04 = 886,
        PLAYER_SKILL_A_05 = 887,
        PLAYER_SKILL_A_06 = 888,
        PLAYER_SKILL_A_07 = 889,
        PLAYER_SKILL_A_08 = 890,
        PLAYER_SKILL_A_09 = 891,

        PLAYER_SKILL_B_01 = 892,
        PLAYER_SKILL_B_02 = 893,

        PRODUCTION_GUARDIAN_PICTUREBOOK_01 = 894,

        PRODUCTION_MAP_AREA_01 = 895,

        QUEST_DETAIL_A_01 = 896,
        QUEST_DETAIL_A_02 = 897,
        QUEST_DETAIL_A_03 = 898,
        QUEST_DETAIL_A_04 = 899,
        QUEST_DETAIL_A_05 = 900,
        QUEST_DETAIL_A_06 = 901,

        QUEST_DETAIL_B_01 = 902,

        QUEST_DIALOG_A_01 = 903,
        QUEST_DIALOG_A_02 = 904,

        QUEST_DIALOG_B_01 = 905,
        QUEST_DIALOG_B_02 = 906,

        QUEST_DIALOG_C_01 = 907,
        QUEST_DIALOG_C_02 = 908,

        QUEST_DIALOG_D_01 = 909,
        QUEST_DIALOG_D_02 = 910,

        QUEST_DIALOG_E_01 = 911,
        QUEST_DIALOG_E_02 = 912,

        QUEST_DIALOG_F_01 = 913,
        QUEST_DIALOG_F_02 = 914,

        QUEST_LIST_A_01 = 915,
        QUEST_LIST_A_02 = 916,
        QUEST_LIST_A_03 = 917,
        QUEST_LIST_A_04 = 918,
        QUEST_LIST_A_05 = 919,
        QUEST_LIST_A_06 = 920,

        QUEST_LIST_B_01 = 921,
        QUEST_LIST_B_02 = 922,

        SHOP_A_08 = 923,

        HOME_LOGINBONUS_A_05_A = 924,
        HOME_LOGINBONUS_A_05_B = 925,

        STARTDIALOG_01 = 926,
        STARTDIALOG_02 = 927,
        STARTDIALOG_03 = 928,
        STARTDIALOG_04 = 929,
        STARTDIALOG_05 = 930,

        GACHA_A_17 = 931,
        GACHA_A_18 = 932,
        GACHA_A_19 = 933,
        GACHA_A_20 = 934,
        GACHA_A_21 = 935,
        GACHA_A_22 = 936,
        GACHA_A_23 = 937,
        ADVENTURE_A_02 = 938,
        APP_START_DIALOG_H_01 = 939,
        APP_START_DIALOG_H_02 = 940,
        APP_START_DIALOG_H_03 = 941,
        APP_START_DIALOG_H_04 = 942,
        BATTLE_CLEAR = 943,
        BATTLE_RESULT_DIALOG_A_02 = 944,
        BATTLE_RESULT_DIALOG_A_03 = 945,
        BATTLE_RESULT_D_05 = 946,
        BATTLE_RESULT_D_06 = 947,
        BATTLE_RESULT_F_02 = 948,
        BATTLE_RESULT_F_03 = 949,
        /// <summary>
        /// GACHA_E_TITLE and GACHA_I_TITLE end in a word instead of a number, as do END_A to END_C,
        /// GUARDIAN_GEAR_S_MAIN and GUARDIAN_GEAR_S_SUB. Code that parses a trailing number from
        /// names finds none on these lines.
        /// </summary>
        BATTLE_D_02 = 950,
        BATTLE_I_01 = 951,
        BATTLE_I_02 = 952,
        DIALOG_B_52 = 953,
        DIALOG_B_53 = 954,
        DIALOG_B_54 = 955,
        DIALOG_B_55 = 956,
        DIALOG_B_56 = 957,
        DIALOG_B_57 = 958,
        DIALOG_B_58 = 959,
        DIALOG_B_59 = 960,
        DIALOG_B_60 = 961,
        DIALOG_B_61 = 962,
        DIALOG_B_62 = 963,
        DIALOG_B_63 = 964,
        DIALOG_B_64 = 965,
        DIALOG_B_65 = 966,
        DIALOG_B_66 = 967,
        DIALOG_B_67 = 968,
        DIALOG_B_68 = 969,
        DIALOG_B_69 = 970,
        DIALOG_B_70 = 971,
        DIALOG_B_71 = 972,
        DIALOG_B_72 = 973,
        DIALOG_B_73 = 974,
        DIALOG_B_74 = 975,
        DIALOG_B_75 = 976,
        DIALOG_B_76 = 977,
        DIALOG_B_77 = 978,
        DIALOG_B_78 = 979,
        DIALOG_B_79 = 980,
        DIALOG_B_80 = 981,
        DIALOG_B_81 = 982,
        DIALOG_B_82 = 983,
        DIALOG_B_83 = 984,
        FRIEND_B_10 = 985,
        FRIEND_G_02 = 986,
        FRIEND_G_03 = 987,
        FRIEND_G_04 = 988,
        FRIEND_G_05 = 989,
        FRIEND_G_06 = 990,
        FRIEND_G_07 = 991,
        FRIEND_G_08 = 992,
        FRIEND_G_09 = 993,
        FRIEND_J_01 = 994,
        FRIEND_J_02 = 995,
        GACHA_HISTORY_B = 996,
        GUARDIAN_ADDITEM_B_05 = 997,
        GUARDIAN_EVOLUTION_A_03 = 998,
        GUARDIAN_EVOLUTION_B_20 = 999,
        GUARDIAN_EVOLUTION_B_21 = 1000,
        GUARDIAN_GEAR_A_09 = 1001,
        GUARDIAN_PICTUREBOOK_C_09 = 1002,
        GUARDIAN_PICTUREBOOK_C_10 = 1003,
        GUARDIAN_STATUS_D_05 = 1004,
        MAP_AREA_A_07 = 1005,
        MAP_AREA_A_08 = 1006,
        MAP_AREA_A_09 = 1007,
        MAP_AREA_A_10 = 1008,
        MAP_AREA_A_11 = 1009,
        MAP_AREA_A_12 = 1010,
        MAP_AREA_A_13 = 1011,
        MAP_AREA_A_14 = 1012,
        MAP_AREA_A_15 = 1013,
        MAP_EVENTSTAGE_B_02 = 1014,
        MATCHING_ROOM_PASSWARD_03 = 1015,
        MATCHING_ROOM_PASSWARD_04 = 1016,
        MATCHING_SEARCH_B_03 = 1017,
        MATCHING_SEARCH_B_04 = 1018,
        MATCHING_WAITING_A_03 = 1019,
        OTHER_A_11 = 1020,
        OTHER_B_14 = 1021,
        OTHER_B_15 = 1022,
        OTHER_B_16 = 1023,
        OTHER_B_17 = 1024,
        OTHER_B_18 = 1025,
        OTHER_B_19 = 1026,
        OTHER_B_20 = 1027,
        OTHER_B_21 = 1028,
        OTHER_B_22 = 1029,
        OTHER_B_23 = 1030,
        OTHER_K_01 = 1031,
        OTHER_M_01 = 1032,
        OTHER_M_02 = 1033,
        OTHER_M_03 = 1034,
        PLAYER_SKILL_A_10 = 1035,
        SHOP_A_09 = 1036,
        SHOP_A_10 = 1037,
        SHOP_A_11 = 1038,
        TUTORIAL_FINGER_01 = 1039,
        SHOP_DIALOG_M_01 = 1040,
        GUARDIAN_GEAR_E07 = 1041,
        GUARDIAN_GEAR_E08 = 1042,
        GUARDIAN_GEAR_E09 = 1043,
        GUARDIAN_GEAR_E10 = 1044,
        GUARDIAN_GEAR_E11 = 1045,
        GUARDIAN_GEAR_E12 = 1046,
        DIALOG_B_91 = 1047,
        DIALOG_B_100 = 1048,
        DIALOG_B_101 = 1049,
        DIALOG_B_102 = 1050,
        DIALOG_B_103 = 1051,
        DIALOG_B_104 = 1052,
        DIALOG_B_105 = 1053,
        DIALOG_B_106 = 1054,
        DIALOG_B_107 = 1055,
        DIALOG_B_108 = 1056,
        DIALOG_B_109 = 1057,
        DIALOG_B_110 = 1058,
        DIALOG_B_111 = 1059,
        DIALOG_B_112 = 1060,
        DIALOG_B_113 = 1061,
        DIALOG_B_114 = 1062,
        DIALOG_B_115 = 1063,
        DIALOG_B_116 = 1064,
        DIALOG_B_117 = 1065,
        DIALOG_B_118 = 1066,
        DIALOG_B_119 = 1067,
        DIALOG_B_120 = 1068,
        DIALOG_B_121 = 1069,
        DIALOG_B_122 = 1070,
        DIALOG_B_123 = 1071,
        DIALOG_B_124 = 1072,
        DIALOG_B_92 = 1073,
        DIALOG_B_93 = 1074,
        DIALOG_B_94 = 1075,
        DIALOG_B_95 = 1076,
        DIALOG_B_96 = 1077,
        DIALOG_B_97 = 1078,
        DIALOG_B_98 = 1079,
        DIALOG_B_99 = 1080,
        GACHA_DIALOG_A_05 = 1081,
        HOME_DIALOG_A_04 = 1082,
        MATCHING_A_17 = 1083,
        MATCHING_A_18 = 1084,
        MATCHING_A_19 = 1085,
        DIALOG_B_125 = 1086,
        DIALOG_B_126 = 1087,
        DIALOG_B_127 = 1088,
        DIALOG_B_128 = 1089,
        PUSH_DIALOG_A = 1090,
        GUARDIAN_ORGANIZATION_A_17 = 1091,
        BATTLE_C_02 = 1092,
        BATTLE_C_03 = 1093,
        GUARDIAN_PICTUREBOOK_B_05 = 1094,
        GUARDIAN_ADDITEM_B_06 = 1095,
        PROVISIONAL_ID_10 = 1096,
        NEWLAYOUTDIALOG_01 = 1097,
        NEWLAYOUTDIALOG_02 = 1098,
        NEWLAYOUTDIALOG_03 = 1099,
        GUARDIAN_STATUS_B_10 = 1100,
        GUARDIAN_STATUS_D_06 = 1101,
        GUARDIAN_STATUS_D_07 = 1102,
        DIALOG_B_129 = 1103,
        GUARDIAN_ORGANIZATION_A_18 = 1104,
        GACHA_A_24 = 1105,
        BATTLE_RESULT_B_07 = 1106,
        GUARDIAN_STATUS_D_08 = 1107,
        MAP_STAGE_01 = 1108,
        MAP_EVENTSCHEDULE_05 = 1109,
        MAP_EVENTSCHEDULE_06 = 1110,
        GACHA_A_25 = 1111,
        GACHA_A_26 = 1112,
        GUARDIAN_CREATION_A_05 = 1113,
        GUARDIAN_STATUS_B_11 = 1114,
        QUEST_LIST_A_07 = 1115,
        BATTLE_RESULT_B_08 = 1116,
        BATTLE_RESULT_B_09 = 1117,
        QUEST_LIST_A_08 = 1118,
        PUSH_DIALOG_A02 = 1119,
        BATTLEL_E01 = 1120,
        BATTLEL_E02 = 1121,
        BATTLEL_E03 = 1122,
        BATTLEL_F01 = 1123,
        GUARDIAN_CREATION_A_06 = 1124,
        HOME_PRESENT_A_07 = 1125,
        HOME_PRESENT_A_08 = 1126,
        DIALOG_B_130 = 1127,
        DIALOG_B_131 = 1128,
        OTHER_C_09 = 1129,
        DIALOG_B_132 = 1130,
        DIALOG_B_133 = 1131,
        SHOP_DIALOG_N_01 = 1132,
        OTHER_B_24 = 1133,
        OTHER_B_25 = 1134,
        HOME_LOGINBONUS_D_05 = 1135,
        HOME_LOGINBONUS_D_06 = 1136,
        OTHER_F_34 = 1137,
        GUARDIAN_CREATION_B_04 = 1138,
        GUARDIAN_CREATION_B_05 = 1139,
        MAP_AREA_A_16 = 1140,
        SHOP_DIALOG_J_04 = 1141,
        SHOP_DIALOG_J_05 = 1142,
        MAP_AREA_A_17 = 1143,
        APP_START_A_05 = 1144,
        BATTLE_USER_WAITING_01 = 1145,
        BATTLE_DROPITEM_01 = 1146,
        MAP_AREA_A_18 = 1147,
        GUARDIAN_GRAB = 1148,
        BATTLE_K_01 = 1149,
        SHOP_A_12 = 1150,
        GUARDIAN_GEAR_G = 1151,
        FRIEND_A_12 = 1152,
        GUARDIAN_GEAR_G_03 = 1153,
        GUARDIAN_GEAR_A_10 = 1154,
        GUARDIAN_GEAR_A_11 = 1155,
        GUARDIAN_GEAR_A_12 = 1156,
        MAP_AREA_B_05 = 1157,
        OTHER_F_35 = 1158,
        OTHER_F_36 = 1159,
        OTHER_F_37 = 1160,
        MAP_TROPHY_A_01 = 1161,
        OTHER_F_38 = 1162,
        MATCHING_A_20 = 1163,
        MATCHING_A_21 = 1164,
        MATCHING_A_22 = 1165,
        GACHA_A_27 = 1166,
        GACHA_A_28 = 1167,
        GACHA_A_29 = 1168,
        GACHA_A_30 = 1169,
        GACHA_A_31 = 1170,
        GACHA_A_32 = 1171,
        GACHA_A_33 = 1172,
        GACHA_A_34 = 1173,
        GACHA_A_35 = 1174,
        UPDATES_RANKING10 = 1175,
        UPDATES_RANKING6 = 1176,
        UPDATES_RANKING7 = 1177,
        UPDATES_RANKING8 = 1178,
        UPDATES_RANKING9 = 1179,
        UPDATES_RANKING11 = 1180,
        UPDATES_RANKING12 = 1181,
        UPDATES_RANKING13 = 1182,
        GACHA_A_36 = 1183,
        GACHA_A_37 = 1184,
        GACHA_A_38 = 1185,
        GACHA_A_39 = 1186,
        GACHA_A_40 = 1187,
        GACHA_A_41 = 1188,
        GACHA_A_42 = 1189,
        GACHA_A_43 = 1190,
        GACHA_A_44 = 1191,
        /// <summary>
        /// SLOT_SELECT_TEXT_1, at 1200, is the highest value. A new key takes 1201 next, whatever
        /// family it belongs to.
        /// </summary>
        END_A = 1192,
        END_B = 1193,
        END_C = 1194,
        GACHA_E_TITLE = 1195,
        GACHA_I_TITLE = 1196,
        GUARDIAN_GEAR_S_MAIN = 1197,
        GUARDIAN_GEAR_S_SUB = 1198,
        SLOT_SELECT_TEXT_0 = 1199,
        /// <summary>
        /// A table indexed directly by the value needs 1201 slots to reach this member, with slot 0
        /// unused. A cast from an int above 1200 still produces an ENUM_ID, but one with no name,
        /// so Enum.IsDefined returns false for it.
        /// </summary>
        SLOT_SELECT_TEXT_1 = 1200
    }
}
