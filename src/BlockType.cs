/// <summary>
/// Kinds of track block; a run ends on landing on spikes or saws.
/// </summary>
public enum BlockType
{
    block,
    stairs,
    empty,
    emptyStairs,
    spikes,
    slow,
    sawBlock,
    sawStairs,
    fallingBlock,
    fallingStairs,
    turnBlock,
    movingBlock
}
