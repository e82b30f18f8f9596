/*
 * Works out, for a UI, which tools and shortcuts are shown and which can be used. It combines
 * session flags, group-policy disable switches and two injected view models, recomputing every
 * boolean on each read with no caching. The generated observable properties use
 * NotifyPropertyChangedFor to re-raise the computed properties that depend on them. Changes in the
 * injected transfer and OBS view models reach the UI through the two PropertyChanged handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.ComponentModel;
using System.IO;

namespace ThunderboltShare.ViewModel;

public partial class ToolsViewModel : ObservableObject
{
    #region Member Functions

    /// <summary>
    /// The explicit false assignments go through the generated setters, but the fields already
    /// default to false. SetProperty therefore sees no change and raises no notifications here.
    /// Subscribing makes each injected view model hold a delegate to this instance for as long as
    /// the handler stays attached.
    /// </summary>
    public ToolsViewModel(
        TransferInProgressViewModel transferInProgress,
        ObsPluginServerViewModel obsPluginServer,
        CoreGroupPolicySettings groupPolicySettings)
    {
        // All three arguments pass through Util.IfNullThrow before anything is stored or any
        // handler is attached.
        Util.IfNullThrow(transferInProgress);
        Util.IfNullThrow(obsPluginServer);
        Util.IfNullThrow(groupPolicySettings);

        m_GroupPolicySettings = groupPolicySettings;

        IsExpress = false;
        IsAtToolsPage = false;
        IsConnectedAndLicensed = false;
        IsAuthenticatedChannel = false;

        TransferInProgress = transferInProgress;
        TransferInProgress.PropertyChanged += TransferInProgress_PropertyChanged;

        ObsPluginServer = obsPluginServer;
        ObsPluginServer.PropertyChanged += ObsPluginServer_PropertyChanged;
    }

    /// <summary>
    /// Only the Active property matters here, since it feeds just the two Enabled properties. Any
    /// other property name from the OBS view model is ignored.
    /// </summary>
    private void ObsPluginServer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ObsPluginServerViewModel.Active))
        {
            OnPropertyChanged(nameof(ExtendedDisplayToolEnabled));
            OnPropertyChanged(nameof(RemoteDesktopToolEnabled));
        }
    }

    /// <summary>
    /// IsInProgress reaches the shortcuts through TransferIsInProgress. The tool properties raised
    /// here do not read it, so for those the re-raise only forces the UI to re-query.
    /// </summary>
    private void TransferInProgress_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TransferInProgressViewModel.IsInProgress))
        {
            OnPropertyChanged(nameof(RemoteDesktopTool));
            OnPropertyChanged(nameof(ExtendedDisplayTool));
            OnPropertyChanged(nameof(DragDropTool));
            OnPropertyChanged(nameof(SyncTool));
            OnPropertyChanged(nameof(TransferTool));
            OnPropertyChanged(nameof(RemoteDesktopShortcut));
            OnPropertyChanged(nameof(DragDropShortcut));
            OnPropertyChanged(nameof(SyncShortcut));
            OnPropertyChanged(nameof(TransferShortcut));
            OnPropertyChanged(nameof(ToolsMenuShortcut));
            OnPropertyChanged(nameof(ScreenShareShortcut));
        }
    }
    #endregion

    #region Member Variables   

    public TransferInProgressViewModel TransferInProgress { get; private set; }
    public ObsPluginServerViewModel ObsPluginServer { get; private set; }
    /// <summary>
    /// Its disable flags are read on every getter call. Nothing here listens for changes to it, so
    /// a policy change shows up only when some other notification re-raises a dependent property.
    /// </summary>
    private CoreGroupPolicySettings m_GroupPolicySettings;

    #endregion

    #region Notification Properties

    /// <summary>
    /// Setting IsExpress to true hides remote desktop, extended display, drag-drop, sync and
    /// labels. It does not hide TransferTool, which checks only policy and IsConnectedAndLicensed.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(DragDropTool))]
    [NotifyPropertyChangedFor(nameof(SyncTool))]
    [NotifyPropertyChangedFor(nameof(TransferTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopShortcut))]
    [NotifyPropertyChangedFor(nameof(DragDropShortcut))]
    [NotifyPropertyChangedFor(nameof(SyncShortcut))]
    [NotifyPropertyChangedFor(nameof(TransferShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsMenuShortcut))]
    [NotifyPropertyChangedFor(nameof(ScreenShareShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsLabels))]
    private bool isExpress;

    /// <summary>
    /// Of the computed properties, only SyncShortcut and TransferShortcut actually read
    /// IsAtToolsPage.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(DragDropTool))]
    [NotifyPropertyChangedFor(nameof(SyncTool))]
    [NotifyPropertyChangedFor(nameof(TransferTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopShortcut))]
    [NotifyPropertyChangedFor(nameof(DragDropShortcut))]
    [NotifyPropertyChangedFor(nameof(SyncShortcut))]
    [NotifyPropertyChangedFor(nameof(TransferShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsMenuShortcut))]
    private bool isAtToolsPage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(DragDropTool))]
    [NotifyPropertyChangedFor(nameof(SyncTool))]
    [NotifyPropertyChangedFor(nameof(TransferTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopShortcut))]
    [NotifyPropertyChangedFor(nameof(DragDropShortcut))]
    [NotifyPropertyChangedFor(nameof(SyncShortcut))]
    [NotifyPropertyChangedFor(nameof(TransferShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsMenuShortcut))]
    [NotifyPropertyChangedFor(nameof(ScreenShareShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsLabels))]
    private bool isConnectedAndLicensed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(DragDropTool))]
    [NotifyPropertyChangedFor(nameof(SyncTool))]
    [NotifyPropertyChangedFor(nameof(TransferTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopShortcut))]
    [NotifyPropertyChangedFor(nameof(DragDropShortcut))]
    [NotifyPropertyChangedFor(nameof(SyncShortcut))]
    [NotifyPropertyChangedFor(nameof(TransferShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsMenuShortcut))]
    [NotifyPropertyChangedFor(nameof(ScreenShareShortcut))]
    [NotifyPropertyChangedFor(nameof(ToolsLabels))]
    private bool isAuthenticatedChannel;


    /// <summary>
    /// The two active flags gate each other. When IsExtendedDisplayActive is true,
    /// RemoteDesktopToolEnabled is false, and IsRemoteDesktopActive likewise disables
    /// ExtendedDisplayToolEnabled.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopToolEnabled))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayToolEnabled))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayStatusImage))]
    private bool isExtendedDisplayActive;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopTool))]
    [NotifyPropertyChangedFor(nameof(RemoteDesktopToolEnabled))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayTool))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayToolEnabled))]
    [NotifyPropertyChangedFor(nameof(ExtendedDisplayStatusImage))]
    private bool isRemoteDesktopActive;

    /// <summary>
    /// Each read builds a new SvgImageSource from the Assets folder under the application base
    /// directory. The file it picks depends on IsExtendedDisplayActive, so this property is
    /// re-raised whenever either active flag changes.
    /// </summary>
    public ImageSource ExtendedDisplayStatusImage
    {
        get
        {
            string imageFileName = IsExtendedDisplayActive ? "extended-display-wide-active.svg" : "extended-display-wide.svg";

            string imagePath = Path.Combine(AppContext.BaseDirectory, "Assets", imageFileName);

            return new SvgImageSource(new Uri(imagePath));
        }
    }
    #endregion

    public bool TransferIsInProgress { get => TransferInProgress.IsInProgress; }
    /// <summary>
    /// This is true only when policy allows remote connect, IsExpress and IsAuthenticatedChannel
    /// are false, and IsConnectedAndLicensed is true. Flipping any one of these makes it false.
    /// </summary>
    public bool RemoteDesktopTool { get => !m_GroupPolicySettings.DisableRemoteConnect && !IsExpress && !IsAuthenticatedChannel && IsConnectedAndLicensed; }
    /// <summary>
    /// Being visible and being usable are separate. The tool can be shown yet disabled while the
    /// OBS server is active or extended display is running.
    /// </summary>
    public bool RemoteDesktopToolEnabled { get => !ObsPluginServer.Active && !IsExtendedDisplayActive; }
    public bool ExtendedDisplayTool { get => !IsExpress && !IsAuthenticatedChannel && IsConnectedAndLicensed; }
    public bool ExtendedDisplayToolEnabled { get => !ObsPluginServer.Active && !IsRemoteDesktopActive; }
    public bool DragDropTool { get => !m_GroupPolicySettings.DisableDragAndDrop && !IsExpress && !IsAuthenticatedChannel && IsConnectedAndLicensed; }
    public bool SyncTool { get => !m_GroupPolicySettings.DisableSync && !IsExpress && !IsAuthenticatedChannel && IsConnectedAndLicensed; }
    /// <summary>
    /// This is the one tool property that ignores IsExpress and IsAuthenticatedChannel.
    /// </summary>
    public bool TransferTool { get => !m_GroupPolicySettings.DisableMigration && IsConnectedAndLicensed; }
    /// <summary>
    /// True when at least one shortcut is true. During a transfer every shortcut returns false, so
    /// this is false as well.
    /// </summary>
    public bool ToolsMenuShortcut { get => RemoteDesktopShortcut || ScreenShareShortcut || DragDropShortcut || SyncShortcut || TransferShortcut; }
    public bool RemoteDesktopShortcut { get => !TransferIsInProgress && RemoteDesktopTool; }
    public bool ScreenShareShortcut { get => !TransferIsInProgress && ExtendedDisplayTool; }
    public bool DragDropShortcut { get => !TransferIsInProgress && DragDropTool; }
    /// <summary>
    /// Unlike the other three shortcuts, Sync and Transfer also require IsAtToolsPage.
    /// </summary>
    public bool SyncShortcut { get => !TransferIsInProgress && SyncTool && IsAtToolsPage; }
    public bool TransferShortcut { get => !TransferIsInProgress && TransferTool && IsAtToolsPage; }
    public bool AllowLan { get => !m_GroupPolicySettings.DisableLan; }
    /// <summary>
    /// Uses the same condition as ExtendedDisplayTool, so labels appear exactly when that tool is
    /// shown.
    /// </summary>
    public bool ToolsLabels { get => !IsExpress && !IsAuthenticatedChannel && IsConnectedAndLicensed; }
}
