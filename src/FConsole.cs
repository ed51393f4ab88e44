/*
 * Ties the console to FLog in both directions. Console output, warnings and errors go to the Unity
 * log, while FLog warnings, errors and, with AllConsoleOutput on, plain output come back into the
 * console. Two counters stop echo loops: ProcessingOutput blocks re-entry into the handlers, and
 * ProcessingFromLog marks text that came from FLog so it is not sent back. Init must run before
 * any of this works.
 */
using UnityEngine;

public class FConsole : FConsoleCore
{
    protected static int ProcessingFromLog = 0;
    public const int cDefaultHistorySize = 1024;

    public static void Init()
    {
        mDerivedType = typeof( FConsole );
        int historySize = cDefaultHistorySize;
        mHistory = new CircularBuffer<FConsoleHistoryEntry>( historySize, true );

        FLog.WarningEvent += WarningFromLog;
        FLog.ErrorEvent += ErrorFromLog;
        // Called after the warning and error hooks so the optional output hook matches the current
        // AllConsoleOutput value.
        AllConsoleOutputChanged();

        OutputEvent += HandleOutput;
        WarningEvent += HandleWarning;
        ErrorEvent += HandleError;

        FConsoleCore.Init();                                // Init standard commands

        FConsoleCore.Add( typeof( FConsoleCommands ) );         // Add Leg local commands
        FConsoleCore.Add( typeof( FConsoleCommandsConfig ) );   // Add Leg config commands
    }

    protected static int ProcessingOutput = 0;
    public static void HandleOutput( string str )
    {
        if( ProcessingOutput >= 1 ) {
            return;
        }
        ProcessingOutput += 1;
        // The hook is detached while writing, so any FLog.OutputEvent raised meanwhile does not
        // reach OutputFromLog. It is reattached only if AllConsoleOutput is on.
        FLog.OutputEvent -= OutputFromLog;
        if( ProcessingFromLog <= 0 ) {
            FLog.UnityLog( str );
        }
        if( FConfig.AllConsoleOutput ) {
            FLog.OutputEvent += OutputFromLog;
        }
        ProcessingOutput -= 1;
    }
    public static void HandleWarning( string str )
    {
        if( ProcessingOutput >= 1 ) {
            return;
        }
        ProcessingOutput += 1;
        // Same guard as HandleOutput, but the warning hook is always reattached, because FLog
        // warnings flow back regardless of AllConsoleOutput.
        FLog.WarningEvent -= WarningFromLog;
        if( ProcessingFromLog <= 0 ) {
            FLog.UnityWarning( str );
        }
        FLog.WarningEvent += WarningFromLog;
        ProcessingOutput -= 1;
    }
    public static void HandleError( string str )
    {
        if( ProcessingOutput >= 1 ) {
            return;
        }
        ProcessingOutput += 1;
        FLog.ErrorEvent -= ErrorFromLog;
        if( ProcessingFromLog <= 0 ) {
            FLog.UnityError( str );
        }
        FLog.ErrorEvent += ErrorFromLog;
        ProcessingOutput -= 1;
    }

    /// <summary>
    /// Only messages flagged as Unity log lines are forwarded. ProcessingFromLog stays raised
    /// during the call, so the console handlers skip sending them back to FLog.
    /// </summary>
    public static void OutputFromLog( string str, bool unityLog )
    {
        ProcessingFromLog += 1;
        if( unityLog ) {
            Output( str );
        }
        ProcessingFromLog -= 1;
    }
    public static void WarningFromLog( string str, bool unityLog )
    {
        ProcessingFromLog += 1;
        if( unityLog ) {
            Warning( str );
        }
        ProcessingFromLog -= 1;
    }
    public static void ErrorFromLog( string str, bool unityLog )
    {
        ProcessingFromLog += 1;
        if( unityLog ) {
            Error( str );
        }
        ProcessingFromLog -= 1;
    }

    public static void AllConsoleOutputChanged()
    {
        // Removing before adding keeps at most one subscription, since removing an absent handler
        // from a C# event does nothing.
        FLog.OutputEvent -= OutputFromLog;
        if( FConfig.AllConsoleOutput ) {
            FLog.OutputEvent += OutputFromLog;
        }
    }
}
