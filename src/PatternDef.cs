/*
 * Holds a fixed block layout for a segment, whether it has a fireball, and an AppearAt value set
 * from the constructor's first argument.
 */
using UnityEngine;

public class PatternDef
{
    public BlockType[] Blocks;
    public bool HasFirBall;
    public int AppearAt;

    public PatternDef(int segmentAppearence, BlockType[] blocks, bool hasFirBall = false)
    {
        AppearAt = segmentAppearence;
        Blocks = blocks;
        HasFirBall = hasFirBall;
    }
}
