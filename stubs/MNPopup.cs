// Stand-in for the MNPopup native dialog plugin: prints the popup; the host presses a button by its title.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MNPopup
{
    public delegate void MNPopupAction();

    private static MNPopup open;
    private readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message) { this.title = title; this.message = message; }

    public string title { get; }
    public string message { get; }
    public IEnumerable<string> buttons => actions.Select(a => a.Key);

    /// <summary>The last popup shown (host/tests).</summary>
    public static MNPopup Last { get; private set; }

    public void AddAction(string title, Action callback) => actions.Add(new KeyValuePair<string, Action>(title, callback));

    public void Show()
    {
        Last = open = this;
        StandIn.Print("[popup] " + title + " | " + message + " | " + string.Join(" ", buttons.Select(b => "[" + b + "]")));
    }

    /// <summary>Host call: presses the button of that title on the open popup.</summary>
    public static bool Press(string buttonTitle)
    {
        var action = open?.actions.FirstOrDefault(a => a.Key == buttonTitle);
        if (action?.Key == null)
        {
            StandIn.Print("[popup] no open popup with a button " + buttonTitle);
            return false;
        }
        open = null;
        StandIn.Print("[popup] pressed " + buttonTitle);
        action.Value.Value?.Invoke();
        return true;
    }
}
