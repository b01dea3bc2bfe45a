/*
 * Pending visual effect for one area when its visibility changes.
 */
namespace Codex
{
public class MapAreaVisibleStateChangeInfo
{
public AreaVisibleStateChangeEffectType EffectType;
public int AreaId;
}
}
