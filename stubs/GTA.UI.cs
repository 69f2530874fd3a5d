// A plain stand-in for the game host's script API, namespace GTA.UI: posted tickers are recorded.
using System.Collections.Generic;

namespace GTA.UI
{
    public static class Notification
    {
        public static List<string> Tickers { get; } = new List<string>();

        public static void PostTicker(string message, bool isImportant, bool cacheMessage)
        {
            Tickers.Add(message);
        }
    }
}
