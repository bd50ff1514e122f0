using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Galrolin
{
    /// <summary>
    /// Contains a compressed word tree.
    /// Contains methods for word search and for validating words.
    /// </summary>
    public class LexIndex
    {

        private int[] _points = new int[26];
        private int[] _occurences = new int[26];
        private long _totalOccurences = -1;

        /// <summary>
        /// The encoded nodes.
        /// </summary>
        private LexNode[] _nodes;
        /// <summary>
        /// All the words present in the index.
        /// </summary>
        private LexWord[] _words;
        /// <summary>
        /// The children node indices of the nodes.
        /// </summary>
        private int[] _childrensList;
        private int _numWords;

        /// <summary>
        /// Loads and initializes this instance from a filename.
        /// </summary>
        public void LoadFile(string file)
        {
            //Read the file with our word tree
            using (BinaryReader brdr = new BinaryReader(new FileStream(file, FileMode.Open)))
            {
                Load(brdr);
            }
        }

        /// <summary>
        /// Loads and initializes this instance from a resource relative path
        /// </summary>
        /// <param name="resource">Resource.</param>
        public void LoadResource(string resource)
        {
            //Load a BZ2 resource from unit's resources
            TextAsset txt = Resources.Load<TextAsset>(resource);
            byte[] data = txt.bytes;

            //Create a compressed data stream wrapped in a seekabale memory stream
            MemoryStream memoryStream = new MemoryStream(data, false);
            BZip2InputStream compressedStream = new BZip2InputStream(memoryStream);

            //Create our binary reader
            BinaryReader brdr = new BinaryReader(compressedStream);

            //Throw it into load
            Load(brdr);
            

            //Close our binary reader, bz2 stream, and finally memory stream
            brdr.Close();
            compressedStream.Close();
            memoryStream.Close();

            //Cleanup
            compressedStream.Dispose();
            memoryStream.Dispose();

        }

        /// <summary>
        /// Loads and initializes this instance from a binary reader
        /// </summary>
        /// <param name="rd">Rd.</param>
        public void Load(BinaryReader rd)
        {

            // The leading string is read only to move the stream past it; its value is not used.
            rd.ReadString();

            //The score for each character
            for (int i = 0; i < 26; i++)
                _points[i] = rd.ReadInt32();

            //Preload the "total occurences"
            _total = 0;
            for (int i = 0; i < 26; i++)
                _total += _occurences[i] = rd.ReadInt32();

            //The number of nodes and uuhh.. "equalities"
            int numNodes = rd.ReadInt32();
            int numEq = rd.ReadInt32();

            //Allocate the nodes and the children-encoding handler.
            _nodes = new LexNode[numNodes];
            // Every child link points at a distinct node, so numNodes entries are always enough
            // for the children list.
            _childrensList = new int[numNodes]; // Note that numNodes is the worst possible node-count

            //The number of words in the tree
            int numwords = rd.ReadInt32();
            int scoresum = rd.ReadInt32();


            //alocate the words array
            _words = new LexWord[numwords];

            //Start the tree parsing
            int nodeAllocIdx = 0;
            int chldAllocIdx = 0;
            ParseTree(rd, ref nodeAllocIdx, ref chldAllocIdx);
            // The tree may hold words the word list does not record: keep only the filled entries.
            Array.Resize(ref _words, _numWords);

            //Sort the words by score in ascending order
            Array.Sort<LexWord>(_words, 0, _numWords);
            

            //Close the stream
            rd.Close();

        }
        
        internal int LetterScore(char v)
        {
            return _points[v - 'A'];
        }

        internal char RandomLetter()
        {
            // The total is computed lazily on first use and cached; -1 marks it as not computed
            // yet.
            if (_totalOccurences < 0)
            {
                _totalOccurences = 0;
                foreach (var x in _occurences)
                {
                    _totalOccurences += x;
                }
            }

            // Picks a letter with probability proportional to its occurrence count; with counts
            // A=3, B=1, a chance of 0..2 gives 'A' and 3 gives 'B'.
            long chance = (long)(UnityEngine.Random.value * _totalOccurences);

            long tally = 0;
            for (var index = 0; index < _occurences.Length; index++)
            {
                tally += _occurences[index];
                if (chance < tally)
                {
                    return (char)('A' + index);
                }
            }

            // Reached only when every count is zero or rounding lands exactly on the total.
            return 'Z';
        }

        //Buffers used to parse the tree
        private static char[] _readCharbuffer = new char[100];
        private static bool[] _readIsWordbuffer = new bool[100];

        /// <summary>
        /// Recursive tree-parsing function. Decodes the tree read from the stream into a literal tree we can afford to search in.
        /// As it parses, scores are accumulated into the tree's subnodes and words are externed to the _words[] array.
        /// 
        /// This function will propagate the parents of nodes, which will be useful later when we want to reconstrcut our tree
        /// </summary>
        /// <param name="rd">The binary reader to parse from</param>
        /// <param name="nodeAllocIdx">To-be-allocated node index</param>
        /// <param name="chldAllocIdx">The next child index to allocate</param>
        /// <param name="score">The node's score</param>
        /// <param name="parent">Id of the node parent</param>
        /// <returns></returns>
        private int ParseTree(BinaryReader rd, ref int nodeAllocIdx, ref int chldAllocIdx, int score = 0, int parent = -1)
        {
            int letterIdx = 0;
            int numChildren = 0;

            while (true)
            {

                byte uc = rd.ReadByte();

                /**
                 * Byte layout :
                 * 10xnnnnn : Children count descriptor
                 * 01xlllll : Letter that ends a word
                 * 11xlllll : Letter that ends a word recorded in the word list
                 * xx1lllll : Last letter of this node
                 */

                bool terminal = (uc & 0b10000000) != 0; //Children-count enabled
                bool isWord = (uc & 0b01000000) != 0; //This node is a word!
                bool wordeof = (uc & 0b00100000) != 0; //This is the last letter for this node
                bool tWordEOF = false;
                // Both top bits set mean a word-ending letter recorded in the word list, not a
                // children descriptor.
                if (terminal && isWord)
                {
                    terminal = false;
                    tWordEOF = true;
                }

                if (terminal)
                {
                    //Append child count
                    numChildren = uc & 0b00011111;
                    break;
                }
                else
                {
                    
                    int letterValue = uc & 0b00011111;
                    
                    // The root's letters carry no score, so only letters below the root add to a
                    // word's score.
                    if (parent != -1)
                        score += _points[letterValue];

                    //Append a letter to the node's letter buffer
                    _readCharbuffer[letterIdx] = (char)(letterValue + 'A');
                    
                    //Mark whether this letter ends a word
                    _readIsWordbuffer[letterIdx] = isWord;

                    if (tWordEOF)
                    {
                        // The word points at the node holding this letter, counted in chunks of
                        // five letters from the node about to be allocated.
                        _words[_numWords].SetScoreAndIndex(score, nodeAllocIdx + letterIdx / 5);
                        _numWords++;
                    }
                    letterIdx++;

                    if (wordeof)
                        break;
                }

            }
            

            //Get the last node we will be allocating
            int retNodeIdx = 0;


            //Go through our letter buffer that we filled, and split it to serveral nodes
            int node=0;
            int displace=0;
            // A letter run is split into chained nodes of at most five letters each; a run of 12
            // becomes nodes of 5, 5 and 2, each child of the one before.
            while (letterIdx > 0)
            {
                //Update the node parents
                if (displace > 0)
                {
                    _nodes[node].SetChildren(1,chldAllocIdx);
                    _childrensList[chldAllocIdx]=nodeAllocIdx;
                    chldAllocIdx++;
                }

                node = nodeAllocIdx++;

                //Set this to the last node we will have allocated
                if (retNodeIdx == 0)
                {
                    // The first allocated node heads the chain, and its index is what the parent
                    // records as its child; node 0 is the root, so a later run never gets index 0
                    // and the check stays valid.
                    retNodeIdx = node;
                }
                

                _nodes[node].parent = parent;
                
                _nodes[node].EncodeLetters(Math.Min(letterIdx, 5), displace, _readCharbuffer, _readIsWordbuffer);
                letterIdx -= 5;
                displace += 5;
                parent = node;
            }

            //If we have children, go through and decode them as well
            if (numChildren > 0)
            {
                int fstChildIdx = chldAllocIdx;
                
                // Child slots are reserved before recursing so that grandchildren get slots after
                // this contiguous block.
                chldAllocIdx += numChildren;

                //Update the our children-count and children pointer
                _nodes[node].SetChildren(numChildren, fstChildIdx);
                
                for (int i = 0; i < numChildren; i++)
                {
                    //Run parse tree recursivley for each of our children
                    _childrensList[fstChildIdx + i] = ParseTree(rd, ref nodeAllocIdx, ref chldAllocIdx, score, node);
                }
            }

            return retNodeIdx;
            
            
        }
        

        private long _total;

        /// <summary>
        /// Determines whether the string contains a word.
        /// </summary>
        /// <returns><c>true</c> if the string is a word; otherwise, <c>false</c>.</returns>
        public bool IsAWord(string word)
        {
            //This is a tree struct, so follow the characters until one is missing
            string w = "." + word.ToUpper();

            int curNode = 0;
            int curLetter = 0;
            int i = 0;
            while (i < w.Length)
            {
                char curChar = w[i];

                //We havent reached the end of this node
                if (curLetter < _nodes[curNode].LettersCount)
                {
                    // Only letters A-Z can match, since each node letter is stored as a five-bit
                    // value plus 'A'.
                    if (_nodes[curNode].GetLetter(curLetter) != curChar && curNode > 0)
                        return false;

                    curLetter++;
                    i++;
                }
                else //we have to get a new node
                {
                    //Get the node's children count and index
                    uint num = _nodes[curNode].ChildrenCount;
                    uint idx = _nodes[curNode].ChildrenIndex;

                    if (num == 0)
                        return false;

                    bool found = false;

                    //Iterate throgh the children, until we find the one with our letter
                    for (int ii = 0; ii < num; ii++)
                    {
                        //Get the actual node for index ci + i
                        int tchi = _childrensList[idx + ii];
                        char tchf = _nodes[tchi].GetLetter(0);

                        if (tchf == curChar)
                        {
                            curNode = tchi;
                            // Letter 0 of the child was just matched, so matching carries on from
                            // its second letter.
                            curLetter = 1;
                            i++;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        return false;
                }
            }

            //Return the node-declared response
            return _nodes[curNode].IsAWord(curLetter - 1);
        }

        /// <summary>
        /// Gets a random word with the string score between the specified boundaries.
        /// </summary>
        /// <returns>The random word.</returns>
        /// <param name="lowerScore">Minimal string score.</param>
        /// <param name="higherScore">Maximal string score.</param>
        public string RandomWordFromScore(int lowerScore = 0, int higherScore = int.MaxValue)
        {

            // Words are sorted by ascending score, so the first and last entries bound every
            // possible score.
            if (lowerScore > _words[_words.Length - 1].score)
                return null;

            if (higherScore < _words[0].score)
                return null;

            int lb = 0;
            int ub = (_words.Length - 1);
            // The search looks for the first word whose score is at least lowerScore, leaving the
            // result in ub.
            while (lb < ub)
            {
                int mid = (lb + ub) / 2;
                if (_words[mid].score < lowerScore)
                {
                    lb = (mid + 1);
                }
                else
                {
                    if (ub == mid)
                        lb++;

                    ub = mid;
                }
            }

            int lb2 = 0;
            int ub2 = (_words.Length - 1);

            // The search looks for the last word whose score is at most higherScore, leaving the
            // result in lb2.
            while (lb2 < ub2)
            {
                int mid = (lb2 + ub2 + 1) / 2;
                if (_words[mid].score > higherScore)
                {
                    ub2 = mid - 1;
                }
                else
                {
                    lb2 = mid;
                }
            }


            int numValid = lb2 - ub + 1;
            if (numValid > 0)
            {
                int randomIdx = UnityEngine.Random.Range(0, numValid) + ub;
                string res = string.Empty;

                uint idx = _words[randomIdx].index;

                // A word is rebuilt by walking parent links back to the root, putting each node's
                // letters in front.
                while (idx != 0)
                {
                    res = _nodes[idx].LettersString + res;
                    idx = (uint)_nodes[idx].parent;
                }

                // A node holds up to five letters, so the rebuilt string can run past the word's
                // end; it is cut where the letter scores reach the stored score.
                res = TrimForScore(res, _words[randomIdx].score);


                return res;
            }

            return null;
        }

        private string TrimForScore(string res, int scoreTarget)
        {

            string newRes = string.Empty;
            int tScore = 0;
            for (var i = 0; i < res.Length; i++)
            {
                newRes += res[i];
                tScore += _points[res[i] - 'A'];

                if (tScore >= scoreTarget)
                    break;
            }

            return newRes;
        }

        public string CombineWordsIntoLetters(int numLetters = 10, int numWords = 5, int lowerScore = 0, int higherScore = int.MaxValue, int mandatoryWord = 0) {


            var totalWord = new Dictionary<char, int>();

            for (int i = 0; i < numWords; i++) {
                string w;
                if (mandatoryWord != 0 && i==0) {
                    w = RandomWordFromScore(mandatoryWord, mandatoryWord);
                } else {
                    w = RandomWordFromScore(lowerScore,higherScore);
                }

                if (w == null) {
                    continue;
                }

                // Letters are merged by keeping the highest count of each, so "TOOT" and "ROT"
                // need T×2, O×2, R×1, five letters in all.
                var newWord = WordCombine(totalWord, WordComposition(w));
                var totalScore = TotalLetters(newWord);

                // A word is kept only while the merged set stays under numLetters; longer words
                // are skipped.
                if (totalScore < numLetters) {
                    Console.WriteLine(w + " Merged");
                    totalWord = newWord;
                }
            }

            string res = string.Empty;
            foreach (var kv in totalWord) {
                for (int i = 0; i < kv.Value; i++) {
                    res += kv.Key; ;
                }
                
            }

            return res;
        }

        private Dictionary<char, int> WordComposition(string w) {
            Dictionary<char, int> d = new Dictionary<char, int>();
            foreach (char ch in w) {
                if (d.ContainsKey(ch)) {
                    d[ch]++;
                } else {
                    d[ch] = 1;
                }
            }
            return d;
        }
        private Dictionary<char, int> WordCombine(Dictionary<char, int> allLetters, Dictionary<char, int> newWord) {
            Dictionary<char,int> res = new Dictionary<char, int>();

            foreach (var kv in allLetters) {
                res[kv.Key] = kv.Value;
            }

            foreach (var kv in newWord) {
                if (res.ContainsKey(kv.Key)) {
                    res[kv.Key] = Math.Max(res[kv.Key], kv.Value);
                } else {
                    res[kv.Key] = kv.Value;
                }
            }

            return res;
        }

        private int TotalLetters(Dictionary<char,int> w) {
            int score = 0;
            foreach (var kv in w) {
                score += kv.Value;
            }
            return score;
        }

        public int WordScore(string w)
        {
            w = w.ToUpper();
            int score = 0;
            for (int i = 0; i < w.Length; i++)
                score += _points[w[i] - 'A'];

            return score;
        }

    }

}
