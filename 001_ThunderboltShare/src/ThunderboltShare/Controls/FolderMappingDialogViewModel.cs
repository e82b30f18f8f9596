using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.Controls;

/// <summary>
/// A Folder Mapping dialog contentdialog must provide FolderMappings in the content of the dialog
/// </summary>
public partial class FolderMappingDialogViewModel : ObservableObject
{
	// With CommunityToolkit.Mvvm 8.0 you are encouraged to have attributes outside of your partial declarations, on the field, and the source generators pick up the attributes.
	[ObservableProperty]
	private string? sourceFolder;

	/// <summary>
	/// Stays null until set, like SourceFolder.
	/// </summary>
	[ObservableProperty]
	private string? destFolder;

	[ObservableProperty]
	private bool editable;

	public FolderMappingDialogViewModel()
	{
		// A bool field defaults to false, so the dialog starts editable unless a caller clears
		// Editable.
		Editable = true;
	}
}
