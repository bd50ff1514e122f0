using DG.Tweening;
using UnityEngine;

/// <summary>
/// information on a block of the level
/// </summary>
public class LevelBlock
{
    /// <summary>
    /// Can change after construction, as AddCactus turns spikes into blocks.
    /// </summary>
    public BlockType Type;


    /// <summary>Segments contain some global information on the block.</summary>
    public LevelSegment Segment;

    /// <summary>
    /// Indicate whether or not the block is currently on display on the game screen.
    /// If this block exists, some data have been instanciated to represent this block on the screen.
    /// This data needs to be cleaned when no longer used.
    /// </summary>
    public GameObject AssociatedBlock;

    /// <summary>
    /// Identifiy the current background texture
    /// </summary>
    public int BG;

    internal bool Cactus;

    public LevelBlock(BlockType blockType)
    {
        Type = blockType;
    }

    /// <summary>
    /// Both empty variants are holes; the stairs variant only changes how the hole looks.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            return Type == BlockType.empty || Type == BlockType.emptyStairs;
        }
    }

    public bool isMoving
    {
        get
        {
            return Type == BlockType.movingBlock;
        }
    }

    public bool IsFalling
    {
        get
        {
            return Type == BlockType.fallingStairs || Type == BlockType.fallingBlock;
        }
    }

    public bool IsEmptyOrFalling
    {
        get
        {
            return IsEmpty || IsFalling;
        }
    }

    public bool IsStairs
    {
        get
        {
            // Any type with a stairs variant counts here, including saw and falling ones, unlike
            // IsFlat which accepts plain stairs only.
            return Type == BlockType.stairs || Type == BlockType.sawStairs || Type == BlockType.fallingStairs;
        }
    }

    /// <summary>
    /// Pops the spikes up half a unit fast, then after 0.25 s sinks them back by the same amount
    /// over 2.5 s. Both moves are relative, so repeated calls stack on the current height, and
    /// AssociatedBlock must be set.
    /// </summary>
    internal void RaiseSpikes()
    {
        AssociatedBlock.transform.DOLocalMoveY(0.5f, 0.17f).SetRelative(true).SetEase(Ease.OutBack);
        AssociatedBlock.transform.DOLocalMoveY(-0.5f, 2.5f).SetRelative(true).SetEase(Ease.InQuad).SetDelay(0.25f);
    }
}
