namespace ThunderboltShare.Helpers;

// Logs what is not handled anywhere else, through the core's log
public static class CrashHandler
{
    public static void Initialize()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
        {
            ThunderboltShareCore.LogError("Unhandled exception: " + args.ExceptionObject);
        };
        TaskScheduler.UnobservedTaskException += (sender, args) =>
        {
            ThunderboltShareCore.LogError("Unobserved task exception: " + args.Exception);
        };

        // an exception on the UI thread goes here
        Microsoft.UI.Xaml.Application.Current.UnhandledException += (sender, args) =>
        {
            ThunderboltShareCore.LogError("Unhandled exception: " + args.Exception);
        };
    }
}
