/*
 * Reads examples from a fixed CSV path, labelling a row positive when its first column says
 * amyloid and taking its fifth column as the sequence. Everything is read in the constructor;
 * getTestData returns the stored list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GCS.InputData
{
    [Serializable]
    public class AmyloidDBLoader : TestData
    {
        private const string DATAPATH = "../../TestSets/waltzdb_export.csv";

        private List<TestExample> inputData;

        public List<TestExample> getTestData()
        {
            return inputData;
        }

        public string getName()
        {
            return "Amyloid Database";
        }

        /// <summary>
        /// Strips double quotes and slashes, trims and lowercases, so "\"Amyloid\" " becomes
        /// "amyloid".
        /// </summary>
        private string modifyValue(string value)
        {
            return value.Replace("\"", "").Replace("/", "").Trim().ToLower();
        }

        public AmyloidDBLoader()
        {
            using System.IO.StreamReader reader = new
                    System.IO.StreamReader(System.IO.File.OpenRead(DATAPATH));

            inputData = new List<TestExample>();

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                string[] elems = line.Split(',');

                // Rows with fewer than five comma-separated fields are skipped and never become
                // examples.
                if (elems.Length < 5)
                    continue;

                TestExample example = new TestExample();

                example.Positive = modifyValue(elems[0]).Equals("amyloid");
                example.Sequence = modifyValue(elems[4]).ToLower();
                
                this.inputData.Add(example);  
            }

            // Drops the first kept row, so the file's first line with five fields is never an
            // example; with no kept rows RemoveAt throws ArgumentOutOfRangeException.
            inputData.RemoveAt(0);
        }




    }
}
