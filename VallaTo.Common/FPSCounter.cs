/*
 * Measures frames per second over windows of just over a second, through one lazily created shared
 * instance. Draw counts frames. Update ignores dt, and once the stopwatch passes a second it
 * divides the count by the exact elapsed seconds, restarts the window and rebuilds a text label.
 * For example, 125 frames over 1.02 seconds give about 122.5.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace VallaTo.Common
{
    public class FPSCounter
    {
        private static volatile FPSCounter instance;
        private Stopwatch stopwatch;

        private int sampleFrames;

        private TimeSpan SampleSpan = TimeSpan.FromSeconds(1);

        private FPSCounter()
        {
            Fps = 0;
            sampleFrames = 0;

            stopwatch = Stopwatch.StartNew();
            stringBuilder.Length = 0;
        }

        public static FPSCounter Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new FPSCounter();
                    }
                }

                return instance;
            }
        }

        StringBuilder stringBuilder = new StringBuilder(16);

        public float Fps { get; private set; }

        public void Update(float dt)
        {
            // The timer method
            if (stopwatch.Elapsed > SampleSpan)
            {
                // Calculate our fps
                Fps = sampleFrames / (float)stopwatch.Elapsed.TotalSeconds;

                // Reset fps and the sample span stopwatch 
                stopwatch.Reset();
                stopwatch.Start();
                sampleFrames = 0;
                
                // Build the string
                stringBuilder.Length = 0;
                stringBuilder.Append("FPS: ");
                stringBuilder.Append(Fps);
            }
        }

        public void Draw()
        {
             sampleFrames++;
        }

        private static object syncRoot = new Object();
    }
}
