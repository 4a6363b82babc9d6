/// <summary>
/// Called by EditorInput with the text typed into its field.
/// </summary>
public delegate void InputCallback(string text);
