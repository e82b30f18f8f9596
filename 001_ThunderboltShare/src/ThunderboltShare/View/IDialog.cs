using Microsoft.UI.Xaml.Controls;

namespace ThunderboltShare.View;

// Represents result of the dialog.
public enum DialogResult
{
    Ok,
    /// <summary>
    /// Alias with the same value as Ok, so both spellings compare equal.
    /// </summary>
    OK = Ok,
    Cancel,
    Yes,
    No,
    Error,
}

// Reperesents dialog buttons.
public enum DialogButtons
{
    Ok = 0,
    /// <summary>
    /// The values skip 1. They only matter where a button set is cast to or from a number.
    /// </summary>
    OK_Cancel = 2,
    Yes_No = 3
}

// Represent dialog icon.
public enum DialogIcon
{
    /// <summary>
    /// Shows no icon character in ShowMessageBox.
    /// </summary>
    None,
    Info,
    Warning,
    Error
}

///<summary>Represents the content of a dialog shown to the user via the Show method.</summary>
public interface IDialogUserControl
{
    ///<summary>
    /// Method called after user control is inserted into
    /// the content of the dialog. Returns false if dialog
    /// cannot be set up for this user control.
    ///</summary>
    /// <returns>True if the dialog can be initialized for this user control. Else false.</returns>
    bool InitializeDialog(ContentDialog dialog);
}
