/*
 * Settings page that copies the shared application settings into its controls and writes each
 * change back. On load it sets the theme, sound, clipboard, integrity and language controls from
 * the core settings object and starts the license status check, which unloading stops again. Each
 * toggle or selection handler updates the live UI, through the theme helper or the element sound
 * player, and the stored core setting together. The language handler is attached only after the
 * saved language has been restored, so restoring it does not store it again or show the restart
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using ThunderboltShare.Helpers;
using ThunderboltShare.View;
using ThunderboltShare.ViewModel;
using Windows.System;
using LicensingDisplay = ThunderboltShare.View.Display.LicensingDisplay;


namespace ThunderboltShare.Views.Pages;

public sealed partial class SettingsPage : BasePage, INavigationPage
{
    public const string PageName = "SettingsPage";

    public LicenseStatusViewModel ViewModel { get; set; }
    public ToolsViewModel ToolsViewModel { get; set; }

    public SettingsPage()
    {
        InitializeComponent();
        InitializeLanguages();
        // Both view models come from the shared main state, so every page instance binds to the
        // same objects.
        ViewModel = AppState.Main.ViewModel.LicenseStatusViewModel;
        ToolsViewModel = AppState.Main.ViewModel.ToolsViewModel;

        Loaded += SettingsPage_Loaded;
        Unloaded += SettingsPage_Unloaded;
    }

    void SettingsPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Stops the check that SettingsPage_Loaded starts. The null-conditional calls let this run
        // without error when the main state or controller is absent.
        AppState.Main?.Controller?.StopLicenseStatusCheck();
    }

    bool INavigationPage.CanGoBack()
    {
        return true;
    }

    bool INavigationPage.GoBack()
    {
        // Back always goes to the home group rather than the previous page, and returns whatever
        // the navigation service reports.
        return AppState.Main.NavigationService.NavigateToPageOrGroup("HomeGroup");
    }


    /// <summary>
    /// The localized VersionNotice text is used as a format pattern, with the core version filled
    /// in as argument 0.
    /// </summary>
    public string Version => string.Format(ResourceLoaderUtil.LoadString("VersionNotice"), AppState.Main.Core.Version);
    public string AppName => AppState.Main.Brand.Name;


    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
    }

    void SettingsPage_Loaded(object sender, RoutedEventArgs e)
    {
        // The indexes must match the order of the combo box items: Light 0, Dark 1, Default 2. Any
        // other theme value leaves the selection as it is.
        switch (AppState.Main.Core.Theme)
        {
            case CoreApplicationTheme.Light:
                themeMode.SelectedIndex = 0;
                break;
            case CoreApplicationTheme.Dark:
                themeMode.SelectedIndex = 1;
                break;
            case CoreApplicationTheme.Default:
                themeMode.SelectedIndex = 2;
                break;
        }

        // check the sound toggle
        if (ElementSoundPlayer.State == ElementSoundPlayerState.On)
        {
            // Only the On state is copied here. When the player is off, the toggle keeps the value
            // it already has.
            soundToggle.IsOn = true;
        }

        if (ElementSoundPlayer.SpatialAudioMode == ElementSpatialAudioMode.On)
        {
            spatialSoundToggle.IsOn = true;
        }

        ScreenSharingClipboardToggle.IsOn = AppState.Main.Core.ClipboardIntegration;
        FileTransferVerifyIntegrityToggle.IsOn = AppState.Main.Core.VerifyFileIntegrity;

        // Load selected language if set
        LoadSelectedLanguage();

        // Re-start the license status check
        AppState.Main.Controller.StartLicenseStatusCheck();
    }

    void themeMode_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // The item's Tag holds an ElementTheme member name. It is null when nothing is selected or
        // the item has no tag, and then no setting changes.
        string selectedTheme = ((ComboBoxItem)themeMode.SelectedItem)?.Tag?.ToString();

        var window = WindowHelper.GetWindowForElement(this);
        if (selectedTheme != null)
        {
            var useTheme = EnumHelper.GetEnum<ElementTheme>(selectedTheme);
            ThemeHelper.RootTheme = useTheme;
            // The cast keeps the underlying number. For example, ElementTheme.Dark (2) becomes the
            // CoreApplicationTheme member numbered 2, so both enums must number their members the
            // same way.
            AppState.Main.Core.Theme = (CoreApplicationTheme)useTheme;
        }
    }

    void soundToggle_Toggled(object sender, RoutedEventArgs e)
    {
        if (soundToggle.IsOn)
        {
            SpatialAudioCard.IsEnabled = true;
            ElementSoundPlayer.State = ElementSoundPlayerState.On;
            AppState.Main.Core.UISounds = CoreSoundPlayerMode.On;
        }
        else
        {
            // Turning sounds off also disables and clears spatial audio, so spatial audio can
            // never stay on while sounds are off.
            SpatialAudioCard.IsEnabled = false;
            spatialSoundToggle.IsOn = false;
            ElementSoundPlayer.State = ElementSoundPlayerState.Off;
            AppState.Main.Core.UISounds = CoreSoundPlayerMode.Off;
            ElementSoundPlayer.SpatialAudioMode = ElementSpatialAudioMode.Off;
            AppState.Main.Core.SpatialAudio = CoreSoundPlayerMode.Off;
        }
    }

    void spatialSoundBox_Toggled(object sender, RoutedEventArgs e)
    {
        if (spatialSoundToggle.IsOn)
        {
            ElementSoundPlayer.SpatialAudioMode = ElementSpatialAudioMode.On;
            AppState.Main.Core.SpatialAudio = CoreSoundPlayerMode.On;
        }
        else
        {
            ElementSoundPlayer.SpatialAudioMode = ElementSpatialAudioMode.Off;
            AppState.Main.Core.SpatialAudio = CoreSoundPlayerMode.Off;
        }
    }

    private void OpenLogsButton_Click(object sender, RoutedEventArgs e)
    {
        AppState.Main.Core.ShowLogs();
    }

    async void LearnMoreButton_Click(object sender, RoutedEventArgs e)
    {
        await Launcher.LaunchUriAsync(new Uri("https://www.vendor-support.example/support/articles/000099003/software.html"));
    }

    private void ScreenSharingClipboardToggle_Toggled(object sender, RoutedEventArgs e)
    {
        // Written straight to the core settings on every toggle, with no separate save step.
        AppState.Main.Core.ClipboardIntegration = ScreenSharingClipboardToggle.IsOn;
    }

    private void FileTransferVerifyIntegrityToggle_Toggled(object sender, RoutedEventArgs e)
    {
        AppState.Main.Core.VerifyFileIntegrity = FileTransferVerifyIntegrityToggle.IsOn;
    }

    public List<LanguageInfo> AvailableLanguages { get; set; }

    void InitializeLanguages()
    {
        // The first entry stands for the system default and must stay at index 0, because
        // LoadSelectedLanguage falls back to index 0.
        AvailableLanguages = new List<LanguageInfo>
        {
            new(""), // System Default
            new("en-US"),
            new("de-DE"),
            new("es-ES"),
            new("fr-CA"),
            new("fr-FR"),
            new("id-ID"),
            new("it-IT"),
            new("ja-JP"),
            new("ko-KR"),
            new("pl-PL"),
            new("pt-BR"),
            new("ru-RU"),
            new("sv-SE"),
            new("th-TH"),
            new("tr-TR"),
            new("uk-UA"),
            new("vi-VN"),
            new("zh-CN"),
            new("zh-TW")
        };
    }

    void LoadSelectedLanguage()
    {
        // Select Default by Default
        LanguageComboBox.SelectedIndex = 0;

        // Check if there's a saved language preference
        var savedLanguage = AppState.Main.Core.OverrideLanguage;
        if (!string.IsNullOrWhiteSpace(savedLanguage))
        {
            // Find and select the matching language
            var selectedLanguage = AvailableLanguages.FirstOrDefault(l => l.CultureCode == savedLanguage);
            if (selectedLanguage != null)
            {
                LanguageComboBox.SelectedItem = selectedLanguage;
            }
        }

        // Subscribing only now keeps the programmatic selection above from calling ApplyLanguage.
        LanguageComboBox.SelectionChanged += languageComboBox_SelectionChanged;
    }

    private void languageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LanguageComboBox.SelectedItem is LanguageInfo selectedLanguage)
        {
            ApplyLanguage(selectedLanguage.CultureCode);
        }
    }

    private async void ApplyLanguage(string cultureCode)
    {
        // The choice is stored at once, but the prompt tells the user that it only takes effect
        // after a restart.
        AppState.Main.Core.OverrideLanguage = cultureCode;
        await AppState.Main.MainWindow.ShowMessageBoxUID("RestartToUseLanguage", DialogIcon.Warning, DialogButtons.Ok);
    }
}
