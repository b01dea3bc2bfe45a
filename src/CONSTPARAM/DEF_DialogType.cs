/*
 * Declares an empty type whose only member is a public parameterless constructor.
 */
namespace CONSTPARAM {
    public class DEF_DialogType {
        public DEF_DialogType()
        {
        }
    }
}
