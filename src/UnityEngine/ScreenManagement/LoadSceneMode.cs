/*
 * Two scene load modes: Single (value 0) and Additive (value 1).
 */
namespace UnityEngine.ScreenManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
