/*
 * Holds the selected play style: single, recruiting a multiplayer group, or joining one. The
 * styles are the integer codes 1, 2 and 3. The Select methods set the code and the Is methods
 * compare it, both through CurrentStyle.
 */
namespace Codex
{
    public class PlayStyle
    {
        //プレイスタイル
        public static int PS_SINGLE = 1;
        public static int PS_MULTI_RECRUIT = 2;
        public static int PS_MULTI_JOIN = 3;

        /// <summary>
        /// Starts as single. Both this field and the PS_ codes are public, so callers can also
        /// write them directly, bypassing the Select methods.
        /// </summary>
        public int currentStyle = PS_SINGLE;

        public int CurrentStyle {
            get
            {
                return currentStyle;
            }
            set
            {
                currentStyle = value;
            }
        }

        public void SelectSingleStyle()
        {
            CurrentStyle = PS_SINGLE;
        }

        public void SelectMultiRecruit()
        {
            CurrentStyle = PS_MULTI_RECRUIT;
        }

        public void SelectMultiJoin()
        {
            CurrentStyle = PS_MULTI_JOIN;
        }

        public bool IsSingle()
        {
            return CurrentStyle == PS_SINGLE;
        }

        public bool IsMultiRecruit()
        {
            return CurrentStyle == PS_MULTI_RECRUIT;
        }

        public bool IsMultiJoin()
        {
            return CurrentStyle == PS_MULTI_JOIN;
        }

    }
}
