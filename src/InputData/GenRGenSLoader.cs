/*
 * Builds an all-positive example set from text with one sequence per line, read either from a file
 * whose first line is a header or from a string in memory. Both constructors pass each line
 * through loadExampleFromString, which strips whitespace and skips lines left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GCS.InputData
{
    public class GenRGenSLoader : TestData
    {
        private List<TestExample> inputData;
        private string myFilename;

        public List<TestExample> getTestData()
        {
            return inputData;
        }

        public String getName()
        {
            return "[GenRGenS] " + myFilename;
        }

        public GenRGenSLoader(String filename)
        {
            myFilename = filename;
            using System.IO.StreamReader reader = new
                     System.IO.StreamReader(System.IO.File.OpenRead(myFilename));

            inputData = new List<TestExample>();

            string line;
            line = reader.ReadLine();
            string[] elems = line.Split(' ');
            int rowsnum = int.Parse(elems[0]);

            // Every line after the first is loaded until the end of the stream.
            while (!reader.EndOfStream)
            {
                loadExampleFromString(reader.ReadLine());
            }

            reader.Close();
        }

        /// <summary>
        /// Builds from text in memory. Null content gives an empty set, and lines are split on CRLF
        /// or LF.
        /// </summary>
        public GenRGenSLoader(string filename, string content)
        {
            myFilename = filename;
            inputData = new List<TestExample>();
            if (content == null)
                return;

            content.Split(new string[] {"\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(loadExampleFromString);
        }

        /// <summary>
        /// Removes all whitespace, so "a b\tc" yields "abc", and a blank or all-whitespace line
        /// adds nothing. Unlike TestExample's two-argument constructor this does not lowercase, and
        /// every example is marked positive.
        /// </summary>
        private void loadExampleFromString(string line)
        {
            line = Regex.Replace(line, @"\s+", "");
            if (line.Length > 0)
            {
                TestExample ex = new TestExample();
                ex.Sequence = line;
                ex.Positive = true;

                this.inputData.Add(ex);
            }
        }
    }
}
