// Stand-in for the analytics service: prints the screen that is logged; nothing is sent.
using System;

public class GoogleAnalyticsV4
{
    private static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4 ();

    public static GoogleAnalyticsV4 getInstance ()
    {
        return instance;
    }

    public void LogScreen (string title)
    {
        Console.WriteLine ("Analytics: screen " + title);
    }
}
