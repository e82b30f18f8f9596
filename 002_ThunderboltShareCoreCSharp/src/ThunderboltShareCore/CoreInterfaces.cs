namespace ThunderboltShare;

// Progress of a scan, sync or migration, called from the engine's worker thread
public interface ICoreProgress
{
    void SetTotalTicks(uint totalTicks);

    void TicksCompleted(uint totalTicksCompleted);

    void TimeRemaining(double timeInSeconds);

    void Log(string text);

    void StatusUpdate(string text);

    /// <summary>
    /// This is called on the worker thread like the rest, so a UI implementation must move the work
    /// to its own thread.
    /// </summary>
    void Finished(bool succeeded);
}

// Asked by the engine's worker thread when a file exists on both sides and differs
public interface ICoreConflictResolver
{
    CoreConflictResolution ResolveConflict(CoreFolderItem leftItem, CoreFolderItem rightItem, CoreFolder leftFolder, CoreFolder rightFolder);
}

public interface ICoreFileSystem
{
}
