// Console commands, as run by Execute (Resources GameCommands.txt, UserCommands.txt, the console
// panel): one command a line, "Name arg arg"; arguments are split at spaces, and an argument in
// double quotes may hold spaces. Name is the name given in [ConsoleCommand("Name")] on a static
// method of a class added with Add, matched without regard to case; each argument is read as the
// method's parameter type (see FXmlElementExtensions.TryConvert), and parameters with defaults may
// be left out. Blank lines and lines starting with '#' or '//' are skipped.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

public enum FConsoleHistoryType
{
    Output,
    Warning,
    Error,
    Command,
    SavedCommand
}

/// <summary>
/// One line of the console history.
/// </summary>
public class FConsoleHistoryEntry
{
    public FConsoleHistoryEntry(string text, FConsoleHistoryType textType)
    {
        Text = text;
        TextType = textType;
    }

    public string Text { get; private set; }
    public FConsoleHistoryType TextType { get; private set; }
}

/// <summary>
/// The console: runs command lines on the [ConsoleCommand] methods of the classes added to it,
/// keeps a history of commands and output, and reports output, warnings and errors (bad commands
/// among them) through its events.
/// </summary>
public class FConsoleCore
{
    /// <summary>
    /// The game's console class, set by it before Init; its own commands are added by Init too.
    /// </summary>
    protected static Type mDerivedType;
    protected static CircularBuffer<FConsoleHistoryEntry> mHistory;
    protected static Dictionary<string, MethodInfo> mCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

    public static event Action<string> OutputEvent;
    public static event Action<string> WarningEvent;
    public static event Action<string> ErrorEvent;
    public static event Action<string> CommandExecutedEvent;

    /// <summary>
    /// Adds the standard commands (those of this class and of the derived console class).
    /// </summary>
    public static void Init()
    {
        if (mHistory == null)
        {
            mHistory = new CircularBuffer<FConsoleHistoryEntry>(1024, true);
        }
        Add(typeof(FConsoleCore));
        if (mDerivedType != null)
        {
            Add(mDerivedType);
        }
    }

    /// <summary>
    /// Adds the [ConsoleCommand] static methods of commandClass; a later command of the same name
    /// replaces an earlier one.
    /// </summary>
    public static void Add(Type commandClass)
    {
        foreach (MethodInfo method in commandClass.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
        {
            ConsoleCommandAttribute attribute = (ConsoleCommandAttribute)Attribute.GetCustomAttribute(method, typeof(ConsoleCommandAttribute));
            if (attribute != null)
            {
                mCommands[attribute.Name] = method;
            }
        }
    }

    public static IEnumerable<FConsoleHistoryEntry> History
    {
        get
        {
            if (mHistory == null)
            {
                return new FConsoleHistoryEntry[0];
            }
            return mHistory;
        }
    }

    /// <summary>
    /// Runs each command line of commandLine (format at the top of this file). With echo, each line
    /// goes into the history as a command and CommandExecutedEvent is raised for it. An unknown
    /// command, wrong arguments or an exception thrown by the command is reported as an error, and
    /// the following lines still run.
    /// </summary>
    public static void Execute(string commandLine, bool echo)
    {
        if (commandLine == null)
        {
            return;
        }
        foreach (string rawLine in commandLine.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
            {
                continue;
            }
            if (echo)
            {
                AddHistory(line, FConsoleHistoryType.Command);
            }
            ExecuteLine(line);
            if (echo && CommandExecutedEvent != null)
            {
                CommandExecutedEvent(line);
            }
        }
    }

    public static void Output(string text)
    {
        AddHistory(text, FConsoleHistoryType.Output);
        if (OutputEvent != null)
        {
            OutputEvent(text);
        }
    }

    public static void Warning(string text)
    {
        AddHistory(text, FConsoleHistoryType.Warning);
        if (WarningEvent != null)
        {
            WarningEvent(text);
        }
    }

    public static void Error(string text)
    {
        AddHistory(text, FConsoleHistoryType.Error);
        if (ErrorEvent != null)
        {
            ErrorEvent(text);
        }
    }

    /// <summary>
    /// Lists the commands with their parameters.
    /// </summary>
    [ConsoleCommand("Help")]
    public static void Help()
    {
        List<string> names = new List<string>(mCommands.Keys);
        names.Sort(StringComparer.OrdinalIgnoreCase);
        foreach (string name in names)
        {
            StringBuilder usage = new StringBuilder(name);
            foreach (ParameterInfo parameter in mCommands[name].GetParameters())
            {
                usage.Append(" <").Append(parameter.Name).Append('>');
            }
            Output(usage.ToString());
        }
    }

    static void AddHistory(string text, FConsoleHistoryType type)
    {
        if (mHistory != null)
        {
            mHistory.Add(new FConsoleHistoryEntry(text, type));
        }
    }

    static void ExecuteLine(string line)
    {
        List<string> words = Split(line);
        MethodInfo method;
        if (!mCommands.TryGetValue(words[0], out method))
        {
            Error("Unknown command: " + words[0]);
            return;
        }

        ParameterInfo[] parameters = method.GetParameters();
        int given = words.Count - 1;
        if (given > parameters.Length || (given < parameters.Length && !parameters[given].IsOptional))
        {
            Error("Wrong number of arguments for " + words[0] + ": expected " + parameters.Length + ", got " + given);
            return;
        }

        object[] arguments = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            if (i >= given)
            {
                arguments[i] = parameters[i].DefaultValue;
            }
            else if (!FXmlElementExtensions.TryConvert(words[i + 1], parameters[i].ParameterType, out arguments[i]))
            {
                Error("Argument " + (i + 1) + " of " + words[0] + " is not a " + parameters[i].ParameterType.Name + ": " + words[i + 1]);
                return;
            }
        }

        try
        {
            method.Invoke(null, arguments);
        }
        catch (TargetInvocationException e)
        {
            Error(words[0] + " failed: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }

    /// <summary>
    /// Splits a line at spaces and tabs; double quotes group words and are dropped.
    /// </summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = new StringBuilder();
        bool quoted = false;
        bool inWord = false;
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                inWord = true;
            }
            else if (!quoted && (c == ' ' || c == '\t'))
            {
                if (inWord)
                {
                    words.Add(word.ToString());
                    word.Length = 0;
                    inWord = false;
                }
            }
            else
            {
                word.Append(c);
                inWord = true;
            }
        }
        if (inWord)
        {
            words.Add(word.ToString());
        }
        return words;
    }
}
