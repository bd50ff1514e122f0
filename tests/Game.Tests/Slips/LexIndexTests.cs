using System.IO;
using Galrolin;
using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class LexIndexTests
    {
        // Tree bytes as LexIndex.ParseTree reads them: a letter inside a run, 10xnnnnn (the run ends, n children
        // follow) and 111lllll (the last letter of a childless run, ending a word kept in the word list).
        private static byte Letter(char letter)
        {
            return (byte)(letter - 'A');
        }

        private static byte Children(int count)
        {
            return (byte)(0x80 | count);
        }

        private static byte WordEnd(char letter)
        {
            return (byte)(0xE0 | Letter(letter));
        }

        private static LexIndex Lexicon(int[] points, int numNodes, int numWords, int scoreSum, params byte[] tree)
        {
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            writer.Write("test");
            for (int i = 0; i < 26; i++)
            {
                writer.Write(points[i]);
            }
            for (int i = 0; i < 26; i++)
            {
                writer.Write(1);
            }
            writer.Write(numNodes);
            writer.Write(0);
            writer.Write(numWords);
            writer.Write(scoreSum);
            writer.Write(tree);
            writer.Flush();
            data.Position = 0;
            LexIndex lexicon = new LexIndex();
            lexicon.Load(new BinaryReader(data));
            return lexicon;
        }

        private static int[] Points(params int[] firstLetters)
        {
            int[] points = new int[26];
            for (int i = 0; i < 26; i++)
            {
                points[i] = i < firstLetters.Length ? firstLetters[i] : 1;
            }
            return points;
        }

        // A 7-letter run is split into nodes of 5 and 2; the word ending on its 7th letter is rebuilt whole.
        [Fact]
        public void WordFromARunOfTwoNodesIsRebuilt()
        {
            Host.Reset();
            LexIndex lexicon = Lexicon(Points(), 3, 1, 1,
                Letter('A'), Children(1),
                Letter('B'), Letter('C'), Letter('D'), Letter('E'), Letter('F'), Letter('G'), WordEnd('Z'));

            Assert.Equal("BCDEFGZ", lexicon.RandomWordFromScore());
        }

        // With words scored 1, 2, 3 the top word can be picked.
        [Fact]
        public void HighestScoringWordIsFound()
        {
            Host.Reset();
            LexIndex lexicon = Lexicon(Points(0, 1, 2, 3), 4, 3, 3,
                Letter('A'), Children(3),
                WordEnd('B'), WordEnd('C'), WordEnd('D'));

            Assert.Equal("D", lexicon.RandomWordFromScore(3, 3));
        }

        // With words scored 1, 2 an exact match on the last score is found. The file gives their score sum
        // (3) beside their count (2); the word list holds the count, so the top word still bounds the search.
        [Fact]
        public void ExactMatchOnTheLastScoreIsFound()
        {
            Host.Reset();
            LexIndex lexicon = Lexicon(Points(0, 1, 2), 3, 2, 3,
                Letter('A'), Children(2),
                WordEnd('B'), WordEnd('C'));

            Assert.Equal("C", lexicon.RandomWordFromScore(2, 2));
        }

        // A word the tree holds but the word list does not record (01xlllll) leaves no empty entry in the list.
        [Fact]
        public void WordOutsideTheWordListLeavesNoEmptyEntry()
        {
            Host.Reset();
            LexIndex lexicon = Lexicon(Points(0, 1, 2), 3, 2, 1,
                Letter('A'), Children(2),
                WordEnd('B'), (byte)(0x60 | Letter('C')));

            Assert.True(lexicon.IsAWord("C"));
            Assert.Equal("B", lexicon.RandomWordFromScore(1, 1));
        }

        // No word has the mandatory score, so that pick is skipped and the next one still gives its letters.
        [Fact]
        public void MandatoryScoreWithNoWordIsSkipped()
        {
            Host.Reset();
            LexIndex lexicon = Lexicon(Points(0, 1), 2, 1, 1,
                Letter('A'), Children(1),
                WordEnd('B'));

            Assert.Equal("B", lexicon.CombineWordsIntoLetters(10, 2, 1, 1, 3));
        }
    }
}
