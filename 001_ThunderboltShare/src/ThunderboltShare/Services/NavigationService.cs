/*
 * Moves a Frame between pages registered in PageService, tracking the current page and, for each
 * group, the page last shown in it, so choosing a group returns to where the user left off. Frame,
 * MainWindow and Controller are assigned after construction and must be set before navigation or
 * back calls. NavigateToPage looks up the page, reports a metric, tells the outgoing page it is
 * leaving, navigates, then updates group memory, raises PageChanging and refreshes the main
 * window. Group tracking is seeded once in the constructor, so pages and groups must already be
 * registered with PageService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using ThunderboltShare.Models;
using ThunderboltShareCore;
using ThunderboltShare.View;

namespace ThunderboltShare.Services
{
    public class NavigationService
    {
        PageService m_PageService;

        // Group/Index Tracking
        string m_CurrentPageName = "";
        PageInfo? m_CurrentPageInfo = null;
        /// <summary>
        /// Maps group name to the page name to show for that group; only groups present when the
        /// service was constructed ever get an entry.
        /// </summary>
        Dictionary<string, string> m_GroupCurrentPages = new Dictionary<string,string>();

        public NavigationService(PageService pageService)
        {
            Util.IfNullThrow(pageService);
            m_PageService = pageService;

            // Setup Multiple Group Index Tracking
            List<string>? groups = pageService.GetGroups();
            if (groups != null)
            {
                foreach (string groupName in groups)
                {
                    List<PageInfo>? groupPages = pageService.GetGroupPages(groupName);
                    if (groupPages != null && groupPages.Count > 0)
                    {
                        // Each group starts on its first page in registration order.
                        m_GroupCurrentPages[groupName] = groupPages[0].PageName;
                    }
                }
            }
        }


        public Frame? Frame { get; set; }
        public MainWindow? MainWindow { get; set; }
        public ThunderboltShare.Models.AppController? Controller { get; set; }

        public delegate void OnPageChanging(PageInfo? leavingPage, PageInfo arrivingPage);
        /// <summary>
        /// Raised only after a successful Frame.Navigate; leavingPage is null on the first
        /// navigation.
        /// </summary>
        public event OnPageChanging? PageChanging;

        public INavigationPage? GetCurrentPage()
        {
            // Requires Frame to be set; returns null when the displayed content does not implement
            // INavigationPage.
            return this.Frame!.Content as INavigationPage;
        }

        public bool NavigateToPage(string pageName)
        {
            if (this.Frame == null)
            {
                return false;
            }

            PageInfo? pageInfo = m_PageService.GetPageInfo(pageName);
            if (pageInfo == null)
            {
                return false;
            }

            if (m_CurrentPageName == pageInfo.PageName)
            {
                // Re-navigating to the current page reports success without a metric, OnLeaving
                // call or event.
                return true;       
            }

            string previousPageName = StringUtil.GetNonNull(m_CurrentPageName);
            ThunderboltShareCore.LogInfo($"NavigateToPage() from '{previousPageName}' to '{pageName}'");

            // Reported before the navigation is attempted, so a failed navigation is still
            // counted.
            ReportMetricsEvent(pageName);

            // Notify Leaving Page
            INavigationPage? currentNavigationPage = this.Frame.Content as INavigationPage;
            if (currentNavigationPage != null)
            {
                // The outgoing page is notified before Navigate runs, so it also receives
                // OnLeaving when navigation then fails.
                currentNavigationPage.OnLeaving();
            }

            // The previous page name is passed as the navigation parameter, so the arriving page
            // can tell where it came from.
            bool success = this.Frame.Navigate(pageInfo.PageType, previousPageName, new DrillInNavigationTransitionInfo());
            if (success)
            {
                // Remembers this page as its group's current page, but only for groups tracked
                // since construction.
                if (!string.IsNullOrEmpty(pageInfo.GroupName) && m_GroupCurrentPages.ContainsKey(pageInfo.GroupName))
                {
                    m_GroupCurrentPages[pageInfo.GroupName] = pageInfo.PageName;
                }
                m_CurrentPageName = pageInfo.PageName;
                PageInfo? previousPage = m_CurrentPageInfo;
                m_CurrentPageInfo = pageInfo;
                if (this.PageChanging != null)
                {
                   this.PageChanging(previousPage, pageInfo);
                }
                // MainWindow must be set by this point.
                this.MainWindow!.RefreshNavigationState();
                return true;
            }

            ThunderboltShareCore.LogError($"NavigateToPage() failed from '{previousPageName}' to '{pageName}'");
            return false;
        }

        void ReportMetricsEvent(string pageName)
        {
            // For a page named Home the parameter becomes <Page Name="Home" />.
            string paramXmlString = $"<Page Name=\"{pageName}\" />";
            ThunderboltShareCore.Report_Event(CoreMetricsEventCode.NavigatePage, paramXmlString);
        }

        /// <summary>
        /// Resolution order is shortcut prefix, then group name, then page name; for example, if
        /// group Settings last showed page SettingsAdvanced, passing Settings navigates to
        /// SettingsAdvanced.
        /// </summary>
        public bool NavigateToPageOrGroup(string pageOrGroupName)
        {
            if (string.IsNullOrEmpty(pageOrGroupName))
            {
                return false;
            }

            // Handle a shortcut
            if (pageOrGroupName.StartsWith("Shortcut_"))
            {
                // Controller must be set for shortcut names.
                return this.Controller!.HandleShortcut(pageOrGroupName);
            }

            // Find and navigate a group's current page
            if (m_GroupCurrentPages.ContainsKey(pageOrGroupName))
            {
                return NavigateToPage(m_GroupCurrentPages[pageOrGroupName]);
            }

            // else just attempt to navigate to a page
            return NavigateToPage(pageOrGroupName);
        }

        /// <summary>
        /// Returns null for an empty or untracked group name.
        /// </summary>
        public string? GetGroupCurrentPage(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }

            if (m_GroupCurrentPages.ContainsKey(groupName))
            {
                return m_GroupCurrentPages[groupName];
            }

            return null;
        }
        
        public bool CanGoBack()
        {
            INavigationPage? navigationPage = this.Frame!.Content as INavigationPage;
            if (navigationPage == null)
                return true; // No custom back navigation
            return navigationPage.CanGoBack();
        }

        public bool GoBack()
        {
            INavigationPage? navigationPage = this.Frame!.Content as INavigationPage;
            // Only pages implementing INavigationPage perform back navigation; any other content
            // yields false.
            return navigationPage != null ? navigationPage.GoBack() : false;
        }

        /// <summary>
        /// Returns the group name when the current page belongs to a group, otherwise the page
        /// name, and null before the first navigation or if the page is no longer registered.
        /// </summary>
        public string? GetCurrentGroupOrPageName()
        {
            if (string.IsNullOrWhiteSpace(m_CurrentPageName))
            {
                return null;
            }

            PageInfo? pageInfo = m_PageService.GetPageInfo(m_CurrentPageName);
            if (pageInfo == null)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(pageInfo.GroupName))
            {
                return pageInfo.GroupName;
            }

            return m_CurrentPageName;
        }
    }

    /// <summary>
    /// Describes one registered page. Name and type must be non-empty and non-null, and all three
    /// properties are set only here.
    /// </summary>
    public class PageInfo
    {
        public PageInfo(string pageName, Type pageType, string? groupName = null)
        {
            Util.IfNullOrEmptyThrow(pageName);
            Util.IfNullThrow(pageType);

            this.PageName = pageName;
            this.PageType = pageType;
            this.GroupName = groupName;
        }

        public string? PageName { get; private set; } = null;
        public Type? PageType { get; private set; } = null;
        public string? GroupName { get; private set; } = null;
    }

    /// <summary>
    /// Registry of pages keyed by name, plus each group's pages in the order they were added.
    /// </summary>
    public class PageService
    {
        Dictionary<string, PageInfo> m_Pages = new Dictionary<string, PageInfo>();
        Dictionary<string, List<PageInfo>> m_Groups = new Dictionary<string, List<PageInfo>>();


        public PageService()
        {
        }

        /// <summary>
        /// Rejects a name already used by a page or a group. A page with a non-empty groupName is
        /// appended to that group's list, and the list is created on first use.
        /// </summary>
        public void AddPage(string pageName, Type pageType, string? groupName = null)
        {
            Util.IfNullOrEmptyThrow(pageName);

            // Duplicate Page?
            if (m_Pages.ContainsKey(pageName))
            {
                throw new InvalidArgumentException("pageName");
            }

            // Duplicate Group As Page Name?
            if (m_Groups.ContainsKey(pageName))
            {
                throw new InvalidArgumentException("pageName exists as a group");
            }

            PageInfo pageInfo = new PageInfo(pageName, pageType, groupName);
            m_Pages[pageName] = pageInfo;

            // Add to group
            if (!string.IsNullOrEmpty(groupName))
            {
                if (m_Groups.ContainsKey(groupName))
                {
                    m_Groups[groupName].Add(pageInfo);
                }
                else
                {
                    List<PageInfo> groupPages = new List<PageInfo>();
                    groupPages.Add(pageInfo);
                    m_Groups[groupName] = groupPages;
                }
            }
        }

        public PageInfo? GetPageInfo(string pageName)
        {
            // Throws on a null or empty name rather than returning null; an unknown name returns
            // null.
            Util.IfNullOrEmptyThrow(pageName);

            if (m_Pages.ContainsKey(pageName))
            {
                return m_Pages[pageName];
            }
            return null;
        }

        public List<PageInfo>? GetGroupPages(string groupName)
        {
            Util.IfNullOrEmptyThrow(groupName);

            if (m_Groups.ContainsKey(groupName))
            {
                return m_Groups[groupName];
            }
            return null;
        }

        public List<string>? GetGroups()
        {
            // ToList makes a new list, so callers cannot change the registered groups through the
            // result.
            return m_Groups.Keys.ToList<string>();
        }
    }
}
