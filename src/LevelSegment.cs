/*
 * Builds and queries a run of level blocks. A segment is made in one of three ways: all solid by
 * GenerateStraight, randomly by GenerateNew with lengths and hazards, or from a PatternDef by the
 * other GenerateNew, which adds two solid lead-in blocks and random stairs variants. Cactus
 * placement can then turn some spikes into cactus blocks. Every generated block gets its Segment
 * back-reference set. IsSafelyWalkable, CanBeDoubleJumped and leapDistance look at the blocks
 * around an index to judge whether jumping over it can work.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSegment
{

    public LevelBlock[] Blocks;

    /// <summary>
    /// True only when every block is a plain block or stairs; an empty Blocks array also counts as
    /// flat.
    /// </summary>
    public bool IsFlat
    {
        get
        {
            for (int i = 0; i < Blocks.Length; i++)
            {
                if (Blocks[i].Type != BlockType.block && Blocks[i].Type != BlockType.stairs)
                    return false;
            }
            return true;
        }
    }

    public bool PointCounted { get; internal set; }

    public List<GameObject> Elements = new List<GameObject>();
    public List<GameObject> Saws = new List<GameObject>();
    public List<GameObject> Coins = new List<GameObject>();
    public List<GameObject> Cactus = new List<GameObject>();

    public Vector3 StartPosition;
    public Vector3 EndPosition;

    public bool GoingRight;
    public bool HasFireBall;


    public static LevelSegment GenerateStraight(int len)
    {
        LevelSegment res = new LevelSegment();
        res.Blocks = new LevelBlock[len];
        for (int i = 0; i < len; i++)
        {
            res.Blocks[i] = new LevelBlock(BlockType.block);
            res.Blocks[i].Segment = res;
        }
        return res;
    }

    public static LevelSegment GenerateNew(int minLen, int maxLen, bool noDanger = false, bool cactus = false)
    {
        // Squaring the random value biases length toward minLen. For example, with min 5 and max
        // 15, a draw of 0.5 gives 5 + 0.25 * 10 = 7.5, which rounds to 8.
        float randLen = minLen + Mathf.Pow(UnityEngine.Random.value, 2) * (maxLen - minLen);
        int len = Mathf.RoundToInt(randLen);
        LevelSegment res = new LevelSegment();
        res.Blocks = new LevelBlock[len];
        int holeSize = 0;
        for (int i = 0; i < len; i++)
        {
            // The first two blocks and the last one are always a block or stairs, so the segment
            // starts and ends on solid ground; index 0 is never stairs.
            bool startOrEnd = i <= 1 || i == len - 1;
            if (startOrEnd)
            {
                holeSize = 0;
                if (UnityEngine.Random.value < 0.2f && i != 0)
                    res.Blocks[i] = new LevelBlock(BlockType.stairs);
                else
                    res.Blocks[i] = new LevelBlock(BlockType.block);
            }
            else
            {
                // holeSize caps consecutive hazards at two: a third in a row is forced solid,
                // which resets the count. With noDanger, every inner block is solid or stairs.
                if (UnityEngine.Random.value < 0.7f && !noDanger && holeSize < 2)
                {
                    holeSize++;
                    float rand2 = UnityEngine.Random.value;
                    // Among hazards, 25% become holes (80% of those emptyStairs, 20% empty), 50%
                    // spikes and 25% slow.
                    if (rand2 < 0.25f)
                    {
                        if (UnityEngine.Random.value < 0.2f && i != 0)
                            res.Blocks[i] = new LevelBlock(BlockType.empty);
                        else
                            res.Blocks[i] = new LevelBlock(BlockType.emptyStairs);
                    }
                    else
                        if (rand2 < 0.75f)
                        res.Blocks[i] = new LevelBlock(BlockType.spikes);
                    else
                        res.Blocks[i] = new LevelBlock(BlockType.slow);
                }
                else
                {
                    holeSize = 0;
                    if (UnityEngine.Random.value < 0.2f)
                        res.Blocks[i] = new LevelBlock(BlockType.stairs);
                    else
                        res.Blocks[i] = new LevelBlock(BlockType.block);
                }
            }
            res.Blocks[i].Segment = res;
        }
        // Here cactus is skipped when noDanger is set, although with noDanger there are no spikes
        // to convert anyway.
        if (cactus && !noDanger)
            AddCactus(res);

        return res;
    }

    internal static LevelSegment GenerateNew(PatternDef pattern, bool cactus, bool noSubstitutions = false)
    {
        LevelSegment res = new LevelSegment();

        int len = pattern.Blocks.Length;

        // Two extra solid blocks come before the pattern, so pattern index k lands at block k + 2.
        res.Blocks = new LevelBlock[len + 2];
        res.Blocks[0] = new LevelBlock(BlockType.block);
        res.Blocks[0].Segment = res;
        res.Blocks[1] = new LevelBlock(BlockType.block);
        res.Blocks[1].Segment = res;

        res.HasFireBall = pattern.HasFirBall;

        for (int i = 2; i < len + 2; i++)
        {
            BlockType type = pattern.Blocks[i - 2];
            // Each basic type flips to its stairs variant with 50% chance. Fireball patterns and
            // noSubstitutions keep the pattern exactly.
            if (!res.HasFireBall && !noSubstitutions)
            {
                if (type == BlockType.block && UnityEngine.Random.value > 0.5f)
                    type = BlockType.stairs;
                if (type == BlockType.empty && UnityEngine.Random.value > 0.5f)
                    type = BlockType.emptyStairs;
                if (type == BlockType.sawBlock && UnityEngine.Random.value > 0.5f)
                    type = BlockType.sawStairs;
                if (type == BlockType.fallingBlock && UnityEngine.Random.value > 0.5f)
                    type = BlockType.fallingStairs;
            }
            res.Blocks[i] = new LevelBlock(type);
            res.Blocks[i].Segment = res;
        }

        if (cactus)
            AddCactus(res);

        return res;
    }

    /// <summary>
    /// Each spike block becomes a solid block flagged Cactus with 40% chance; a segment with a
    /// fireball is left untouched.
    /// </summary>
    private static void AddCactus(LevelSegment res)
    {
        if (res.HasFireBall)
            return; // imposssible to have both a cactus and a fireball

        for (int i = 0; i < res.Blocks.Length; i++)
        {
            BlockType type = res.Blocks[i].Type;
            if (type != BlockType.spikes)
                continue;
            if (UnityEngine.Random.value <= 0.6f)
                continue;
            res.Blocks[i].Type = BlockType.block;
            res.Blocks[i].Cactus = true;
        }
    }

    /// <summary>
    /// toJump asks whether idx is a takeoff spot (true) or a landing spot (false). One past the end
    /// counts as safe only for landing. A turnBlock is safe only for landing, and a cactus block is
    /// never safe.
    /// </summary>
    internal bool IsSafelyWalkable(int idx, bool toJump)
    {
        if (idx < 0)
            return false;
        if (idx == Blocks.Length && !toJump)
            return true;
        if (idx >= Blocks.Length)
            return false;
        if (Blocks[idx].Cactus)
            return false;
        BlockType type = Blocks[idx].Type;
        return type == BlockType.block || type == BlockType.stairs || (!toJump && type == BlockType.turnBlock);
    }

    /// <summary>
    /// a double jump works like this : (next to position)
    /// safe walkable - jump - non safe walkable - jump - safe walkable
    /// we can deduce the double jump possible positions are :
    /// - either block / stairs at idx - 1 and at idx + 2
    /// - or block / stairs at idx - 2 and at idx + 1
    /// 
    /// Turn blocks are only safe if we don't jump, as we don't want the player to jump on it
    /// </summary>
    internal bool CanBeDoubleJumped(int idx)
    {
        bool b1 = IsSafelyWalkable(idx - 1, true);
        bool b2 = IsSafelyWalkable(idx - 2, true);
        bool b3 = IsSafelyWalkable(idx + 1, false);
        bool b4 = IsSafelyWalkable(idx + 2, false);

        // Example: blocks at idx-2 and idx+1 are safe but idx-1 is not, so b2 && b3 holds and the
        // result is true.
        if (b1 && b4 || b2 && b3)
            return true;

        return false;
    }

    /// <summary>
    /// Tests spans in growing order and returns the first that fits. It returns 1 if both
    /// neighbours are safe, 2 if a double-jump layout fits as in CanBeDoubleJumped, 3 if only the
    /// blocks two away on each side are safe, and -1 otherwise.
    /// </summary>
    internal int leapDistance(int idx)
    {
        bool b1 = IsSafelyWalkable(idx - 1, true);
        bool b2 = IsSafelyWalkable(idx - 2, true);
        bool b3 = IsSafelyWalkable(idx + 1, false);
        bool b4 = IsSafelyWalkable(idx + 2, false);

        if (b1 && b3)
            return 1;

        if (b1 && b4 || b2 && b3)
            return 2;

        if (b2 && b4)
            return 3;

        return -1;
    }
}
