using System;
using Ixnerix.Breezer.Services;

/// <summary>
/// holds the refrences to all the service to facilate static retreival of services object
/// </summary>
public static class ServiceLocator
{
    /// <summary>
    /// Every getter returns null until Initialize runs. Each Initialize call replaces all instances
    /// with ones sharing a new Context.
    /// </summary>
    private static Context context;
    private static SearchService searchService;
    private static TagService tagService;
    private static NewsService newsService;
    private static UIService uiService;
    private static HistoryService historyService;
    private static Database database;
    private static readonly Guid App = Guid.NewGuid();

    /// <summary>
    /// Provides Database
    /// </summary>
    /// <returns>Database</returns>
    public static Database GetDatabase()
    {
        return database;
    }

    /// <summary>
    /// Provides HistoryService
    /// </summary>
    /// <returns>HistoryService</returns>
    public static HistoryService GetHistoryService()
    {
        return historyService;
    }

    /// <summary>
    /// Provides SearchService
    /// </summary>
    /// <returns>SearchService</returns>
    public static SearchService GetSearchService()
    {
        return searchService;
    }

    /// <summary>
    /// Provides UIService
    /// </summary>
    /// <returns></returns>
    public static UIService GetUIService()
    {
        return uiService;
    }

    /// <summary>
    /// Provides newService
    /// </summary>
    /// <returns></returns>
    public static NewsService GetNewsService()
    {
        return newsService;
    }

    /// <summary>
    /// Provides the instance id
    /// </summary>
    /// <returns></returns>
    public static Guid GetInstanceId()
    {
        return App;
    }

    /// <summary>
    /// Provides TagService
    /// </summary>
    /// <returns></returns>
    public static TagService GetTagService()
    {
        return tagService;
    }

    /// <summary>
    /// Provides Context
    /// </summary>
    /// <returns></returns>
    public static Context GetContext()
    {
        return context;
    }

    /// <summary>
    /// creats database and services
    /// </summary>
    /// <param name="_isExtensionApplication">if the app is being started for extension</param>
    internal static void Initialize(bool _isExtensionApplication)
    {
        // The Context must exist first because every service and the database are built on it.
        context = new Context();
        database = new Database(context);
        tagService = new TagService(context);
        // In an extension start the UI, news, search and history services stay null. Only Database
        // and TagService are usable there.
        if (!_isExtensionApplication)
        {
            uiService = new UIService(context);
            newsService = new NewsService(context);
            searchService = new SearchService(context);
            historyService = new HistoryService(context);
        }
    }
}
