using System;

namespace Galrolin
{
    /// <summary>
    /// A pickable word: its score and the node holding its last letter. Sorts by score.
    /// </summary>
    public struct LexWord : IComparable<LexWord>
    {
        public int score;
        public uint index;

        public void SetScoreAndIndex(int score, int nodeIndex)
        {
            this.score = score;
            index = (uint)nodeIndex;
        }

        public int CompareTo(LexWord other)
        {
            return score.CompareTo(other.score);
        }
    }
}
