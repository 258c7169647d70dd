/*
 * Loads labelled examples from a text file whose first line begins with a row count, each later
 * row giving a label and space-separated symbols. The constructor does all the reading, so
 * getTestData and getName just return what it stored.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GCS.InputData
{
    [Serializable]
    public class AbbadingoFormatDBLoader : TestData
    {
        public const string L1 = "../../TestSets/l1.txt";
        public const string L2 = "../../TestSets/l2.txt";
        public const string L5 = "../../TestSets/l5.txt";
        public const string TOY = "../../TestSets/toy.txt";
        public const string AnBn = "../../TestSets/AnBn.txt";
        private List<TestExample> inputData;
        private string myFilename;

        public List<TestExample> getTestData()
        {
            return inputData;
        }

        public String getName()
        {
            return myFilename;
        }

        public AbbadingoFormatDBLoader(String filename)
        {
            using System.IO.StreamReader reader = new
                     System.IO.StreamReader(System.IO.File.OpenRead(filename));

            inputData = new List<TestExample>();

            string line;
            line = reader.ReadLine();
            string[] elems = line.Split(' ');
            // Only this many rows are read; any lines after them are ignored.
            int rowsnum = int.Parse(elems[0]);

            myFilename = filename;

            for (int i = 0; i < rowsnum; i++)
            {
                TestExample ex = new TestExample();
                line = reader.ReadLine();
                string[] rowElems = line.Split(' ');
                // Only a first token of exactly "1" marks a positive example; any other value,
                // such as "0", gives a negative one.
                ex.Positive = rowElems[0].Equals("1");
                ex.Sequence = "";

                // Starting at index 2 skips the label and the second token, so the row "1 3 a b c"
                // becomes the sequence "abc".
                for (int j = 2; j < rowElems.Length; j++)
                {
                    ex.Sequence += rowElems[j];
                }
                ex.Sequence = ex.Sequence.ToLower();

                this.inputData.Add(ex);
            }

            reader.Close();
        }
    }
}
