namespace Galrolin
{
    /// <summary>
    /// One node of the word tree: up to five letters as 5-bit codes counted from 'A', a flag per
    /// letter telling whether a word ends on it, its parent and where its children sit in the
    /// children list.
    /// </summary>
    public struct LexNode
    {
        public int parent;

        /// <summary>
        /// Letter i sits in bits 5i to 5i+4.
        /// </summary>
        private uint _letters;
        private byte _wordFlags;
        private byte _lettersCount;
        private byte _childrenCount;
        private uint _childrenIndex;

        public int LettersCount
        {
            get { return _lettersCount; }
        }

        public uint ChildrenCount
        {
            get { return _childrenCount; }
        }

        public uint ChildrenIndex
        {
            get { return _childrenIndex; }
        }

        public void SetChildren(int count, int firstChildIndex)
        {
            _childrenCount = (byte)count;
            _childrenIndex = (uint)firstChildIndex;
        }

        /// <summary>
        /// Keeps letters[offset] to letters[offset + count - 1] and their word-end flags.
        /// </summary>
        public void EncodeLetters(int count, int offset, char[] letters, bool[] isWordFlags)
        {
            _letters = 0;
            _wordFlags = 0;
            _lettersCount = (byte)count;
            for (int i = 0; i < count; i++)
            {
                _letters |= (uint)((letters[offset + i] - 'A') & 0x1F) << (5 * i);
                if (isWordFlags[offset + i])
                {
                    _wordFlags |= (byte)(1 << i);
                }
            }
        }

        public char GetLetter(int index)
        {
            return (char)('A' + ((_letters >> (5 * index)) & 0x1F));
        }

        public bool IsAWord(int letterIndex)
        {
            return letterIndex >= 0 && (_wordFlags & (1 << letterIndex)) != 0;
        }

        public string LettersString
        {
            get
            {
                char[] letters = new char[_lettersCount];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = GetLetter(i);
                }
                return new string(letters);
            }
        }
    }
}
