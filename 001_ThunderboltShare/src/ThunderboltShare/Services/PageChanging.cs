/*
 * A delegate for page-switch handlers, given the old PageInfo first and then the new one.
 */
namespace ThunderboltShare.Services;

public delegate void PageChanging(PageInfo oldPageInfo, PageInfo newPageInfo);
