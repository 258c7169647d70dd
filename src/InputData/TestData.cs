/*
 * Interface for a named source that returns a list of test examples.
 */
using System;
using System.Collections.Generic;

namespace GCS.InputData
{
    public interface TestData
    {
        List<TestExample> getTestData();
        String getName();
    }
}
