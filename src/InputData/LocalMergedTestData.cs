/*
 * Starts as an empty example list; getTestData returns that same list object, so callers fill the
 * set by adding to the returned list.
 */
using System;
using System.Collections.Generic;

namespace GCS.InputData
{
    public class LocalMergedTestData : TestData
    {
        List<TestExample> inputData;
        public LocalMergedTestData()
        {
            inputData = new List<TestExample>();
        }

        public List<TestExample> getTestData()
        {
            return inputData; 
        }

        public String getName()
        {
            return "LocalMergedTestData";
        }
        
    }
}
