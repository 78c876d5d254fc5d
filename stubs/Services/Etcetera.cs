// Stand-in for the project's wrapper of the native dialogs plugin (a device feature): an alert is
// printed with its buttons and waits; the host's "answer BUTTON" command answers it. The support mail and
// the share mail are printed instead of opening the mail app. No progress dialog is ever shown, so hiding
// it does nothing.
using System;

public class Etcetera
{
	static string[] _Buttons;
	static Action<string> _OnButton;

	public static void ShowAlert(string title, string message, string positiveButton, string negativeButton, Action<string> onButton)
	{
		Show(title, message, new string[] { positiveButton, negativeButton }, onButton);
	}

	public static void ShowAlert(string title, string message, string button, Action<string> onButton)
	{
		Show(title, message, new string[] { button }, onButton);
	}

	public static void ShowAlert(string title, string message, string button)
	{
		Show(title, message, new string[] { button }, null);
	}

	static void Show(string title, string message, string[] buttons, Action<string> onButton)
	{
		_Buttons = buttons;
		_OnButton = onButton;
		Util.Log(string.Format("[Alert] {0}: {1} [{2}]", title, message, string.Join("] [", buttons)));
	}

	// Answers the alert that is showing with one of its buttons; false when none is showing.
	public static bool Answer(string button)
	{
		if (_Buttons == null || Array.IndexOf(_Buttons, button) < 0)
			return false;
		Action<string> onButton = _OnButton;
		_Buttons = null;
		_OnButton = null;
		if (onButton != null)
			onButton(button);
		return true;
	}

	public static void SendSupportRequest(string version, string userId)
	{
		Util.Log(string.Format("[Mail] support request: version {0}, user {1}", version, userId));
	}

	public static void SendShareRequest(bool option)
	{
		Util.Log("[Mail] share request");
	}

	public static void HideProgressDialog()
	{
	}
}
