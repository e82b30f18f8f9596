namespace ThunderboltShare.ThunderboltShare_XamlTypeInfo
{
    using global::System;
    using global::System.Collections.Concurrent;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Reflection;
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Controls;
    using global::Microsoft.UI.Xaml.Controls.Primitives;
    using global::Microsoft.UI.Xaml.Markup;
    using global::Microsoft.UI.Xaml.Media;

    partial class XamlTypeInfoProvider
    {
        #region Attached Property Getter/Setters

        object get_0_XamlControlsResources_UseCompactResources (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources) instance).UseCompactResources;
        void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources) instance).UseCompactResources = (bool) Value;
        object get_1_TreeView_CanDragItems (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanDragItems;
        void set_1_TreeView_CanDragItems(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanDragItems = (bool) Value;
        object get_2_TreeView_CanReorderItems (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanReorderItems;
        void set_2_TreeView_CanReorderItems(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).CanReorderItems = (bool) Value;
        object get_3_TreeView_ItemsSource (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemsSource;
        void set_3_TreeView_ItemsSource(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemsSource = Value;
        object get_4_TreeView_ItemTemplate (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplate;
        void set_4_TreeView_ItemTemplate(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate) Value;
        object get_5_TreeView_ItemContainerStyle (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyle;
        void set_5_TreeView_ItemContainerStyle(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyle = (global::Microsoft.UI.Xaml.Style) Value;
        object get_6_TreeView_ItemContainerStyleSelector (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyleSelector;
        void set_6_TreeView_ItemContainerStyleSelector(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerStyleSelector = (global::Microsoft.UI.Xaml.Controls.StyleSelector) Value;
        object get_7_TreeView_ItemContainerTransitions (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerTransitions;
        void set_7_TreeView_ItemContainerTransitions(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemContainerTransitions = (global::Microsoft.UI.Xaml.Media.Animation.TransitionCollection) Value;
        object get_8_TreeView_ItemTemplateSelector (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplateSelector;
        void set_8_TreeView_ItemTemplateSelector(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).ItemTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector) Value;
        object get_9_TreeView_RootNodes (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).RootNodes;
        object get_10_TreeViewNode_Children (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Children;
        object get_11_TreeViewNode_Content (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Content;
        void set_11_TreeViewNode_Content(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Content = Value;
        object get_12_TreeViewNode_Depth (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Depth;
        object get_13_TreeViewNode_HasChildren (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasChildren;
        object get_14_TreeViewNode_HasUnrealizedChildren (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasUnrealizedChildren;
        void set_14_TreeViewNode_HasUnrealizedChildren(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).HasUnrealizedChildren = (bool) Value;
        object get_15_TreeViewNode_IsExpanded (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).IsExpanded;
        void set_15_TreeViewNode_IsExpanded(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).IsExpanded = (bool) Value;
        object get_16_TreeViewNode_Parent (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewNode) instance).Parent;
        object get_17_TreeView_SelectedItem (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItem;
        void set_17_TreeView_SelectedItem(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItem = Value;
        object get_18_TreeView_SelectedItems (object instance)
             => ((global::System.Collections.Generic.IList<object>) ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedItems);
        object get_19_TreeView_SelectedNode (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNode;
        void set_19_TreeView_SelectedNode(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNode = (global::Microsoft.UI.Xaml.Controls.TreeViewNode) Value;
        object get_20_TreeView_SelectedNodes (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectedNodes;
        object get_21_TreeView_SelectionMode (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectionMode;
        void set_21_TreeView_SelectionMode(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeView) instance).SelectionMode = (global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode) Value;
        object get_22_TreeViewItem_ItemsSource (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ItemsSource;
        void set_22_TreeViewItem_ItemsSource(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ItemsSource = Value;
        object get_23_TreeViewItem_IsExpanded (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).IsExpanded;
        void set_23_TreeViewItem_IsExpanded(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).IsExpanded = (bool) Value;
        object get_24_TreeViewItem_CollapsedGlyph (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).CollapsedGlyph;
        void set_24_TreeViewItem_CollapsedGlyph(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).CollapsedGlyph = (string) Value;
        object get_25_TreeViewItem_ExpandedGlyph (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ExpandedGlyph;
        void set_25_TreeViewItem_ExpandedGlyph(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).ExpandedGlyph = (string) Value;
        object get_26_TreeViewItem_GlyphBrush (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphBrush;
        void set_26_TreeViewItem_GlyphBrush(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphBrush = (global::Microsoft.UI.Xaml.Media.Brush) Value;
        object get_27_TreeViewItem_GlyphOpacity (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphOpacity;
        void set_27_TreeViewItem_GlyphOpacity(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphOpacity = (double) Value;
        object get_28_TreeViewItem_GlyphSize (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphSize;
        void set_28_TreeViewItem_GlyphSize(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).GlyphSize = (double) Value;
        object get_29_TreeViewItem_HasUnrealizedChildren (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).HasUnrealizedChildren;
        void set_29_TreeViewItem_HasUnrealizedChildren(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).HasUnrealizedChildren = (bool) Value;
        object get_30_TreeViewItem_TreeViewItemTemplateSettings (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.TreeViewItem) instance).TreeViewItemTemplateSettings;
        object get_31_CoreUiNodeTreeControl_ViewModel (object instance)
             => ((global::ThunderboltShare.Controls.CoreUiNodeTreeControl) instance).ViewModel;
        void set_31_CoreUiNodeTreeControl_ViewModel(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.CoreUiNodeTreeControl) instance).ViewModel = (global::ThunderboltShare.Controls.CoreUiNodeTreeControlViewModel) Value;
        void set_32_CoreUiNodeTreeControl_NoLeftMargin(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.CoreUiNodeTreeControl) instance).NoLeftMargin = (bool) Value;
        object get_33_DriveMappingDialog_SourceDriveLabel (object instance)
             => ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).SourceDriveLabel;
        void set_33_DriveMappingDialog_SourceDriveLabel(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).SourceDriveLabel = (string) Value;
        object get_34_DriveMappingDialog_SourceDrive (object instance)
             => ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).SourceDrive;
        void set_34_DriveMappingDialog_SourceDrive(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).SourceDrive = (string) Value;
        object get_35_DriveMappingDialog_DestDrive (object instance)
             => ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).DestDrive;
        void set_35_DriveMappingDialog_DestDrive(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).DestDrive = (string) Value;
        object get_36_DriveMappingDialog_Editable (object instance)
             => ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).Editable;
        void set_36_DriveMappingDialog_Editable(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.DriveMappingDialog) instance).Editable = (bool) Value;
        object get_37_FileConflictDialog_Mode (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).Mode;
        void set_37_FileConflictDialog_Mode(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).Mode = (global::ThunderboltShare.Controls.TransferDialogMode) Value;
        object get_38_FileConflictDialog_FileName (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).FileName;
        void set_38_FileConflictDialog_FileName(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).FileName = (string) Value;
        object get_39_FileConflictDialog_LeftComputer (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftComputer;
        void set_39_FileConflictDialog_LeftComputer(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftComputer = (string) Value;
        object get_40_FileConflictDialog_RightComputer (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightComputer;
        void set_40_FileConflictDialog_RightComputer(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightComputer = (string) Value;
        object get_41_FileConflictDialog_LeftSize (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftSize;
        void set_41_FileConflictDialog_LeftSize(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftSize = (string) Value;
        object get_42_FileConflictDialog_RightSize (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightSize;
        void set_42_FileConflictDialog_RightSize(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightSize = (string) Value;
        object get_43_FileConflictDialog_LeftModified (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftModified;
        void set_43_FileConflictDialog_LeftModified(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftModified = (System.Nullable<global::System.DateTime>) Value;
        object get_44_FileConflictDialog_RightModified (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightModified;
        void set_44_FileConflictDialog_RightModified(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightModified = (System.Nullable<global::System.DateTime>) Value;
        object get_45_FileConflictDialog_LeftLocation (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftLocation;
        void set_45_FileConflictDialog_LeftLocation(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).LeftLocation = (string) Value;
        object get_46_FileConflictDialog_RightLocation (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightLocation;
        void set_46_FileConflictDialog_RightLocation(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RightLocation = (string) Value;
        object get_47_FileConflictDialog_Resolution (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).Resolution;
        object get_48_FileConflictDialog_RepeatForAll (object instance)
             => ((global::ThunderboltShare.Controls.FileConflictDialog) instance).RepeatForAll;
        object get_49_Expander_Header (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).Header;
        void set_49_Expander_Header(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.Expander) instance).Header = Value;
        object get_50_Expander_ExpandDirection (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).ExpandDirection;
        void set_50_Expander_ExpandDirection(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.Expander) instance).ExpandDirection = (global::Microsoft.UI.Xaml.Controls.ExpandDirection) Value;
        object get_51_Expander_HeaderTemplate (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).HeaderTemplate;
        void set_51_Expander_HeaderTemplate(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.Expander) instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate) Value;
        object get_52_Expander_HeaderTemplateSelector (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).HeaderTemplateSelector;
        void set_52_Expander_HeaderTemplateSelector(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.Expander) instance).HeaderTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector) Value;
        object get_53_Expander_IsExpanded (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).IsExpanded;
        void set_53_Expander_IsExpanded(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.Expander) instance).IsExpanded = (bool) Value;
        object get_54_Expander_TemplateSettings (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.Expander) instance).TemplateSettings;
        object get_55_FolderSelectionControl_RootItems (object instance)
             => ((global::ThunderboltShare.Controls.FolderSelectionControl) instance).RootItems;
        void set_55_FolderSelectionControl_RootItems(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FolderSelectionControl) instance).RootItems = (global::System.Collections.ObjectModel.ObservableCollection<global::ThunderboltShare.Controls.FileSystemItem>) Value;
        object get_56_FileSystemItem_Name (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).Name;
        void set_56_FileSystemItem_Name(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileSystemItem) instance).Name = (string) Value;
        object get_57_FileSystemItem_FullPath (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).FullPath;
        void set_57_FileSystemItem_FullPath(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileSystemItem) instance).FullPath = (string) Value;
        object get_58_FileSystemItem_IsFolder (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).IsFolder;
        void set_58_FileSystemItem_IsFolder(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileSystemItem) instance).IsFolder = (bool) Value;
        object get_59_FileSystemItem_Children (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).Children;
        void set_59_FileSystemItem_Children(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileSystemItem) instance).Children = (global::System.Collections.ObjectModel.ObservableCollection<global::ThunderboltShare.Controls.FileSystemItem>) Value;
        object get_60_FileSystemItem_hIcon (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).hIcon;
        void set_60_FileSystemItem_hIcon(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FileSystemItem) instance).hIcon = (global::System.IntPtr) Value;
        object get_61_FileSystemItem_Icon (object instance)
             => ((global::ThunderboltShare.Controls.FileSystemItem) instance).Icon;
        object get_62_FolderSelectionControl_Label (object instance)
             => ((global::ThunderboltShare.Controls.FolderSelectionControl) instance).Label;
        void set_62_FolderSelectionControl_Label(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.FolderSelectionControl) instance).Label = (string) Value;
        object get_63_VisualExtensions_NormalizedCenterPoint (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetNormalizedCenterPoint((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_63_VisualExtensions_NormalizedCenterPoint(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetNormalizedCenterPoint((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_64_VisualExtensions_AnchorPoint (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetAnchorPoint((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_64_VisualExtensions_AnchorPoint(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetAnchorPoint((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_65_VisualExtensions_CenterPoint (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetCenterPoint((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_65_VisualExtensions_CenterPoint(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetCenterPoint((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_66_VisualExtensions_Offset (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetOffset((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_66_VisualExtensions_Offset(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetOffset((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_67_VisualExtensions_Translation (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetTranslation((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_67_VisualExtensions_Translation(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetTranslation((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_68_VisualExtensions_Opacity (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetOpacity((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_68_VisualExtensions_Opacity(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetOpacity((global::Microsoft.UI.Xaml.DependencyObject) instance, (double) Value);  
        object get_69_VisualExtensions_RotationAngle (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetRotationAngle((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_69_VisualExtensions_RotationAngle(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetRotationAngle((global::Microsoft.UI.Xaml.DependencyObject) instance, (double) Value);  
        object get_70_VisualExtensions_RotationAngleInDegrees (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetRotationAngleInDegrees((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_70_VisualExtensions_RotationAngleInDegrees(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetRotationAngleInDegrees((global::Microsoft.UI.Xaml.DependencyObject) instance, (double) Value);  
        object get_71_VisualExtensions_RotationAxis (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetRotationAxis((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_71_VisualExtensions_RotationAxis(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetRotationAxis((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_72_VisualExtensions_Scale (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetScale((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_72_VisualExtensions_Scale(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetScale((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_73_VisualExtensions_Size (object instance)
             => global::CommunityToolkit.WinUI.VisualExtensions.GetSize((global::Microsoft.UI.Xaml.DependencyObject) instance);
        void set_73_VisualExtensions_Size(object instance, object Value)
             => global::CommunityToolkit.WinUI.VisualExtensions.SetSize((global::Microsoft.UI.Xaml.DependencyObject) instance, (string) Value);  
        object get_74_HomePageHeaderImage_ImageSource (object instance)
             => ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageSource;
        void set_74_HomePageHeaderImage_ImageSource(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageSource = (global::Microsoft.UI.Xaml.Media.ImageSource) Value;
        object get_75_HomePageHeaderImage_ImageOpacityLight (object instance)
             => ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageOpacityLight;
        void set_75_HomePageHeaderImage_ImageOpacityLight(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageOpacityLight = (double) Value;
        object get_76_HomePageHeaderImage_ImageOpacityDark (object instance)
             => ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageOpacityDark;
        void set_76_HomePageHeaderImage_ImageOpacityDark(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.HomePageHeaderImage) instance).ImageOpacityDark = (double) Value;
        object get_77_RichButton_Title (object instance)
             => ((global::ThunderboltShare.Controls.RichButton) instance).Title;
        void set_77_RichButton_Title(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.RichButton) instance).Title = (string) Value;
        object get_78_RichButton_Description (object instance)
             => ((global::ThunderboltShare.Controls.RichButton) instance).Description;
        void set_78_RichButton_Description(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.RichButton) instance).Description = (string) Value;
        object get_79_RichButton_Source (object instance)
             => ((global::ThunderboltShare.Controls.RichButton) instance).Source;
        void set_79_RichButton_Source(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.RichButton) instance).Source = Value;
        object get_80_RichButton_Link (object instance)
             => ((global::ThunderboltShare.Controls.RichButton) instance).Link;
        void set_80_RichButton_Link(object instance, object Value)
            =>    ((global::ThunderboltShare.Controls.RichButton) instance).Link = (string) Value;
        object get_81_InfoBar_Content (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).Content;
        void set_81_InfoBar_Content(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).Content = Value;
        object get_82_InfoBar_Severity (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).Severity;
        void set_82_InfoBar_Severity(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).Severity = (global::Microsoft.UI.Xaml.Controls.InfoBarSeverity) Value;
        object get_83_InfoBar_IsClosable (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).IsClosable;
        void set_83_InfoBar_IsClosable(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).IsClosable = (bool) Value;
        object get_84_InfoBar_IsOpen (object instance)
             => ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).IsOpen;
        void set_84_InfoBar_IsOpen(object instance, object Value)
            =>    ((global::Microsoft.UI.Xaml.Controls.InfoBar) instance).IsOpen = (bool) Value;
        #endregion


        List<Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        List<Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    var xamlControlsXamlMetaDataProvider = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    _otherProviders = new List<Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();

                    _otherProviders.Add(xamlControlsXamlMetaDataProvider);
                    _otherProviders.Add(new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider());
                    _otherProviders.Add(new global::WinUIEx.WinUIEx_XamlTypeInfo.XamlMetaDataProvider());
                }
                return _otherProviders;
            }
        }

        private Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            Microsoft.UI.Xaml.Markup.IXamlType foundXamlType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        foundXamlType = xamlType;
                    }
                }
            }
            return foundXamlType;
        }
        private Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            Microsoft.UI.Xaml.Markup.IXamlType foundXamlType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        foundXamlType = xamlType;
                    }
                }
            }
            return foundXamlType;
        }
                
    }
}
