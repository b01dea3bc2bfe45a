/*
 * Data holder pairing a map and area with their visibility state.
 */
namespace Codex
{
public class MapAreaVisibleState
{
public int MapId;
public int AreaId;
public AreaVisibleState VisibleState;
}
}
