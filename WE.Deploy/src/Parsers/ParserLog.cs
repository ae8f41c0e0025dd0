/*
 * Collects messages in one static list shared by every caller, and only while Enabled is true.
 * GetMessages returns a copy and empties the list, so each message is handed out once.
 */
namespace WE.Deploy.Parsers;

/// <summary>
/// Class for logging of input that NewtonSoft.Json handles poorly
/// </summary>
public static class ParserLog
{
    private static readonly List<string> Messages = [];

    public static bool Enabled { get; set; }

    public static void AddMessage(string message)
    {
        if (Enabled)
        {
            Messages.Add(message);
        }
    }

    public static void Clear()
    {
        Messages.Clear();
    }

    public static List<string> GetMessages()
    {
        var messages = Messages.ToList();

        Messages.Clear();
        
        return messages;
    }
}
