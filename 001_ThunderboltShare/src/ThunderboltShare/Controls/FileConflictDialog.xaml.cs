/*
 * Shows two conflicting copies of one file side by side and records how the user wants the
 * conflict resolved. The caller sets the display properties and passes the mode to the
 * constructor; the Loaded handler then copies them into the text elements and relabels the two
 * columns for the mode. InitializeDialog ties the control to its hosting ContentDialog and
 * preselects "do nothing"; clicking the primary button turns the checked radio button and the
 * repeat checkbox into Resolution and RepeatForAll, which the caller reads afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using System;
using ThunderboltShare.View;
using Windows.Foundation;
using Windows.UI;

namespace ThunderboltShare.Controls;

/// <summary>
/// A File Conflict dialog contentdialog must return the Resolution
/// </summary>
public sealed partial class FileConflictDialog : UserControl, IDialogUserControl
{
    /// <summary>
    /// These values are copied to the screen only once, in the Loaded handler, so they must be set
    /// before the control loads; later changes are not shown.
    /// </summary>
    public string FileName { get; set; } = "";
    public string LeftComputer { get; set; } = "";
    public string RightComputer { get; set; } = "";
    public string LeftSize { get; set; } = "";
    public string RightSize { get; set; } = "";
    public string LeftLocation { get; set; } = "";
    public string RightLocation { get; set; } = "";

    public FileConflictDialog(TransferDialogMode mode)
    {
        InitializeComponent();

        this.Loaded += FileConflictDialog_Loaded;
        this.Mode = mode;
    }

    private void FileConflictDialog_Loaded(object sender, RoutedEventArgs e)
    {
        FileNameText.Text = FileName.GetNonNull();
        LeftComputerText.Text = LeftComputer.GetNonNull();
        RightComputerText.Text = RightComputer.GetNonNull();
        LeftSizeText.Text = LeftSize.GetNonNull();
        RightSizeText.Text = RightSize.GetNonNull();
        // "g" is the current culture's short date and time pattern; a missing date shows as empty
        // text.
        LeftDateText.Text = LeftModified.HasValue ? LeftModified.Value.ToString("g") : "";
        RightDateText.Text = RightModified.HasValue ? RightModified.Value.ToString("g") : "";
        LeftLocationText.Text = LeftLocation.GetNonNull();
        RightLocationText.Text = RightLocation.GetNonNull();

        // In any other mode the column labels are left unchanged.
        if (Mode == TransferDialogMode.Sync)
        {
            LeftComputerLabel.Text = ResourceLoaderUtil.LoadString("LocalComputer");
            RightComputerLabel.Text = ResourceLoaderUtil.LoadString("RemoteComputer");
        }
        else if (Mode == TransferDialogMode.Migration)
        {
            LeftComputerLabel.Text = ResourceLoaderUtil.LoadString("Source");
            RightComputerLabel.Text = ResourceLoaderUtil.LoadString("Destination");
        }
        
    }


    public bool InitializeDialog(ContentDialog dialog)
    {
        // Must be called before the dialog is shown, or the primary button will not record the
        // user's choice.
        dialog.PrimaryButtonClick += Dialog_PrimaryButtonClick;

        ConflictSelectionNothing.IsChecked = true;
        
        return true;
    }

    private void Dialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Starting from Nothing means a click with no radio button checked still yields Nothing;
        // otherwise the first checked button in this order wins.
        Resolution = CoreConflictResolution.Nothing;
        if (ConflictSelectionNothing.IsChecked == true)
        {
            Resolution = CoreConflictResolution.Nothing;
        }
        else if (ConflictSelectionMakeCopies.IsChecked == true)
        {
            Resolution = CoreConflictResolution.MakeCopies;
        }
        else if (ConflictSelectionLeftWins.IsChecked == true)
        {
            Resolution = CoreConflictResolution.LeftWins;
        }
        else if (ConflictSelectionRightWins.IsChecked == true)
        {
            Resolution = CoreConflictResolution.RightWins;
        }
        else if (ConflictSelectionNewestWins.IsChecked == true)
        {
            Resolution = CoreConflictResolution.NewestWins;
        }


        // Reset on every click so the value reflects only the checkbox's current state; an
        // unchecked or null state counts as false.
        RepeatForAll = false;
        if (RepeatAnswerCheckBox.IsChecked == true)
        {
            RepeatForAll = true;
        }

    }

    public TransferDialogMode Mode { get; set; }
    public DateTime? LeftModified { get; set; }
    public DateTime? RightModified { get; set; }

    /// <summary>
    /// Written only by the primary-button handler in the code here.
    /// </summary>
    public CoreConflictResolution Resolution { get; private set; }

    public bool RepeatForAll { get; private set; } = false;


}
