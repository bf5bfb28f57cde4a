using System.Collections.Generic;
using Fiddler;

namespace APITesting
{
    /// <summary>
    /// The results of one test run, handed to the script's AfterTestList
    /// </summary>
    public class TestListResults : List<TestListResults.TestResult>
    {
        public class TestResult
        {
            public Session oBaseline;
            public Session oReplay;
            public bool bPassed;
        }

        public void Add(Session oBaseline, Session oReplay, bool bPassed)
        {
            Add(new TestResult { oBaseline = oBaseline, oReplay = oReplay, bPassed = bPassed });
        }
    }
}
