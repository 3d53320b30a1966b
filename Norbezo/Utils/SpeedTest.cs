/*
 * Times an action by running it in repeated batches and recording one stopwatch per batch. Min,
 * Max and Average then summarize those batch times in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace Norbezo.Utils
{
    [DebuggerDisplay("Average = {Average}")]
    class SpeedTest
    {
        public int Iterations { get; set; }
        public int Times { get; set; }
        public List<Stopwatch> Watches { get; set; }
        public Action Function { get; set; }

        public SpeedTest(Action func)
        {
            // By default the test runs 10 batches of 100000 calls each. An Average of 250 ms
            // therefore means roughly 2.5 microseconds per call.
            Times = 10;
            Iterations = 100000;
            Function = func;

            Watches = new List<Stopwatch>();
        }

        public void Test()
        {
            // Results from an earlier run are discarded, so the statistics describe only the
            // latest Test.
            Watches.Clear();

            for (int i = 0; i < Times; i++)
            {
                var watch = Stopwatch.StartNew();

                for (int j = 0; j < Iterations; j++)
                    Function();

                watch.Stop();
                Watches.Add(watch);
            }
        }

        /// <summary>
        /// Min, Max and Average cover whole batches, not single calls. They throw
        /// InvalidOperationException while Watches is empty, which is the case before Test runs or
        /// when Times is 0.
        /// </summary>
        public long Min { get { return Watches.Min(s => s.ElapsedMilliseconds); } }
        public long Max { get { return Watches.Max(s => s.ElapsedMilliseconds); } }
        public double Average { get { return Watches.Average(s => s.ElapsedMilliseconds); } }
    }
}
