// Stands in for the Android Native plugin's AndroidMessage: a native message dialog. Nothing is shown;
// each dialog is recorded in Shown.
using System.Collections.Generic;

public class AndroidMessage
{
    // Test side: every dialog created, oldest first (clear it between tests).
    public static readonly List<AndroidMessage> Shown = new List<AndroidMessage>();
    public static AndroidMessage Last { get { return Shown.Count == 0 ? null : Shown[Shown.Count - 1]; } }

    public string Title { get; }
    public string Message { get; }

    AndroidMessage(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public static AndroidMessage Create(string title, string message)
    {
        var dialog = new AndroidMessage(title, message);
        Shown.Add(dialog);
        return dialog;
    }
}
