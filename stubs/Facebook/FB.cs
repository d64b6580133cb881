// Stand-in for the Facebook SDK (Facebook.Unity), the analytics service: it keeps the names of
// the events it is sent.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> loggedEvents = new List<string>();

        public static void LogAppEvent(string logEvent) => loggedEvents.Add(logEvent);
    }
}
